/*
 * Circles a jet sprite around its starting local position and darkens it on each hit. With the
 * defaults, the angle drops 15 radians a second, about 2.4 turns per second counter-clockwise, on
 * a 0.1 radius.
 */
using UnityEngine;

public class CakeBossJets : MonoBehaviour {

	public float radius = 0.1f;
	public float speed = -15f;
	public float damageTone = -0.25f;
	
	private float _tone = 1f;
	private float _oldTone;
	
	private Vector3 _originalPosition;
	private float _posX;
	private float _posY;
	private float offset = 0f;
	private tk2dSprite _sprite;
	
	private void Awake() {
		_originalPosition = transform.localPosition;
		_sprite = GetComponent<tk2dSprite>();
	}
	
	private void Update() {
		offset += speed * Time.deltaTime;
		
		_posX = Mathf.Sin(offset) * radius;
		_posY = Mathf.Cos(offset) * radius;
		transform.localPosition = new Vector3(_originalPosition.x + _posX, _originalPosition.y + _posY, _originalPosition.z);
		
		// Colour is rewritten only when the tone changed since the last frame.
		if (_oldTone != _tone) {
			_sprite.color = new Color(_tone, _tone, _tone);
			_oldTone = _tone;
		}
	}

	/// <summary>
	/// With the default damageTone of -0.25, four calls take the tone from 1 to 0, a black sprite.
	/// </summary>
	public void DoDamage() {
		_tone += damageTone;
	}
}
