/*
 * Raises the crab's spikes half a second after its collider trigger first fires, choosing the
 * spike animations from the crab's damage state. The danger zone is active from then until the
 * front spike animation completes. At that point the trigger is re-armed for the next contact.
 */
using UnityEngine;

[RequireComponent(typeof(CrabHealth))]
public class CrabSpikes : MonoBehaviour 
{	
	public ColliderTrigger colliderTrigger;
	
	public tk2dSpriteAnimator spikesFront;
	public tk2dSpriteAnimator spikesBack;
	
	public Danger danger;
	
	CrabHealth _crabHealth;
	
	void Awake()
	{
		_crabHealth = GetComponent<CrabHealth>();
	}
	
	// Use this for initialization
	void Start () 
	{
		spikesFront.AnimationCompleted = onAnimComplete;
	
		colliderTrigger.onFirstTrigger += handleOnTrigger;
	}
	
	void handleOnTrigger(Collider2D otherCollider)
	{
		(new CallDelayer()).DelayCall(showSpikes, 0.5f);
	}
	
	void showSpikes()
	{
		danger.gameObject.SetActive(true);

		if (_crabHealth.crabState == CrabHealth.CrabState.Full)
		{
			spikesFront.Play("SpikesFront");
			spikesBack.Play("SpikesBack");
		}
		else if (_crabHealth.crabState == CrabHealth.CrabState.Damaged)
		{
			// Only in the Damaged state is the trigger object reactivated here.
			colliderTrigger.gameObject.SetActive(true);
			
			spikesFront.Play("SpikesDamagedFront");
			spikesBack.Play("SpikesDamagedBack");
		}
		else if (_crabHealth.crabState == CrabHealth.CrabState.MoreDamaged)
		{
			spikesFront.Play("SpikesDamagedFront");
			spikesBack.Play("SpikesDamagedBack");
		}
		else if (_crabHealth.crabState == CrabHealth.CrabState.Robot)
		{
			spikesFront.Play("SpikesRobotFront");
			spikesBack.Play("SpikesRobotBack");
		}
	}
	
	void onAnimComplete(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		danger.gameObject.SetActive(false);
		
		// Re-arms the trigger so onFirstTrigger can fire again.
		colliderTrigger.ResetFirst();
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
