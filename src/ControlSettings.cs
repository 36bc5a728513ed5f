/*
 * Holds the auto-fire and auto-jump switches and their threshold values as editable fields.
 */
using UnityEngine;

public class ControlSettings : MonoBehaviour
{
	public bool autoFire = true;
	public float autoFireThreshold = 0.9f;
	
	public bool autoJump = true;
	public float autoJumpThreshold = 0.75f;
	
	public ControlSettings()
	{
		
	}
}
