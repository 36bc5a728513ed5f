using System.Collections.Generic;
using UnityEngine;

public class ShipExplosions : MonoBehaviour
{
	public AudioClip explosionSound;

	private const float EXPLOSION_DELAY = 0.15f;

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
		// Shuffled once, so the explosions go off in a random but repeating order.
		_explosions.Shuffle();
		_currentExplosion = 0;
		_isPlaying = false;
	}

	private void OnDestroy()
	{
		_callDelayer.Cancel();
	}

	/// <summary>
	/// Steps through the explosions in a ring, one every 0.15 seconds, until Stop clears the flag;
	/// index 0 comes last in the first round because of the increment.
	/// </summary>
	private void playExplosion()
	{
		if (_isPlaying)
		{
			_currentExplosion++;
			if (_currentExplosion >= _explosions.Count)
			{
				_currentExplosion = 0;
			}
			// Needs at least one child animator; an empty list would throw here.
			_explosions[_currentExplosion].Play(false);
			_soundManager.PlaySoundEffect(explosionSound);

			_callDelayer.DelayCall(playExplosion, EXPLOSION_DELAY);
		}
	}

	public void Play()
	{
		_isPlaying = true;
		playExplosion();
	}

	public void Stop()
	{
		_isPlaying = false;
	}
}
