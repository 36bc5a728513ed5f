/*
 * Pushes a hero that touches this object. On the first trigger contact it plays a sound, rotates
 * the local direction by the object's z rotation, normalizes it and calls Boost with a force
 * scaled by boostMultiplier. A quarter second later it re-arms the trigger, whether or not a hero
 * touched it, so the next contact fires again.
 */
using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// 
/// Booster
/// 
/// </summary>
[RequireComponent (typeof (ColliderTrigger))]
public class Booster : MonoBehaviour
{
	public Vector2 direction;
	public AudioClip audioClip;
	private SoundManager _soundManager;
	private ColliderTrigger _colliderTrigger;
	/// <summary>
	/// Scaled on both axes by boostMultiplier; with 1.5 the force is (48, 45).
	/// </summary>
	private readonly Vector2 BOOSTFORCE = new Vector2(32f, 30f);
	public float boostMultiplier = 1f;
	
	private void Awake()
	{
		_soundManager = ObjectPool.soundManager;
		_colliderTrigger = GetComponent<ColliderTrigger>();
		_colliderTrigger.onFirstTrigger += handleOnFirstTrigger;
	}
	
	private void Destroy()
	{
		_colliderTrigger.onFirstTrigger -= handleOnFirstTrigger;
	}
	
	private void handleOnFirstTrigger(Collider2D otherCollider)
	{
		Hero hero = otherCollider.GetComponent<Hero>();
		if (hero != null)
		{
			_soundManager.PlaySoundEffect(audioClip);
			hero.Boost(MathLap.RotateVec2(direction, -transform.eulerAngles.z).normalized, boostMultiplier * BOOSTFORCE);
		}
		CallDelayer callDelayer = new CallDelayer();
		callDelayer.DelayCall(colliderReset, 0.25f);
	}
	
	private void colliderReset()
	{
		_colliderTrigger.ResetFirst();
	}
}
