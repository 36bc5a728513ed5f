using UnityEngine;

[RequireComponent(typeof(tk2dSpriteAnimator))]
[RequireComponent(typeof(ColliderTrigger))]
public class WoodBlock : Item
{
	public AudioClip igniteAudioClip;
	private ColliderTrigger _colliderTrigger;
	private tk2dSpriteAnimator _animator;
	private SoundManager _soundManager;
	private Collider2D[] _colliders;
	private WoodBlock[] _woodBlocks;
	private bool _hasExploded;
	private CallDelayer _disableCollidersCallDelayer;
	private CallDelayer _activateFireCallDelayer;

	private void Awake()
	{
		_animator = GetComponent<tk2dSpriteAnimator>();
		_soundManager = ObjectPool.soundManager;
		_colliders = GetComponents<Collider2D>();
		_colliderTrigger = GetComponent<ColliderTrigger>();
		_colliderTrigger.onFirstTrigger += handleOnFirstTrigger;
		_disableCollidersCallDelayer = new CallDelayer();
		_activateFireCallDelayer = new CallDelayer();
	}

	/// <summary>
	/// Cancels pending delayed calls so a stopped block cannot still drop colliders or ignite
	/// neighbours.
	/// </summary>
	public override void StopItem()
	{
		base.StopItem();
		_disableCollidersCallDelayer.Cancel();
		_activateFireCallDelayer.Cancel();
		_hasExploded = false;
		_woodBlocks = new WoodBlock[0];
	}

	public override void Reset()
	{
		base.Reset();
		_disableCollidersCallDelayer.Cancel();
		_activateFireCallDelayer.Cancel();
		// Reset may run outside play mode, where the collider and animator state below is not
		// touched.
		if (Application.isPlaying)
		{
			_hasExploded = false;
			foreach (Collider2D collider in _colliders)
			{
				collider.enabled = true;
			}
			_colliderTrigger.ResetFirst();
			_animator.Play("Barricade");
		}
	}

	public override void StartItem()
	{
		base.StartItem();
		// Every block in the scene is captured at start so fire can spread to neighbours.
		_woodBlocks = GameObject.FindObjectsOfType<WoodBlock>();
	}

	private void handleOnFirstTrigger(Collider2D otherCollider)
	{
		Explode();
	}
	
	public void Explode()
	{
		// The flag stops blocks that ignite each other from exploding again and looping.
		if (!_hasExploded)
		{
			_soundManager.PlaySoundEffect(igniteAudioClip);
			_animator.Play("BurnDown");
			
			// Delays are given in 25 fps frames: colliders go after 3 frames, fire spreads after 3
			// to 6.
			_disableCollidersCallDelayer.DelayCall(disableColliders, 3f / 25f, Holoville.HOTween.UpdateType.Update);
			_activateFireCallDelayer.DelayCall(activateFire, UnityEngine.Random.Range(3f, 6f) / 25f, Holoville.HOTween.UpdateType.Update);
			
			_hasExploded = true;
		}
	}
	
	private void disableColliders()
	{
		foreach (Collider2D collider in _colliders)
		{
			collider.enabled = false;
		}
	}
	
	private void activateFire()
	{
		foreach (WoodBlock otherWoodBlock in _woodBlocks)
		{
			float distance = Vector2.Distance(transform.position, otherWoodBlock.transform.position);
			// Only blocks within 1.25 units catch fire; this block is in the list too but is
			// already exploded.
			if (distance < 1.25f)
			{
				otherWoodBlock.Explode();
			}
		}
	}
}
