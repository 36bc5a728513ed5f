/*
 * Keeps a crab leg's foot point snapped to the ground below it each frame, probing from the height
 * of the CrabBody found under its grandparent.
 */
using UnityEngine;

public class CrabLegGroundPoint : Boss 
{
	CrabBody _body;
	
	public LayerMask solidGround;
	
	protected override void Awake()
	{
		base.Awake();
	
		_body = transform.parent.parent.GetComponentInChildren<CrabBody>();
	}
	
	protected override void Update()
	{
		base.Update();
		
		Vector3 groundPos = findGround(new Vector3(transform.position.x, _body.transform.position.y, transform.position.y), solidGround);
		// A zero vector from findGround is treated as no hit and leaves the point unchanged.
		if (groundPos != Vector3.zero)
			transform.position = new Vector3(transform.position.x, groundPos.y, transform.position.z);
	}
}
