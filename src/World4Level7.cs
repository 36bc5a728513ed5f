/*
 * A two-stage boss fight is run by delayed calls and tweens. Five seconds after scene start the
 * shark loop begins, repeating a normal shark attack every 5 seconds or a bomb shark attack
 * followed by a 10 second wait. When the shark's health reports killed, the loop stops and, five
 * seconds later, the octopus cycle starts. That cycle is jump up, then whips and bites, then a
 * bomb-and-dive routine that leads back to jump up. _attackCounter is shared by both stages and
 * reset between them. Killing the octopus turns every pending octopus step into a no-op, completes
 * the level and shows the ship, whose stop event moves to the next level.
 */
using UnityEngine;
using Holoville.HOTween;

public class World4Level7 : CustomLevel
{
	public AudioClip silenceClip;
	
	public Shark shark;
	public BombShark bombShark;
	public tk2dSpriteAnimator face;
	public tk2dSpriteAnimator faceHit;
	
	public Transform cornerLeft;
	public Transform cornerRight;
	
	public Collider2D leftPokeCollider;
	public Collider2D rightPokeCollider;
	
	public Health sharkHealth;
	bool _sharkDestroyed = false;
	/// <summary>
	/// Counts normal attacks since the last bomb; both stages use it, and it is reset at scene
	/// start and when the shark dies.
	/// </summary>
	int _attackCounter = 0;
	
	public OctoShark octoShark;
	public Health octoHealth;
	/// <summary>
	/// Raised by the octopus damage event and cleared in each Update right after being copied to
	/// the hit face, so the hit face shows for one update per damage report.
	/// </summary>
	bool _octoBeingDamaged = false;
	/// <summary>
	/// Every octopus step checks this before acting, so delayed calls already scheduled do nothing
	/// after death.
	/// </summary>
	bool _octoDestroyed = false;
	
	public SharkShip sharkShip;
	public AudioClip roaaarClip;
	
	protected override void Awake()
	{
		base.Awake();
		sharkShip.gameObject.SetActive(false);
		leftPokeCollider.enabled = false;
		rightPokeCollider.enabled = false;
		
		sharkHealth.onKilled += new Health.KilledDelegate(handleOnSharkKilled);
		
		octoHealth.onLosingHealth += new Health.LosingHealthDelegate(handleOnOctoLosingHealth);
		octoHealth.onKilled += new Health.KilledDelegate(handleOnOctoKilled);
		
		sharkShip.onBeam += new SharkShip.EventDelegate(handleOnShipBeam);
		sharkShip.onStop += new SharkShip.EventDelegate(handleOnShipStop);
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Removing a fresh delegate instance works because C# delegate equality compares target
		// and method.
		sharkHealth.onKilled -= new Health.KilledDelegate(handleOnSharkKilled);
		octoHealth.onLosingHealth -= new Health.LosingHealthDelegate(handleOnOctoLosingHealth);
		octoHealth.onKilled -= new Health.KilledDelegate(handleOnOctoKilled);
		sharkShip.onBeam -= new SharkShip.EventDelegate(handleOnShipBeam);
		sharkShip.onStop -= new SharkShip.EventDelegate(handleOnShipStop);
	}
	
	protected override void handleSceneStart()
	{
		base.handleSceneStart();
		_attackCounter = 0;
		new CallDelayer().DelayCall(sharkStartAttack, 5);
	}
	
	protected override void Update()
	{
		base.Update();
		
		faceHit.renderer.enabled = _octoBeingDamaged;
		_octoBeingDamaged = false;
	}
	
	void handleOnSharkKilled(Health health)
	{
		_sharkDestroyed = true;
		_attackCounter = 0;
		new CallDelayer().DelayCall(octoStartAttack, 5);
	}
	
	void handleOnOctoLosingHealth(Health health, float amount)
	{
		_octoBeingDamaged = true;
	}
	
