/*
 * Sizes a gravity-field beam from this item to the first collider in layerMask. The ray runs along
 * the direction MathLap.RotateVec2 gives for the item's z rotation.
 */
using UnityEngine;

public class TractorBeam : Item {
	public LayerMask layerMask;

	private float _beamLength = 100f;
	
	private Vector2 _endPos = Vector2.zero;
	public Vector2 endPos {
		get {
			return _endPos;
		}
	}
	
	public GravityField gravityField;
	
	public override void Reset ()
	{
		base.Reset ();
		
		Ray2D ray = new Ray2D((Vector2)transform.position, MathLap.RotateVec2(new Vector2(1, 0), -transform.eulerAngles.z));
		
		Debug.DrawRay((Vector3)ray.origin, (Vector3)(ray.direction * 100), Color.black, 5);
		
		RaycastHit2D hit2d = Physics2D.Raycast(ray.origin, ray.direction, Mathf.Infinity, layerMask);
		
		if( hit2d.collider != null) {
			// Ends the beam 0.5 units short of the hit; with no hit, it is 100 units long.
			_beamLength = Vector2.Distance(ray.origin, hit2d.point) - 0.5f;   
		} else {
			_beamLength = 100;
		}
		    
		gravityField.tractorBeam = this;
		gravityField.transform.localScale = new Vector3(_beamLength, 1, 1);
		// Example: a hit at 10.5 gives a length of 10, so the field is centred at 5.5 and spans
		// 0.5 to 10.5, with a texture repeat of 1.25.
		gravityField.transform.localPosition = new Vector3(_beamLength / 2f + 0.5f, 0, 0);
		gravityField.GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(_beamLength/8f, 1f);
		
		_endPos = (Vector2)transform.position + MathLap.RotateVec2(new Vector2(_beamLength, 0), -transform.eulerAngles.z);
	}

	public override void StartItem ()
	{
		base.StartItem ();
	}
	
	void Update () {
		// Scrolls the beam texture by one unit per second.
		gravityField.GetComponent<MeshRenderer>().material.mainTextureOffset += new Vector2(1, 0) * Time.deltaTime;
	}
}
