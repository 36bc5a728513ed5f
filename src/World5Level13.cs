/*
 * At start the abducted crab rises to crabHigh's height over 10 seconds, then is hidden while its
 * background shrinks to zero width. Killing the boss completes the level and brings in the future
 * hero through a time burst, then the jet hero 1.5 seconds later. Three seconds after the jet hero
 * appears, the jet boss picks up every hero. Update then waits until each level hero is on the jet
 * hero's back, opens the exit portal once and aims the jet boss at it. Within 4 units, it steers
 * the boss into the portal.
 */
using UnityEngine;
using Holoville.HOTween;

[RequireComponent(typeof(Level))]
public class World5Level13 : CustomLevel
{
	
	public InnershipBoss innershipBoss;
	public GameObject abductedCrab;
	public GameObject abductedCrabBackground;
	public Transform crabHigh;
	public tk2dSpriteAnimator futureHeroTimeBurst;
	public Hero futureHero;
	public tk2dSpriteAnimator jetHeroTimeBurst;
	public Hero jetHero;
	public JetHeroBoss jetHeroBoss;
	bool _pickingUpHeroes = false;
	
	public EntranceExitPoint exitPoint;
	bool _exitPointOpen = false;
	public AudioClip squeakToy;
	bool _getSuckedInPortal = false;
	
	
	protected override void Awake()
	{
		base.Awake();
		innershipBoss.onOpen += new InnershipBoss.OpenEvent(handleOnOpen);
		innershipBoss.onKilled += new InnershipBoss.InnershipBossEvent(innershipBossKilled);
	}
	
	protected override void handleSceneStart()
	{
		base.handleSceneStart();
		HOTween.Kill(abductedCrab.transform);
		HOTween.To(abductedCrab.transform, 10f, new TweenParms().Prop("position", new Vector3(abductedCrab.transform.position.x, crabHigh.position.y, abductedCrab.transform.position.z), false).Ease(EaseType.Linear).OnComplete(crabAbducted) );
	}
	
	protected override void Update()
	{
		base.Update();
		if(_pickingUpHeroes)
		{
			bool allHeroesPickedUp = true;
			System.Collections.Generic.List<Hero> heroes = _level.heroes;
			for(int i = 0; i < heroes.Count; i++)
			{
				// Only heroes in _level.heroes are checked; futureHero is picked up but not
				// required here.
				if(!(jetHero as JetHero).normalHeroesOnBack.Contains(heroes[i]))
				{
					allHeroesPickedUp = false;
				}
			}
		
			if(allHeroesPickedUp)
			{
				if(!_exitPointOpen)
				{
					// The portal grows from zero to full scale over one second; _exitPointOpen
					// keeps this from repeating.
					exitPoint.portal.transform.localScale = Vector3.zero;
					HOTween.To(exitPoint.portal.transform, 1f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutQuad));
					exitPoint.portal.Activate();
					_exitPointOpen = true;
					
					jetHeroBoss._target = exitPoint.portal.transform;
				}
				
				if(_getSuckedInPortal)
				{
					Vector2 exitPointPosition = exitPoint.portal.transform.position;
					// Offset times min(1, distance). Example: offset (3, 4) has distance 5, giving
					// (3, 4); offset (0.3, 0.4) has distance 0.5, giving (0.15, 0.2). The boss
					// slows sharply near the portal.
					Vector2 goalVelocity = (exitPointPosition - jetHeroBoss.transform.position2D()) 
						* Mathf.Min(1f, (exitPointPosition - jetHeroBoss.transform.position2D()).magnitude);
					jetHeroBoss.airControlMover.SetGoalAirControlVelocity(goalVelocity);
				}
			}
		}
		// The flag is set here, after the steering block, so steering begins on the next frame and
		// only while every hero is still on the back.
		if(_exitPointOpen)
		{
			if(!_getSuckedInPortal)
			{
				if(Vector2.Distance(exitPoint.portal.transform.position, jetHeroBoss.transform.position) < 4f)
				{
					_getSuckedInPortal = true;
				}
			}
		}
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		innershipBoss.onKilled -= new InnershipBoss.InnershipBossEvent(innershipBossKilled);
		innershipBoss.onOpen -= new InnershipBoss.OpenEvent(handleOnOpen);
	}
	
	void handleOnOpen()
	{
		new CallDelayer().DelayCall(PlayMusic, 2);
	}
	
	void innershipBossKilled()
	{
		enterFutureHero();
		Complete();
	}
	
	void crabAbducted()
	{
		abductedCrab.SetActive(false);
		HOTween.Kill(abductedCrabBackground.transform);
		HOTween.To(abductedCrabBackground.transform, 0.5f, new TweenParms().Prop("localScale", new Vector3(0, abductedCrabBackground.transform.localScale.y, abductedCrabBackground.transform.localScale.z), false).Ease(EaseType.EaseInQuad).OnComplete(bgGone) );
	}
	void bgGone()
	{
		abductedCrabBackground.SetActive(false);
	}
	
	void enterFutureHero()
	{
		futureHeroTimeBurst.AnimationEventTriggered += handleFutureTimeBurstAnimEvent;
		futureHeroTimeBurst.gameObject.SetActive(true);
		futureHeroTimeBurst.Play(false);
		// The jet burst starts 1.5 seconds after the future burst, without waiting for its event.
		new CallDelayer().DelayCall(enableJetTimeBurst, 1.5f);
	}
	
	void handleFutureTimeBurstAnimEvent(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frame)
	{
		// Exact, case-sensitive match on the frame event text.
		if(clip.frames[frame].eventInfo == "Enter")
		{
			futureHero.gameObject.SetActive(true);
			futureHero.Boost(new Vector2(-1,1), Vector2.one * 5);
		}
	}
	
	void enableJetTimeBurst()
	{
		jetHeroTimeBurst.AnimationEventTriggered += handleJetTimeBurstAnimEvent;
		jetHeroTimeBurst.gameObject.SetActive(true);
		jetHeroTimeBurst.Play(false);
	}
	
	void handleJetTimeBurstAnimEvent(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frame)
	{
		if(clip.frames[frame].eventInfo == "Enter")
		{
			jetHero.gameObject.SetActive(true);
			new CallDelayer().DelayCall(pickUpHeroes, 3f);
		}
	}
	
	void pickUpHeroes()
	{
		_pickingUpHeroes = true;
		jetHeroBoss.PickUpHero(futureHero, true);
		System.Collections.Generic.List<Hero> heroes = _level.heroes;
		for(int i = 0; i < heroes.Count; i++)
		{
			jetHeroBoss.PickUpHero(heroes[i], true);
		}
	}
}
