/*
 * Drives a boss phase that slides in, sways x between 30 and 34, and repeats a cycle of bullet
 * bursts and a growing swirl. Start schedules the first burst at 5 s. Each burst schedules bullet
 * cleanup at 10 s and the swirl at 5 s, and hideSwirl schedules the next burst 3 s later. The
 * _isKilled flag, set by the kill handler, stops every scheduled step that checks it. Death plays
 * staggered explosions and deactivates the object when the dying clip reaches its "Die" frame.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class RaptorRexPhase2 : MonoBehaviour
{
	private const int NUM_BULLETS = 100;
	
	public Level level;
	public GameObject bulletHellBullet;
	public GameObject[] bigExplosions;
	private SoundManager _soundManager;
	private float _rotation;
	private float _extraRotation = 0;
	private bool _isKilled = false;
	
	public Blink hit;
	public Health health;
	public Danger danger;
	
	public tk2dSpriteAnimator animator;
	public tk2dSpriteAnimator blinkAnimator;
	public tk2dSpriteAnimator swirl;
	public GameObject[] explosions;
	
	public AudioClip bigExplosionClip;
	public AudioClip explosionClip;
	
	private int _explosionNum = 0;
	private bool _isLosingHealth;
	
	/// <summary>
	/// These are public so the HOTween property tweens can address them by name. Only _x is applied
	/// to the transform.
	/// </summary>
	[HideInInspector]
	public float _x;
	[HideInInspector]
	public float _y;
	
	private List<BulletHellBullet> _bullets = new List<BulletHellBullet>();

	private void Awake()
	{
		// Update overwrites x with _x every frame, so the entry tween in Start effectively moves
		// only y.
		_x = 34;
		_soundManager = ObjectPool.soundManager;
		health.onLosingHealth += handleOnLosingHealth;
		health.onKilled += handleOnKilled;
	}

	private void Start()
	{
		HOTween.Kill(transform);
		HOTween.To(transform, 4, new TweenParms().Prop("position", new Vector3(34, 12, transform.position.z)));
		new CallDelayer().DelayCall(spawnBullets, 5);
		new CallDelayer().DelayCall(moveLeft, 6);
	}
	
	private void Update()
	{
		// x is owned by the _x sway tween, while y comes from whatever else moves the transform.
		transform.position = new Vector3(_x, transform.position.y, transform.position.z);
		if(_isLosingHealth)
		{
			hit.renderer.enabled = true;
			_isLosingHealth = false;
		}
		else
		{
			hit.renderer.enabled = false;
		}
	}

	private void moveLeft()
	{
		HOTween.Kill(this);
		// moveLeft and moveRight chain to each other on completion, giving an endless 15 s sweep
		// between x 30 and 34. The Kill call stops any sweep already running.
		HOTween.To(this, 15, new TweenParms().Prop("_x", 30).Ease(EaseType.EaseInOutQuad).OnComplete(moveRight));
	}

	private void moveRight()
	{
		HOTween.Kill(this);
		HOTween.To(this, 15, new TweenParms().Prop("_x", 34).Ease(EaseType.EaseInOutQuad).OnComplete(moveLeft));
	}

	private void handleOnLosingHealth(Health health, float amount)
	{
		_isLosingHealth = true;
	}
	
	private void handleOnKilled(Health health)
	{
		_isKilled = true;
		destroyBullets();
		hideSwirl();
		danger.gameObject.SetActive(false);
		hit.renderer.enabled = false;
		// The handler is subscribed only at death, so only the dying clip's "Die" event ends the
		// boss. The handler unsubscribes itself.
		animator.AnimationEventTriggered += handleAnimationEvent;
		animator.Play("RaptorRexPhase2Dying");
		// This schedules nine explosions 0.25 s apart, from 0 s to 2 s. playExplosion activates
		// explosions[0] through explosions[8] in turn.
		for(int a = 0; a < 9; a++)
		{
			new CallDelayer().DelayCall(playExplosion, a * 0.25f);
		}
	}
	
	private void handleAnimationEvent(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNum)
	{
		if(clip.GetFrame(frameNum).eventInfo == "Die")
		{
			animator.AnimationEventTriggered -= handleAnimationEvent;
			for(int a = 0; a < bigExplosions.Length; a++)
			{   bigExplosions[a].gameObject.SetActive(true);
				// They are reparented to the level so they stay active after this object is
				// deactivated below.
				bigExplosions[a].gameObject.transform.parent = level.transform;
			}
			level.gameCam.shakeChannels[GameCam.SHAKECHANNEL_EXPLOSION].FadeOut(1, 1, 0);
			_soundManager.PlaySoundEffect(bigExplosionClip);
			gameObject.SetActive(false);
		}
	}

	private void playExplosion()
	{
		_soundManager.PlaySoundEffect(explosionClip);
		explosions[_explosionNum].gameObject.SetActive(true);
		_explosionNum++;
	}
	
	private void attack()
	{
		if(!_isKilled)
		{
			// While health is under 0.5, no burst spawns, and attack reschedules itself every 2 s.
			if(health.health >= 0.50f)
			{
				spawnBullets();
			}
			else
			{
				new CallDelayer().DelayCall(attack, 2f);
			}
		}
	}

	private void spawnBullets()
	{
		if(!_isKilled)
		{
			animator.Play("RaptorRexPhase2Spawning");
			blinkAnimator.Play("RaptorRexPhase2SpawningWhite");
			// Bullet a starts with time −a × 0.025, so the 100 bullets emerge over 2.5 s.
			for(int a = 0; a < NUM_BULLETS; a++)
			{
				spawnBullet(a * 0.025f);
			}
			new CallDelayer().DelayCall(destroyBullets, 10);
			new CallDelayer().DelayCall(doSwirl, 5);
		}
	}

	private void stand()
	{
		if(!_isKilled)
		{
			animator.Play("RaptorRexPhase2Standing");
			blinkAnimator.Play("RaptorRexPhase2StandingWhite");
			new CallDelayer().DelayCall(attack, 2f);
		}
	}
	
	private void spawnBullet(float delay)
	{
		if(!_isKilled)
		{
			BulletHellBullet bullet = ((GameObject)Instantiate(bulletHellBullet,
				bulletHellBullet.transform.position, bulletHellBullet.transform.rotation)).GetComponent<BulletHellBullet>();
			bullet.transform.parent = bulletHellBullet.transform.parent;
			// The angle steps 60° per bullet, plus a −1° drift; both carry over between bursts.
			// For example, on the first burst bullets 0, 1 and 2 get 0°, 59° and 118°.
			bullet.rotation = _rotation + _extraRotation;
			bullet.time = - delay;
			_rotation += 60;
			_extraRotation --;
			_bullets.Add(bullet);
			bullet.gameObject.SetActive(true);
		}
	}
	
	private void destroyBullets()
	{
		for(int a = 0; a < _bullets.Count; a++)
		{
			_bullets[a].Destroy();
		}
		// Clearing means the 10 s timed call that still fires after a kill finds an empty list.
		_bullets.Clear();
	}
	
	private void doSwirl()
	{
		if(!_isKilled)
		{
			// This rewinds to frame 0 and holds it while the swirl fades in from half scale;
			// moveSwirl starts the playback.
			swirl.PlayFromFrame(0);
			swirl.Stop();
			swirl.Sprite.color = new Color(1, 1, 1, 0);
			swirl.transform.localScale = new Vector3(0.5f, 0.5f, 1);
			HOTween.Kill(swirl.transform);
			HOTween.To(swirl.transform, 3, new TweenParms().Prop("localScale", new Vector3(1, 1, 1)).Ease(EaseType.EaseOutBack).OnComplete(moveSwirl));
			HOTween.Kill(swirl.Sprite);
			HOTween.To(swirl.Sprite, 3, new TweenParms().Prop("color", new Color(1, 1, 1, 1)));
		}
	}
	
	private void moveSwirl()
	{
		if(!_isKilled)
		{
			swirl.Play();
			growSwirl();
		}
	}
	
	private void growSwirl()
	{
		if(!_isKilled)
		{
			// The collider is enabled only during the 5 s growth, and hideSwirl disables it.
			swirl.collider2D.enabled = true;
			HOTween.Kill(swirl.transform);
			HOTween.To(swirl.transform, 5, new TweenParms().Prop("localScale", new Vector3(1.5f, 1.5f, 1)).Ease(EaseType.EaseInOutQuad).OnComplete(hideSwirl));
			// Each cycle the swirl turns a further 60° from its current angle, over the same 5 s
			// as the scale tween.
			HOTween.To(swirl.transform, 5, new TweenParms().Prop("localEulerAngles", new Vector3(swirl.transform.localEulerAngles.x,
				swirl.transform.localEulerAngles.y, swirl.transform.localEulerAngles.z + 60)).Ease(EaseType.EaseInOutQuad));
		}
	}
	
	private void hideSwirl()
	{
		// The kill handler also calls this, and the burst rescheduling below is skipped once
		// killed.
		swirl.collider2D.enabled = false;
		HOTween.Kill(swirl.transform);
		HOTween.To(swirl.transform, 1, new TweenParms().Prop("localScale", new Vector3(0.5f, 0.5f, 1)).Ease(EaseType.EaseInQuad));
		HOTween.Kill(swirl.Sprite);
		HOTween.To(swirl.Sprite, 1, new TweenParms().Prop("color", new Color(1, 1, 1, 0)));
		if(!_isKilled)
		{
			new CallDelayer().DelayCall(spawnBullets, 3);
		}
	}
}
