/*
 * Steps a crab boss through visual damage stages as its Health reports losses, swapping body, claw
 * and hit animations, toggling the spikes trigger and bottom collider, and starting smoke, a
 * looping warning-light sound and fire. The hit overlay is shown for one frame after each loss. On
 * death it plays the finale effects, shakes the camera and raises onKilled for listeners.
 */
using UnityEngine;

[RequireComponent(typeof(Health))]
[RequireComponent(typeof(tk2dSpriteAnimator))]
public class CrabHealth : MonoBehaviour 
{
	public delegate void KilledDelegate();
	public event KilledDelegate onKilled;
	
	public enum CrabState
	{
		Full,
		Damaged,
		MoreDamaged,
		Robot,
		RobotDamaged,
		RobotKilled
	}
	
	CrabState _crabState = CrabState.Full;
	public CrabState crabState { get { return _crabState; } }
	
	public AudioClip explosionClip;
	public AudioClip bigExplosionClip;
	
	tk2dSpriteAnimator _bodyAnimator;
	Health _health;
	
	public tk2dSpriteAnimator clawRight;
	
	public tk2dSpriteAnimator hitAnimator;
	
	public tk2dSpriteAnimator[] explosions;
	
	bool _beingDamanged;
	
	public tk2dSpriteAnimator warningLight;
	
	public tk2dSpriteAnimator fire;
	
	public ParticleSystem[] smokeParticles;
	
	public tk2dSpriteAnimator bigExplosion;
	
	public ColliderTrigger spikesColliderTrigger;
	
	SoundManager _soundManager;
	SceneManager _sceneManager;
	
	GameCam _gameCam;
	
	public Collider2D bottomCollider;
	
	public AudioClip warningLightAudioClip;
	public AudioClip warningLightBrokenClip;
	
	SoundManager.SoundHandle _warningLightSoundHandle;
	
	void Awake()
	{
		bottomCollider.enabled = false;
		spikesColliderTrigger.gameObject.SetActive(false);
	
		_bodyAnimator = GetComponent<tk2dSpriteAnimator>();
		_health = GetComponent<Health>();
		
		_health.onLosingHealth += handleOnLosingHealth;
		_health.onKilled += handleOnKilled;
		
		_soundManager = ObjectPool.soundManager;
		_sceneManager = ObjectPool.sceneManager;
	}
	
	void Start()
	{
		_gameCam = _sceneManager.currentLevelLoader.level.gameCam;
	}
	
	void Update()
	{
		// Shows the hit overlay for the frame after a loss, then clears the flag so it hides again
		// unless another loss arrives.
		hitAnimator.renderer.enabled = _beingDamanged;
		_beingDamanged = false;
	}
	
	void OnDestroy()
	{
		// Stops the looping warning-light sound if the object is removed without dying.
		_soundManager.StopSoundEffect(ref _warningLightSoundHandle);
	}
	
	void handleOnLosingHealth(Health health, float amount)
	{		
		// Thresholds are 11.25, 7.5, 3.75 and 2 on the amount Health passes. Each call advances at
		// most one stage, so an amount of 3 while Full only reaches Damaged; the next loss moves
		// on to MoreDamaged.
		if (_crabState == CrabState.Full && amount < 225.0f / 20.0f) 
		{
			_crabState = CrabState.Damaged;
			
			_bodyAnimator.Play("BodyDamaged");
			hitAnimator.Play("BodyDamagedHit");
			spikesColliderTrigger.gameObject.SetActive(true);
			playExplosions();
		}
		else if (_crabState == CrabState.Damaged && amount < 150.0f / 20.0f) 
		{
			_crabState = CrabState.MoreDamaged;
			
			_bodyAnimator.Play("BodyMoreDamaged");
			hitAnimator.Play("BodyMoreDamagedHit");
			clawRight.Play("RightClawDamaged");
			foreach (ParticleSystem smokeParticle in smokeParticles)
			{
				smokeParticle.Play();
			}
			playExplosions();
		}
		else if (_crabState == CrabState.MoreDamaged && amount < 75.0f / 20.0f) 
		{
			bottomCollider.enabled = true;
			spikesColliderTrigger.gameObject.SetActive(false);
		
			_crabState = CrabState.Robot;
			
			_bodyAnimator.Play("BodyRobot");
			hitAnimator.Play("BodyRobotHit");
			clawRight.Play("RightClawRobot");
			warningLight.renderer.enabled = true;
			// Looped; the handle is kept so the sound can be stopped on kill or destroy.
			_warningLightSoundHandle = _soundManager.PlaySoundEffect(warningLightAudioClip, true);
			playExplosions();
		}
		else if (_crabState == CrabState.Robot && amount < 2.0f)
		{
			_crabState = CrabState.RobotDamaged;
			fire.renderer.enabled = true;
			warningLight.Play("WarningLightBroken");
			_soundManager.PlaySoundEffect(warningLightBrokenClip);
		}
		
		_beingDamanged = true;
	}
	
	void handleOnKilled(Health health)
	{		
		_soundManager.StopSoundEffect(ref _warningLightSoundHandle);
		
		clawRight.Play("SaveTheFuture");
		
		playExplosions();
		
		bigExplosion.renderer.enabled = true;
		bigExplosion.Play();
		
		_gameCam.shakeChannels[GameCam.SHAKECHANNEL_EXPLOSION].FadeOut(3.0f, 1.0f);
		
		_soundManager.PlaySoundEffect(bigExplosionClip);
		
		// Raised last, after all effects have started; the null check covers the case of no
		// subscribers.
		if (onKilled != null) onKilled();
	}
	
	void playExplosions()
	{
		foreach (tk2dSpriteAnimator explosion in explosions)
		{		
			// One explosion sound is played per entry, so several overlap.
			_soundManager.PlaySoundEffect(explosionClip);
		
			explosion.gameObject.renderer.enabled = true;
			explosion.Play();
		}
	}
}
