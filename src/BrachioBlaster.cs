/*
 * Drives a boss that eases into goalPos and then fires blasts in a loop. Each frame event of the
 * head animation triggers one blast, a short hazard window and a knock-back tween, after which the
 * head animation restarts. Health events drive a one-frame hit flash. On death, health events also
 * leave a detached explosion that is cleaned up after a delay.
 */
using UnityEngine;
using Holoville.HOTween;

public class BrachioBlaster : Boss
{
	public Vector2 goalPos;
	
	public tk2dSpriteAnimator headAnimator;
	public tk2dSpriteAnimator blastAnimator;
	
	public Blink headBlink;
	public tk2dSpriteAnimator headBlinkAnimator;
	
	public Transform blastTransform;
	public Danger blastDanger;
	
	public Health health;
	
	public Transform target;
	
	public Transform level;
	
	public GameObject explosion;

	public AudioClip explodeClip;
	public AudioClip shootClip;
	
	bool _isLosingHealth;

	public void Awake()
	{
		base.Awake();
		
		blastDanger.Disable();
		blastAnimator.renderer.enabled = false;
	
		health.onKilled += handleonKilled;
		health.onLosingHealth += handleonLosingHealth;
	}
	
	void handleonLosingHealth(Health health, float amount)
	{
		_isLosingHealth = true;
	}

	public void Start()
	{		
		base.Start();
		
		enter();
		
		getRandomX();
	}
	
	public void Update()
	{
		base.Update();
		
		// Tilts 10 degrees per world unit of horizontal offset from goalPos; at the 3-unit
		// knock-back peak that is 30 degrees.
		transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 10.0f * (transform.position.x - goalPos.x)));
		
		if (_isLosingHealth)
		{
			headBlink.renderer.enabled = true;
			_isLosingHealth = false;
		}
		else
		{
			headBlink.renderer.enabled = false;			
		}
	}
	
	void getRandomX()
	{
		(new CallDelayer()).DelayCall(getRandomX, 5.0f);
	}
	
	void destroy()
	{
		Destroy(gameObject);
	}
	
	public void OnDestroy()
	{
		base.OnDestroy();
		
		Destroy(explosion.gameObject);
		
		health.onLosingHealth -= handleonLosingHealth;
		health.onKilled -= handleonKilled;
	}
	
	void handleonKilled(Health health) 
	{
		_soundManager.PlaySoundEffect(explodeClip);
	
		// Moved to the boss's parent so it stays visible when the boss is deactivated; OnDestroy
		// removes it because it is no longer a child.
		explosion.transform.parent = transform.parent;
		explosion.SetActive(true);
		gameObject.SetActive(false);	
		blastTransform.gameObject.SetActive(false);
		
		(new CallDelayer()).DelayCall(destroy, 10.0f);
	}
	
	void enter()
	{
		HOTween.To(transform, 1.5f, new TweenParms().Prop("position", new Vector3(goalPos.x, goalPos.y, transform.position.z)).Ease(EaseType.EaseInOutBack).OnComplete(onEnterComplete));
		prepareBlast();
	}
	
	void onEnterComplete()
	{

	}
	
	void prepareBlast()
	{
		headAnimator.AnimationEventTriggered = onBlast;
		headAnimator.PlayFrom(0.0f);
		headBlinkAnimator.PlayFrom(0.0f);
		blastDanger.Disable();
	}
	
	void onBlast(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frame)
	{
		_soundManager.PlaySoundEffect(shootClip);
	
		headAnimator.AnimationEventTriggered = null;
		
		blast();
		if(blastDanger != null)
		{
			// Enabled after blast(), because blast() calls prepareBlast(), which disables the
			// danger; reversing the order would leave no hazard window.
			blastDanger.Enable();
		}
		(new CallDelayer()).DelayCall(stopDanger, 0.5f);
	}
	
	void blast()
	{
		if(blastAnimator != null)
		{
			blastAnimator.renderer.enabled = true;
			// Parenting to the head and zeroing the local position snaps the blast to the head;
			// reparenting to level then keeps it at that world point while the boss recoils.
			blastTransform.parent = headAnimator.transform;
			blastTransform.localPosition = Vector3.zero;
			blastTransform.parent = level;
			blastAnimator.PlayFrom(0.0f);
			knockBack();
			prepareBlast();
		}
	}
	
	void stopDanger()
	{
		blastDanger.Disable();
	}
	
	void knockBack()
	{
		Sequence seq = new Sequence();
		
		// Recoil goes 3 units right of goalPos at a random height within 1.5 of goalPos.y, then
		// returns over 1 s; the first leg restarts the head animation when it ends.
		seq.Append(HOTween.To(transform, 0.5f, new TweenParms().Prop("position", new Vector3(goalPos.x + 3.0f, UnityEngine.Random.Range(goalPos.y - 1.5f, goalPos.y + 1.5f), transform.position.z)).Ease(EaseType.EaseOutQuad).OnComplete(prepareBlast)));
		seq.Append(HOTween.To(transform, 1.0f, new TweenParms().Prop("position", new Vector3(goalPos.x, goalPos.y, transform.position.z)).Ease(EaseType.EaseInOutBack)));
		
		seq.Play();
	}
}
