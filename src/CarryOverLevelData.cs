/*
 * Keeps named values in one string-keyed dictionary so they can be handed from one scene or
 * component to another. The constants give the key names, and Reset empties the store. Awake calls
 * Reset, so the store exists only after Awake has run.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarryOverLevelData : MonoBehaviour
{
	public const string POSITION = "Position";
	public const string RELATIVEPOSITION = "RelativePosition";
	public const string GRAVITYVELOCITY = "GravityVelocity";
	public const string WALKSPEED = "WalkSpeed";
	public const string AIRVELOCITY = "AirVelocity";
	public const string BEAMVELOCITY = "BeamVelocity";
	public const string BEAMFORCE = "BeamForce";
	public const string SKIPVIDEO = "SkipVideo";
	public const string WORLD16LEVEL11RETRIES = "World16Level11Retries";
	
	public const string HUB_STARTDISK1INTRO = "HubStartDisk1Intro";
	public const string HUB_STARTDISK2INTRO = "HubStartDisk2Intro";
	public const string HUB_STARTDISKINTRO = "HubStartDiskIntro";
	
	public const string LEVELDATA = "LevelData";
	public const string LEVELCREATORSTATE = "LevelCreatorState";
	public const string DO_NOT_RESET_MUSIC = "DoNotResetMusic";
	
	/// <summary>
	/// The values are stored as object, so each reader must cast to the type the writer stored.
	/// </summary>
	private Dictionary<string, object> _parameters;
	
	private void Awake()
	{
		Reset();
	}
	
	/// <summary>
	/// Sets the value for the key, adding the key if it is new and overwriting it if it is already
	/// there.
	/// </summary>
	public void SetParameter(string key, object value)
	{
		if(_parameters.ContainsKey(key))
			_parameters[key] = value;
		else
			_parameters.Add(key, value);
	}
	
	/// <summary>
	/// Returns null both for a key that is missing and for a key stored with null, so use
	/// ContainsParameter to tell these apart.
	/// </summary>
	public object GetParameter(string key)
	{
		if(_parameters.ContainsKey(key))
			return _parameters[key];
		
		return null;
	}
	
	public bool ContainsParameter(string key)
	{
		return _parameters.ContainsKey(key);
	}
	
	/// <summary>
	/// Does nothing when the key is absent.
	/// </summary>
	public void ClearParameter(string key)
	{
		if(_parameters.ContainsKey(key))
			_parameters.Remove(key);
	}

	/// <summary>
	/// Replaces the dictionary with a new empty one.
	/// </summary>
	public void Reset()
	{
		_parameters = new Dictionary<string, object>();
	}
}
