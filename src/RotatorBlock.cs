/*
 * A block that fires once on its first trigger. It turns off its collider, moves to
 * activatedLayer, plays its animation and tells the current level to rotate in
 * screenRotationDirection. Reset puts the block back in its unactivated state.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dSpriteAnimator))]
[RequireComponent(typeof(Collider2D))]
public class RotatorBlock : Item {
	private ColliderTrigger _colliderTrigger;
	private Collider2D _collider2D;

	public Level.ScreenRotationDirection screenRotationDirection;
	[HideInInspector]
	public int nonActivatedLayer;
	[HideInInspector]
	public int activatedLayer;
	
	
	private SceneManager _sceneManager;
	
	private tk2dSpriteAnimator _animator;

	void Awake() {
		_collider2D = GetComponent<Collider2D>();
		_colliderTrigger = GetComponent<ColliderTrigger>();
		_animator = GetComponent<tk2dSpriteAnimator>();
		
		_sceneManager = ObjectPool.sceneManager;
		
		_colliderTrigger.onFirstTrigger += handleOnFirstTrigger;
		
		gameObject.layer = nonActivatedLayer;
	}

	void Destroy() {
		_colliderTrigger.onFirstTrigger -= handleOnFirstTrigger;
	}
	
	public override void Reset ()
	{
		base.Reset ();
		_collider2D = GetComponent<Collider2D>();
		_collider2D.enabled = true;
		if(_colliderTrigger != null)
			_colliderTrigger.ResetFirst();
		gameObject.layer = nonActivatedLayer;
		
		if(_animator != null)
		{
			_animator.SetFrame(0);
			_animator.Stop();
		}
	}

	void handleOnFirstTrigger (Collider2D otherCollider)
	{
		// The collider stays off until enableColliderAgain runs.
		_collider2D.enabled = false;
		
		gameObject.layer = activatedLayer;
		
		_animator.Play();
		
		_sceneManager.currentLevelLoader.level.RotateLevel(screenRotationDirection);
		
		// The collider comes back 0.83 s later.
		new CallDelayer().DelayCall(enableColliderAgain, 0.81f + 0.02f);
	}
	
	void enableColliderAgain()
	{
		_collider2D.enabled = true;
	}
}