	void handleOnOctoKilled(Health health)
	{	
		_octoDestroyed = true;
		// Stops tweens running on the octopus transform so the death animation is not moved by a
		// jump or dive in progress.
		HOTween.Kill(octoShark.transform);
		face.Play("Die");
		sharkShip.gameObject.SetActive(true);
		Complete();
	}
	
	void handleOnShipBeam()
	{
		_musicManager.PlayMusicClip(silenceClip, true);
	}
	
	void handleOnShipStop()
	{
		GotoNextLevel();
	}
	
	void sharkStartAttack()
	{
		SetActivity("shark");
		sharkAttack();
	}
	
	void sharkAttack()
	{
		PlayMusic();
		// Once the shark is destroyed, no further attack is scheduled, which ends this loop.
		if(!_sharkDestroyed)
		{
			// A normal attack happens while health is above 1 or fewer than two attacks have
			// passed. Example at health 1: counter 0 leads to an attack (counter 1), then another
			// attack (counter 2), then a bomb and a reset to 0. At higher health the bomb never
			// occurs.
			if(sharkHealth.amount > 1 || _attackCounter < 2)
			{	
				shark.Attack();
				new CallDelayer().DelayCall(sharkAttack, 5);
				_attackCounter++;
			}
			else
			{
				bombShark.Attack();
				new CallDelayer().DelayCall(sharkAttack, 10);
				_attackCounter = 0;
			}
		}
	}
	
	void octoStartAttack()
	{
		SetActivity("octopus");
		octoJumpUp();
	}
	
	void octoAction()
	{
		// Two normal actions, then a bomb: counter 0 and 1 choose a whip or bite, counter 2
		// schedules the bomb and resets; each chosen action starts 3 seconds later.
		if(_attackCounter < 2)
		{
			// 0 leads to a left whip, 1 to a right whip, and any other value to a bite.
			int pokeDirection = octoShark.findHero();
			if(pokeDirection == 0)
			{
				new CallDelayer().DelayCall(octoPrePokeLeft, 3f);
			}
			else if(pokeDirection == 1)
			{
				new CallDelayer().DelayCall(octoPrePokeRight, 3f);
			}
			else
			{
				new CallDelayer().DelayCall(octoBite, 3f);
			}
			_attackCounter++;
		}
		else
		{
			new CallDelayer().DelayCall(octoBomb, 3f);
			_attackCounter = 0;
		}
	}
	
	void octoJumpUp()
	{
		if(!_octoDestroyed)
		{
			octoShark.octoState = OctoShark.OctoState.JumpUp;
			
			// Rises to y 21 in one second; its completion turns danger on and picks the next
			// action.
			HOTween.To(octoShark.transform, 1f, 
				new TweenParms().Prop("position", new Vector3( octoShark.transform.position.x, 21, octoShark.transform.position.z))
				.Ease(EaseType.EaseOutBack).OnComplete(onOctoJumpUpComplete)
			);
		}
	}
	
	void onOctoJumpUpComplete()
	{
		if(!_octoDestroyed)
		{
			_soundManager.PlaySoundEffect(roaaarClip);
			face.Play("Hello");
			faceHit.Play("Hello-Hit");
			octoShark.octoState = OctoShark.OctoState.AllFours;
			octoShark.enableDanger(true);
			octoAction();
		}
	}
	
	void octoBite()
	{
		if(!_octoDestroyed)
		{
			HOTween.To(octoShark.transform, 0.7f, 
				new TweenParms().Delay(0.1f).Prop("position", new Vector3( octoShark.transform.position.x, 15, octoShark.transform.position.z))
				.Ease(EaseType.EaseInBack).OnComplete(onOctoBiteComplete)
			);
			face.Play("Bite");
			faceHit.Play("Bite-Hit");
		}
	}
	
