using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// The burst when a hero is removed, on the model of ShipExplosions: Hero moves it out of the hero
/// into the level and calls Play, which sets off each child explosion in turn (every 0.1 s) where
/// the hero is, then clears the object away.
/// </summary>
public class HeroExplosion : MonoBehaviour
{
	public AudioClip explosionSound;

	[HideInInspector]
	public Hero hero;

	private const float EXPLOSION_DELAY = 0.1f;
	/// <summary>
	/// Seconds the object stays after the last explosion, so its animation can finish.
	/// </summary>
	private const float EXPLOSION_DURATION = 1.0f;

	private SoundManager _soundManager;
	private CallDelayer _callDelayer;

	private List<tk2dSpriteAnimator> _explosions;
	private int _currentExplosion;
	private bool _isPlaying;

	private void Awake()
	{
		_soundManager = ObjectPool.soundManager;
		_callDelayer = new CallDelayer();
		_explosions = new List<tk2dSpriteAnimator>(GetComponentsInChildren<tk2dSpriteAnimator>());
		// Hidden until played, since it rides along on the hero until then.
		foreach (tk2dSpriteAnimator explosion in _explosions)
		{
			setVisible(explosion, false);
		}
		_currentExplosion = 0;
		_isPlaying = false;
	}

	private void OnDestroy()
	{
		_callDelayer.Cancel();
	}

	/// <summary>
	/// Plays once; later calls are ignored.
	/// </summary>
	public void Play()
	{
		if (_isPlaying)
		{
			return;
		}
		_isPlaying = true;

		if (hero != null)
		{
			transform.position = new Vector3(hero.transform.position.x, hero.transform.position.y, transform.position.z);
		}

		_currentExplosion = 0;
		playExplosion();
	}

	/// <summary>
	/// Runs on time-scale independent delays, as Hero's call to Play does.
	/// </summary>
	private void playExplosion()
	{
		if (_currentExplosion < _explosions.Count)
		{
			tk2dSpriteAnimator explosion = _explosions[_currentExplosion];
			setVisible(explosion, true);
			explosion.Play(false);
			_currentExplosion++;
		}
		_soundManager.PlaySoundEffect(explosionSound);

		if (_currentExplosion < _explosions.Count)
		{
			_callDelayer.DelayCall(playExplosion, EXPLOSION_DELAY, UpdateType.TimeScaleIndependentUpdate);
		}
		else
		{
			_callDelayer.DelayCall(remove, EXPLOSION_DURATION, UpdateType.TimeScaleIndependentUpdate);
		}
	}

	private void remove()
	{
		Destroy(gameObject);
	}

	private static void setVisible(tk2dSpriteAnimator explosion, bool visible)
	{
		if (explosion.renderer != null)
		{
			explosion.renderer.enabled = visible;
		}
	}
}
