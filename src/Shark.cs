/*
 * Leaping shark boss. Attack picks a take-off x from a random target's lane, releases bubbles
 * there and schedules jump two seconds later. jump runs four parallel tween sequences on posY,
 * posX, posR and frame, whose update callbacks copy the fields onto the transform and sprite
 * frame. A blink shows in each frame after damage is taken, and on death the shark stops following
 * its tweens and sinks.
 */
using UnityEngine;

public class Shark : Boss
{
	public Health health;
	public Blink blink;
	public Danger danger;
	
	public float posX;
	public float posY;
	public float posR;
	public float frame;
	private float _startX;
	private float _endX;
	private bool _beingDamaged;
	private bool _isKilled;
	public Bubble bubblePrefab;
	public Transform bubbles;
	public tk2dSpriteAnimator animator;
	
	protected override void Awake ()
	{
		base.Awake ();
		
		health.onLosingHealth += handleOnLosingHealth;
		health.onKilled += HandleOnKilled;
		
		blink.renderer.enabled = false;
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		health.onLosingHealth -= handleOnLosingHealth;
		health.onKilled -= HandleOnKilled;
	}
	
	protected override void Update ()
	{
		base.Update ();
		
		
		// _beingDamaged is set by onLosingHealth and cleared below, so the blink shows only in the
		// frame after a hit.
		blink.renderer.enabled = _beingDamaged;
		danger.gameObject.SetActive (!_isKilled);
		
		_beingDamaged = false;
		
	}
	
	private void HandleOnKilled (Health health)
	{
		_isKilled = true;
		
		// Waits one second, then eases the shark down to y -10. updatePos stops writing once
		// _isKilled is set, so jump tweens that are still running cannot override this.
		Holoville.HOTween.HOTween.To (transform, 1, new Holoville.HOTween.TweenParms ().Delay(1).Prop ("position", new Vector3 (transform.position.x, -10, transform.position.z)).Ease (Holoville.HOTween.EaseType.EaseInQuad));
		
	}
	
	private void handleOnLosingHealth (Health health, float amount)
	{
		_beingDamaged = true;
	}
	
	
	private float findHero() {
		Transform target = findRandomTarget ();
		if (target != null) {
			if (target.position.x < 12) {
				return 8;
			} else if (target.position.x > 22) {
				return 26;
			} else {
				return 17;
			}
		}
		
		// With no target, one of the three lane x values is chosen at random.
		return new float[]{8, 26, 17}[Random.Range(0, 3)];
	}
	
	private void spawnBubbles () {
		for (int a = 0; a < 8; a++) {
			// All eight bubbles spawn at the same point, at _startX and the height of the bubbles
			// transform, and are parented under it.
			Bubble bubble = (Bubble) Instantiate (bubblePrefab, new Vector3(_startX, bubbles.position.y, bubbles.position.z), Quaternion.identity);
			bubble.transform.parent = bubbles.transform;
		}
	}
	
	public void Attack() {
		_startX = findHero ();
		
		new CallDelayer().DelayCall(jump, 2);
		spawnBubbles ();
	}
	
