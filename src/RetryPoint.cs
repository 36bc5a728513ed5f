/*
 * Keeps a queue of heroes waiting for a retry and brings them back one at a time at this point,
 * with orbiting sprites showing how many tries are left. Retry queues the hero, hides it, starts
 * moving it here, and opens the portal on first use. Respawns start only once the point is open
 * and no other respawn is running. Each respawn is a timed chain: respawnHero, then
 * respawnHeroDirect, playPortal, playBurst and finally burstDone. _isRespawningHero locks the
 * point from the start of the chain until burstDone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class RetryPoint : MonoBehaviour {
	public delegate void OnHeroRespawn(Hero hero);
	public delegate void OnHeroRetry(Hero hero);
	public delegate void RetryDelegate(Hero hero);

	public event RetryDelegate onRetry;
	public event OnHeroRespawn onHeroRespawn;
	public event OnHeroRetry onHeroRetry;

    public int retriesLeft = 3;
	/// <summary>
	/// Number of sprites that should still be shown: tries left plus heroes still queued, since a
	/// queued hero's try is already taken from retriesLeft.
	/// </summary>
	private int _visibleRetriesLeft;
	
	private Queue<Hero> _heroesToRetry = new Queue<Hero>();
	
	public RetryPointSprite retryPointSpritePrefab;
	
	private SoundManager _soundManager;
	private tk2dSpriteAnimator _animator;
	
	private List<RetryPointSprite> _sprites;
	
	public tk2dSpriteAnimator burstAnimator;
	public tk2dSpriteAnimator burst2Animator;
	
	public AudioClip burstSound;
	
	private bool _isRespawningHero;
	private bool _isOpen;
	
	void Awake() {		
		_soundManager = ObjectPool.soundManager;
		_animator = GetComponent<tk2dSpriteAnimator>();
		_animator.Stop();
		
		_visibleRetriesLeft = retriesLeft;
		
		createSprites();
	}
	
	void Update() 
	{
		// Opening is handled by isOpenend, which skips the one-second wait in respawnHero.
		if(_isOpen && !_isRespawningHero && _heroesToRetry.Count > 0)
		{
			respawnHero();
		}
	}

	
	void createSprites()
	{
		// Destroys any earlier sprites so that SetNumTries can rebuild the ring from scratch.
		if(_sprites != null)
		{
			foreach(RetryPointSprite rps in _sprites)
			{
				Destroy(rps.gameObject);	
			}
		}
		_sprites = new List<RetryPointSprite>();
		for(int i = 0; i < retriesLeft; i++)
		{
			RetryPointSprite rps = (RetryPointSprite)Instantiate(retryPointSpritePrefab, transform.position, Quaternion.identity);
			rps.transform.parent = transform;
			rps.transform.localPosition = new Vector3(0,0,-1);
			HOTween.Kill(rps);
			// Spreads the sprites evenly around the circle; with 3 tries the offsets are 0, 1/3
			// and 2/3 of a turn.
			rps.phaseOffset = (float)i/(float)retriesLeft;
			_sprites.Add(rps);
		}
	}
	
	void open()
	{
		_animator.Play();
		// The sprites appear after 1 s, and respawning is allowed after 2 s.
		new CallDelayer().DelayCall(makeSpritesAppear, 1f);
		new CallDelayer().DelayCall(isOpenend, 2f);
	}
	
	void makeSpritesAppear()
	{
		for(int i = 0; i < _sprites.Count; i++)
		{
			_sprites[i].phaseOffset = (float)i/(float)_sprites.Count;
			_sprites[i].Appear();
		}
	}
	
	void isOpenend()
	{
		_isOpen = true;
		if(!_isRespawningHero && _heroesToRetry.Count > 0)
		{
			respawnHeroDirect();
		}
	}
	
	void respawnHero() 
	{
		_isRespawningHero = true;
		
		new CallDelayer().DelayCall(respawnHeroDirect, 1f);
	}
	
	void respawnHeroDirect() {
		_isRespawningHero = true;
		
		// Shrinks the first sprite, which is the one playBurst destroys first.
		_sprites[0].Disappear();
		
		new CallDelayer().DelayCall(playPortal, 0.5f);
	}
	
	void playPortal()
	{
		_soundManager.PlaySoundEffect(burstSound);
		
		burst2Animator.transform.localScale = new Vector3(0,0,1);
		HOTween.To(burst2Animator.transform, 0.25f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutQuad));
		
		new CallDelayer().DelayCall(playBurst, 0.25f);
		
		burst2Animator.renderer.enabled = true;
	}
	
	void playBurst()
	{
		Hero hero = _heroesToRetry.Dequeue();
		// Example: retriesLeft 1 with 2 heroes queued; after the dequeue, 1 + 1 = 2, so one of 3
		// sprites is removed.
		_visibleRetriesLeft = retriesLeft + _heroesToRetry.Count;
		
		HOTween.To(burst2Animator.transform, 0.25f, new TweenParms().Prop("localScale", new Vector3(0, 0, 1)).Ease(EaseType.EaseInQuad));
		
		while(_visibleRetriesLeft < _sprites.Count)
		{
			Destroy(_sprites[0].gameObject);
			_sprites.RemoveAt(0);
		}
		
		for(int i = 0; i < _sprites.Count; i++)
		{
			_sprites[i].Appear();
		}
		
		// When no sprites remain, burstDone is not scheduled, so _isRespawningHero stays true and
		// no further respawn starts.
		if(_sprites.Count <= 0)
		{
			_animator.renderer.enabled = false;
		}
		else
		{
			new CallDelayer().DelayCall(burstDone, 1f);	
		}
		
		// Stops the move tween started in Retry so it cannot pull the hero after it has been
		// placed here.
		HOTween.Kill(hero.transform);
		hero.transform.position = new Vector3(transform.position.x, transform.position.y, hero.transform.position.z);
		hero.gameObject.SetActive(true);
		
		if(onHeroRespawn != null)
		{
			onHeroRespawn(hero);
		}
		
		burstAnimator.renderer.enabled = true;
		burstAnimator.Play();
		
		// Over 4 s, moves the remaining sprites back to even spacing.
		for(int i = 0; i < _sprites.Count; i++)
		{
			HOTween.Kill(_sprites[i]);
			HOTween.To(_sprites[i], 4f, new TweenParms().Prop("phaseOffset", (float)i / (float)_sprites.Count).Ease(EaseType.EaseInOutQuad));
		}
	}
	
	void burstDone()
	{
		_isRespawningHero = false;
	}
	
	public void SetNumTries(int numTries)
	{
		retriesLeft = numTries;
		_visibleRetriesLeft = retriesLeft;
		
		if(retriesLeft <= 0)
		{
			_animator.renderer.enabled = false;
		}
		
		createSprites();
	}
	
	public bool Retry(Hero hero)
	{
		if(!_isOpen)
		{
			open();
		}
		
		// Returns false and queues nothing when no tries are left.
		if(retriesLeft > 0)
		{
			_heroesToRetry.Enqueue(hero);
			
			if(onHeroRetry != null)
			{
				onHeroRetry(hero);
			}
			
			HOTween.To(hero.transform, 1.5f, new TweenParms().Prop("position", new Vector3(transform.position.x, transform.position.y, hero.transform.position.z)).Ease(EaseType.EaseInOutQuad));
			hero.gameObject.SetActive(false);
			
			
			// Only heroes with a player use up a try.
			if(hero.player != null)
			{
				retriesLeft --;
			}
			
			if(onRetry != null)
			{
				onRetry(hero);
			}
			
			return true;
		}
		
		return false;
	}
}