	void onOctoBiteComplete()
	{
		if(!_octoDestroyed)
		{
			HOTween.To(octoShark.transform, 0.7f, 
				new TweenParms().Prop("position", new Vector3( octoShark.transform.position.x, 21, octoShark.transform.position.z))
				.Ease(EaseType.EaseInBack)
			);
			// The return tween has no callback; the next action is scheduled at once and starts 3
			// seconds later.
			octoAction();
		}
	}
	
	void octoPrePokeLeft()
	{
		if(!_octoDestroyed)
		{
			face.Play("WhipLeft");
			faceHit.Play("WhipLeft-Hit");
			// Relative tween: the corner moves by (7, 7) here and by (-7, -7) in octoPokeLeft,
			// ending where it started.
			HOTween.To(cornerLeft, 1f,
				new TweenParms().Prop("position", new Vector3(7f, 7f, 0f), true).Ease(EaseType.EaseOutBack)
			);
			new CallDelayer().DelayCall(octoPokeLeft, 1.5f);
		}
	}
	
	void octoPokeLeft()
	{
		if(!_octoDestroyed)
		{
			leftPokeCollider.enabled = true;
			HOTween.To(cornerLeft, 0.5f,
				new TweenParms().Prop("position", new Vector3(-7f, -7f, 0f), true).Ease(EaseType.EaseInBack)
			);
			// The poke collider stays on for one second; then both colliders are disabled.
			new CallDelayer().DelayCall(octoDisablePokeColliders, 1f);
			octoAction();
		}
	}
	
	void octoPrePokeRight()
	{
		if(!_octoDestroyed)
		{
			face.Play("WhipRight");
			faceHit.Play("WhipRight-Hit");
			HOTween.To(cornerRight, 1f,
				new TweenParms().Prop("position", new Vector3(-7f, 7f, 0f), true).Ease(EaseType.EaseOutBack)
			);
			new CallDelayer().DelayCall(octoPokeRight, 1.5f);
		}
	}
	
	void octoPokeRight()
	{
		if(!_octoDestroyed)
		{
			rightPokeCollider.enabled = true;
			HOTween.To(cornerRight, 0.5f,
				new TweenParms().Prop("position", new Vector3(7f, -7f, 0f), true).Ease(EaseType.EaseInBack)
			);
			new CallDelayer().DelayCall(octoDisablePokeColliders, 1f);
			octoAction();
		}
	}
			
	void octoDisablePokeColliders()
	{
		leftPokeCollider.enabled = false;
		rightPokeCollider.enabled = false;
	}
			
	void octoBomb()
	{
		if(!_octoDestroyed)
		{
			face.Play("Napalm");
			faceHit.Play("Napalm-Hit");
			// Danger is off while the octopus rises to y 45 for the bomb.
			octoShark.octoState = OctoShark.OctoState.JumpUp;
			octoShark.enableDanger(false);
			
			HOTween.To(octoShark.transform, 1, 
				new TweenParms().Prop("position", new Vector3( octoShark.transform.position.x, 45, octoShark.transform.position.z))
				.Ease(EaseType.EaseInBack).OnComplete(octoDropMissile)
			);
		}
	}
	
	void octoDropMissile()
	{
		if(!_octoDestroyed)
		{
			// The missile drops at 0.5 seconds and the dive starts at 1.5 seconds; jump up follows
			// 4 seconds after the dive, restarting the cycle.
			new CallDelayer().DelayCall(octoShark.dropMissile, 0.5f);
			new CallDelayer().DelayCall(octoJumpDown, 1.5f);
		}
	}
	
	void octoJumpDown()
	{
		if(!_octoDestroyed)
		{
			octoShark.octoState = OctoShark.OctoState.JumpDown;
			HOTween.To(octoShark.transform, 2, 
				new TweenParms().Prop("position", new Vector3( octoShark.transform.position.x, -10, octoShark.transform.position.z))
				.Ease(EaseType.EaseInBack)
			);
			new CallDelayer().DelayCall(octoJumpUp, 4);
		}
	}
}