	private void jump() {
		_endX = findHero ();
		
		// Faces the direction of travel: a jump from 8 to 26 uses x scale -1, which also mirrors
		// the rotation applied in updatePos.
		if (_startX < _endX) {
			transform.localScale = new Vector3(-1, 1, 1);
		} else {
			transform.localScale = new Vector3(1, 1, 1);
		}
		
		posX = transform.position.x;
		posY = transform.position.y;
		
		Holoville.HOTween.Sequence posYSequence = new Holoville.HOTween.Sequence ();
		// Relative tweens: up 40 over 1.5 s, then down 40, so the shark lands back at its starting
		// y after 3 s.
		posYSequence.Append (Holoville.HOTween.HOTween.To (this, 1.5f, new Holoville.HOTween.TweenParms ().Prop ("posY",  40, true).Ease (Holoville.HOTween.EaseType.EaseOutQuad).OnUpdate (updatePos)));
		posYSequence.Append (Holoville.HOTween.HOTween.To (this, 1.5f, new Holoville.HOTween.TweenParms ().Prop ("posY", -40, true).Ease (Holoville.HOTween.EaseType.EaseInQuad).OnUpdate (updatePos)));
		posYSequence.Play ();
		
		// Snaps to the take-off x that the bubbles marked. The first 0.3 s step holds there, the
		// middle 2 s moves to _endX, and the last 0.3 s holds again.
		posX = _startX;
		
		Holoville.HOTween.Sequence posXSequence = new Holoville.HOTween.Sequence ();
		posXSequence.Append (Holoville.HOTween.HOTween.To (this, 0.3f, new Holoville.HOTween.TweenParms ().Prop ("posX", _startX, false).Ease (Holoville.HOTween.EaseType.EaseInOutCirc).OnUpdate (updatePos)));
		posXSequence.Append (Holoville.HOTween.HOTween.To (this, 2, new Holoville.HOTween.TweenParms ().Prop ("posX", _endX, false).Ease (Holoville.HOTween.EaseType.EaseInOutQuad).OnUpdate (updatePos)));
		posXSequence.Append (Holoville.HOTween.HOTween.To (this, 0.3f, new Holoville.HOTween.TweenParms ().Prop ("posX", _endX, false).Ease (Holoville.HOTween.EaseType.EaseInOutCirc).OnUpdate (updatePos)));
		posXSequence.Play ();

		posR = 0;

		Holoville.HOTween.Sequence posRSequence = new Holoville.HOTween.Sequence ();
		posRSequence.Append (Holoville.HOTween.HOTween.To (this, 0.3f, new Holoville.HOTween.TweenParms ().Prop ("posR",   0, false).Ease (Holoville.HOTween.EaseType.EaseInOutCirc).OnUpdate (updatePos)));
		// Spins from 0 to 180 degrees during the same 2 s crossing.
		posRSequence.Append (Holoville.HOTween.HOTween.To (this, 2,    new Holoville.HOTween.TweenParms ().Prop ("posR", 180, false).Ease (Holoville.HOTween.EaseType.EaseInOutQuad).OnUpdate (updatePos)));
		posRSequence.Append (Holoville.HOTween.HOTween.To (this, 0.3f, new Holoville.HOTween.TweenParms ().Prop ("posR", 180, false).Ease (Holoville.HOTween.EaseType.EaseInOutCirc).OnUpdate (updatePos)));
		posRSequence.Play ();

		frame = 0;
		
		Holoville.HOTween.Sequence frameSequence = new Holoville.HOTween.Sequence ();
		frameSequence.Append (Holoville.HOTween.HOTween.To (this, 0.3f, new Holoville.HOTween.TweenParms ().Prop ("frame", 0, false).Ease (Holoville.HOTween.EaseType.EaseInOutCirc).OnUpdate (updatePos)));
		// The frame runs from 0 to 8 over the crossing and is floored in updatePos, so frames 0–7
		// play and 8 shows only at the end.
		frameSequence.Append (Holoville.HOTween.HOTween.To (this, 2,    new Holoville.HOTween.TweenParms ().Prop ("frame", 8, false).Ease (Holoville.HOTween.EaseType.EaseInOutQuad).OnUpdate (updatePos)));
		frameSequence.Append (Holoville.HOTween.HOTween.To (this, 0.3f, new Holoville.HOTween.TweenParms ().Prop ("frame", 8, false).Ease (Holoville.HOTween.EaseType.EaseInOutCirc).OnUpdate (updatePos)));
		frameSequence.Play ();

	}
	
	private void updatePos () {
		if (!_isKilled) {
			transform.position = new Vector3 (posX, posY, transform.position.z);
			transform.localEulerAngles = new Vector3 (0, 0, posR * transform.localScale.x);
			animator.SetFrame (Mathf.FloorToInt (frame));
		}
	}
}
