/*
 * Shows a time-burst effect that brings a hero into the level. LateAwake must give it the hero,
 * camera follow point and level before Start, which throws if the hero is missing. Spawn either
 * plays the animation, whose "Enter" frame event calls spawnHero, or calls spawnHero directly.
 * spawnHero runs at most once: it attaches the camera point to the hero, activates the hero and
 * reports it to the level.
 */
using UnityEngine;
using System.Collections;

public class TimeBurst : MonoBehaviour {
	private tk2dSpriteAnimator _animator;

	private CamFollowPoint _camFollowPoint;
	private Hero _hero;
	private Level _level;
	
	private bool _hasSpawnedHero;
	
	public Hero hero {
		get {
			return _hero;
		}
	}

	public bool hasSpawnedHero {
		get {
			return _hasSpawnedHero;
		}
	}
	
	private bool _playAnimation = true;
	
	void Awake() {
		// Puts the effect at z 10, keeping its x and y.
		gameObject.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, 10);
		
		_animator = GetComponent<tk2dSpriteAnimator>();
		_animator.AnimationEventTriggered += handleAnimationEventTriggered;
		renderer.enabled = false;
	}
	
	void OnDestroy() {
		_animator.AnimationEventTriggered -= handleAnimationEventTriggered;
	}
	
	public void LateAwake(bool playAnimation, CamFollowPoint camFollowPoint, Hero hero, Level level) {
		_playAnimation = playAnimation;
		_camFollowPoint = camFollowPoint;
		_hero = hero;
		_level = level;
	}
	
	void Start() {
		
		if(_hero == null)
		{
			throw new UnityException("Missing reference to hero (no late awake?)");
		}
	}
	
	void handleAnimationEventTriggered (tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frame)
	{
		if(clip.frames[frame].eventInfo == "Enter")
			spawnHero();
	}
	
	void spawnHero() {
		// Does nothing after Clear or after a spawn has already happened.
		if(_hero != null && !_hasSpawnedHero) {
			
			_hasSpawnedHero = true;
			
			_camFollowPoint.transform.parent = _hero.transform;
			
			_camFollowPoint.hero = _hero;
			_camFollowPoint.isActive = true;
			_hero.gameObject.SetActive(true);
			
			_level.HeroSpawned(_hero);
			
			
		}
	}
	
	public void Clear() {
		_hero = null;
	}
	
	public void Spawn(float delay) {
		// A positive delay waits in a coroutine and then calls Spawn(0).
		if(delay <= 0) {
			if(_playAnimation && !_hasSpawnedHero) {
				renderer.enabled = true;
				
				_animator.Play(true);	
			} else {
				spawnHero();
			}
		} else {
			StartCoroutine(delayedSpawn(delay));
		}
	}
	
	public void Spawn() {
		Spawn(0);
			
	}
	
	IEnumerator delayedSpawn(float delay) {
		yield return 	new WaitForSeconds(delay);
		Spawn();
	}
		
}
