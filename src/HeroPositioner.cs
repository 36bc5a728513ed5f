/*
 * Places a hero icon sprite at integer grid coordinates and toggles its rendering; setting x or y
 * alone repositions using the other stored coordinate.
 */
using UnityEngine;
public class HeroPositioner : MonoBehaviour {
    public tk2dSprite icon;
    private int _x;
    private int _y;
    private bool _enabled = true;
    public bool enabled { get { return _enabled; } }
    public int x { get { return _x; } set { _x = value; Position(_x, _y); } }
    public int y { get { return _y; } set { _y = value; Position(_x, _y); } }

    public void Enable(bool enable) {
        _enabled = enable;
        icon.renderer.enabled = _enabled;
    }

    public void Position(int x, int y) {
        _x = x; _y = y;
        // The 0.5 offset centres the icon in its cell, so (2,3) becomes (2.5,3.5); z is kept
        // unchanged.
        icon.transform.position = new Vector3(x+0.5f, y+0.5f, icon.transform.position.z);
    }
}
