/*
 * A pickup that is hidden and marked collected on its first trigger contact; Reset shows it again
 * and re-arms the trigger so it can fire once more.
 */
using UnityEngine;

[RequireComponent(typeof(ColliderTrigger))]
public class MinecraftCube : Item
{
	private ColliderTrigger _colliderTrigger;
	
	void Awake() {
		_colliderTrigger = GetComponent<ColliderTrigger>();
		_colliderTrigger.onFirstTrigger += handleOnTrigger;
	}
	
	void OnDestroy() {
		_colliderTrigger.onFirstTrigger -= handleOnTrigger;
	}
	
	public override void Reset ()
	{
		base.Reset ();
		
		if(_colliderTrigger != null) {
			_colliderTrigger.ResetFirst();
		}
		renderer.enabled = true;
	}
	
	void handleOnTrigger(Collider2D otherCollider) {
		renderer.enabled = false;
		_isCollected = true;
	}
}
