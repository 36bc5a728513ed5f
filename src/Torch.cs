/*
 * When a hero touches the attached trigger, it enters fire unless it is listed in heroesToIgnore;
 * the trigger is then re-armed.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(ColliderTrigger))]
public class Torch : Item {
	public bool jumpWhenTouch;
	private ColliderTrigger _colliderTrigger;
	
	public List<Hero> heroesToIgnore = new List<Hero>();
	
	void Awake() {
		_colliderTrigger = GetComponent<ColliderTrigger>();
		_colliderTrigger.onFirstTrigger += handleOnTrigger;
	}


	void handleOnTrigger (Collider2D otherCollider) 
	{
		Hero hero = otherCollider.GetComponent<Hero>();
		// Colliders without a Hero component, and heroes on the ignore list, are skipped.
		if(hero != null &&  heroesToIgnore.IndexOf(hero) == -1)
		{
			hero.EnterFire(jumpWhenTouch);
		}
		
		// Resetting the first trigger lets the next contact fire again.
		_colliderTrigger.ResetFirst();
	}
}
