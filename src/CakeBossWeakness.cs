/*
 * A pressable button on the cake boss. A fat Hero colliding from a layer in layerMask presses it
 * once, raises onPressed and loses its cake; Reset re-arms it and turns it yellow. Colour changes
 * first play the off clip for the current colour, then a one-shot completion handler plays the new
 * "on" clip.
 */
using UnityEngine;

public class CakeBossWeakness : Boss {
	
	public LayerMask layerMask;
	
	public delegate void PressedDelegate(Collider2D otherCollider);
	public event PressedDelegate onPressed;
	
	public AudioClip pressSound;
	
	private bool _isPressed;
	private bool _isRed;
	private tk2dSpriteAnimator _animator;
	
	protected override void Awake () {
		base.Awake();
		
		_animator = GetComponent<tk2dSpriteAnimator>();
	}
	
	protected override void Start () {
		base.Start();
		
		_animator.Play("YellowOn");
	}
	
	private void OnCollisionEnter2D(Collision2D collision) {
		// Tests the mask bit for the colliding object's layer.
		if ((layerMask.value & 1 << collision.gameObject.layer) > 0) {
			Hero hero = collision.gameObject.GetComponent<Hero>();
			// A press counts only when something subscribes to onPressed; otherwise the hero keeps
			// its cake and the button stays unpressed.
			if (hero != null && hero.isFat && !_isPressed && onPressed != null) {
				_soundManager.PlaySoundEffect(pressSound);
				
				_isPressed = true;
				
				onPressed(collision.collider);
				
				hero.LoseCake();
			}
		}
	}
	
	private void off() {
		_animator.Play(_isRed ? "RedOff" : "YellowOff");
	}
	
	private void red(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip) {
		_animator.AnimationCompleted -= red;
		_animator.Play("RedOn");
	}
	
	private void yellow(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip) {
		_animator.AnimationCompleted -= yellow;
		_animator.Play("YellowOn");
	}
	
	public void changeToRed() {
		if (!_isRed) {
			// red removes itself on first run, so it fires only for the completion of the off
			// clip. _isRed changes after off(), so the off clip matches the old colour.
			_animator.AnimationCompleted += red;
			off();
		
			_isRed = true;
		}
	}
	
	public void changeToYellow() {
		if (_isRed) {
			_animator.AnimationCompleted += yellow;
			off();
			
			_isRed = false;
		}
	}
	
	public void changeToOff() {
		// Plays the off clip for the current colour without touching _isRed or adding a handler,
		// so the light stays off.
		off();
	}
	
	public void Reset() {
		_isPressed = false;
		changeToYellow();
	}
}
