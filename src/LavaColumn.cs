using Holoville.HOTween;
using UnityEngine;

public class LavaColumn : MonoBehaviour
{
	public ParticleSystem particleSystem;
	public AudioClip fireSound;

	private SoundManager _soundManager;
	private tk2dSpriteAnimator _animator;

	private bool _isActive;
	private float _timer;

	private const float SHAKE_AMOUNT = 0.5f;
	private GameCam _gameCam;

	private void Awake()
	{
		_soundManager = ObjectPool.soundManager;
		_animator = GetComponent<tk2dSpriteAnimator>();
		_animator.AnimationCompleted += handleAnimationCompleted;
		collider2D.isTrigger = true;
		show(false);
	}

	private void OnDestroy()
	{
		if(_gameCam != null)
		{
			_gameCam.shakeChannels[GameCam.SHAKECHANNEL_CINEMATIC].Stop();
		}
		_animator.AnimationCompleted -= handleAnimationCompleted;
	}

	private void Start()
	{
		_isActive = true;
		_gameCam = ObjectPool.sceneManager.currentLevelLoader.level.gameCam;
	}

	private void Update()
	{
		if (_isActive)
		{
			_timer += Time.deltaTime;

			// Fires every 8 seconds; the timer resets to zero, so any overshoot past 8 is dropped.
			if (_timer > 8)
			{
				_timer = 0;
				fire();
			}
		}
	}

	private void show(bool show = true)
	{
        collider2D.enabled = show;
        renderer.enabled = show;

		// Null during Awake, which runs before Start sets the camera, so the first hide skips the
		// shake.
		if (_gameCam != null)
		{
			if (show)
			{
				_gameCam.shakeChannels[GameCam.SHAKECHANNEL_CINEMATIC].Play(SHAKE_AMOUNT, 0, 0);
			}
			else
			{
                _gameCam.shakeChannels[GameCam.SHAKECHANNEL_CINEMATIC].Stop();
			}
		}
	}

	private void handleAnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		show(false);
	}

	private void fire()
	{
		particleSystem.Emit(10);
        // 10 particles warn 2 seconds before the column erupts.
        new CallDelayer().DelayCall(showBeam, 2, UpdateType.Update);
	}

	private void showBeam()
	{
		_soundManager.PlaySoundEffect(fireSound);
		_animator.Play("Fire", false);
		show();
	}

	public void Stop()
	{
		// Only stops new cycles; an eruption already scheduled still goes off.
		_isActive = false;
	}
}
