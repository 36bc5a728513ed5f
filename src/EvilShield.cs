/*
 * Turns damage into a shield: while a beam hits it, it loses health; while enabled, it knocks back
 * any Hero that touches it; and it flashes a hit overlay whenever it loses health. Awake
 * subscribes three handlers, and OnDestroy removes the same three. Enable and Disable switch the
 * animation, collider and enabled flag together.
 */
using UnityEngine;

public class EvilShield : MonoBehaviour 
{
	public tk2dSpriteAnimator shieldAnimation;
	public GameObject hitOverlay;
	public Health health;
	public new Collider2D collider;
	public ColliderTrigger colliderTrigger;
	public BeamTargetRef beamTargetRef;

	private bool _beingHit;
	private bool _isEnabled = true;

	private void Awake()
	{
		health.onLosingHealth += handleonLosingHealth;
		colliderTrigger.onFirstTrigger += handleonFirstTrigger;
		beamTargetRef.onBeingHit += handleonBeingHit;
	}

	public void Enable()
	{
		shieldAnimation.Play("Shield");
		collider.enabled = true;
		_isEnabled = true;
	}

	public void Disable()
	{
		shieldAnimation.Play("Destroyed");
		collider.enabled = false;
		_isEnabled = false;
	}

	private void handleonBeingHit()
	{
		// The damage is scaled by frame time, so a beam held on the shield costs about one health
		// per second at any frame rate.
		health.ApplyDamage(1 * Time.deltaTime);
	}

	private void handleonFirstTrigger(Collider2D otherCollider)
	{
		Hero hero = otherCollider.GetComponent<Hero>();
		if((hero != null) && _isEnabled)
		{
			hero.EnterFire(false);
			hero.Boost(hero.transform.position - transform.position, Vector2.one * 10);
		}
		// This re-arms the trigger after every contact, Hero or not, so the next touch fires the
		// handler again.
		colliderTrigger.ResetFirst();
	}

	private void OnDestroy()
	{
		health.onLosingHealth -= handleonLosingHealth;
		colliderTrigger.onFirstTrigger -= handleonFirstTrigger;
		beamTargetRef.onBeingHit -= handleonBeingHit;
	}

	private void handleonLosingHealth(Health health, float amount)
	{
		_beingHit = true;
	}

	private void Update()
	{
		// The overlay shows for one frame per health loss. It stays lit only while losses keep
		// arriving each frame.
		hitOverlay.gameObject.SetActive(_beingHit);
		_beingHit = false;
	}
}
