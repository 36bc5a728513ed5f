/*
 * Defines the named z-layer groups and a manager that looks one up by name. A group stores its
 * enum name as a string, together with an index that ZLayerComparer uses as the first sort key.
 * GetZLayerGroup returns the first group whose name matches exactly, or null when none does.
 */
using System;
using UnityEngine;

[Serializable]
public class ZLayerGroup
{
	public enum ZLayerGroupName
	{
		Background,
		BackgroundTerrain,
		Items,
		Heroes,
		Enemies,
		BeamPop,
		GroundParticles,
		TimeBursts,
		Beams,
		BeamParticles,
		ForegroundTerrain,
		Portal,
		Foreground,
		Camera,
		DarkOverlay,
		Overlay
	}

    [SerializeField] private string _name;
    public int index;

    public string zLayerGroupName { get { return _name; } }

    public ZLayerGroup(ZLayerGroupName zLayerGroupName)
    {
        this._name = zLayerGroupName.ToString();
    }
}

[Serializable]
public class ZLayerGroupManager : MonoBehaviour
{
    [SerializeField] public ZLayerGroup[] zLayerGroups;

    public ZLayerGroup GetZLayerGroup(string zLayerGroupName)
    {
        for (int i = 0; i < zLayerGroups.Length; i++)
        {
            if (zLayerGroups[i].zLayerGroupName == zLayerGroupName)
                return zLayerGroups[i];
        }

        return null;
    }
}
