/*
 * Links an object to a BeamTarget and relays BeingHit calls to any onBeingHit subscribers.
 */
using UnityEngine;

public class BeamTargetRef : MonoBehaviour {
	public BeamTarget beamTarget;
	
	public event BeingHitDelegate onBeingHit;
	public delegate void BeingHitDelegate();
	public void BeingHit() {
		if (onBeingHit != null) {
			onBeingHit();
		}
	}
}
