/*
 * Plays a layered explosion. Explode plays the sound and the big explosion at once, then fires
 * five groups of small explosions 0.1 seconds apart, from 0.1 s to 0.5 s. Each animator's renderer
 * is enabled right before it plays.
 */
using UnityEngine;

public class SharkMissileExplosion : MonoBehaviour
{
	public AudioClip explosionClip;
	
	public tk2dSpriteAnimator bigExplosion;

	public tk2dSpriteAnimator[] smallExplosion1;
	public tk2dSpriteAnimator[] smallExplosion2;
	public tk2dSpriteAnimator[] smallExplosion3;
	public tk2dSpriteAnimator[] smallExplosion4;
	public tk2dSpriteAnimator[] smallExplosion5;
	
	private SoundManager _soundManager;

	private void Awake() {
		// Explode uses this, so it depends on Awake having run first.
		_soundManager = ObjectPool.soundManager;
	}
	
	public void Explode() {
		_soundManager.PlaySoundEffect (explosionClip);

		playBigExplosion ();

		// Step between groups: group n starts at n × 0.1 s, so group 5 plays 0.5 s after the big
		// explosion.
		float time = 0.1f;
		new CallDelayer().DelayCall(playSmallExplosion1, 1.0f * time);
		new CallDelayer().DelayCall(playSmallExplosion2, 2.0f * time);
		new CallDelayer().DelayCall(playSmallExplosion3, 3.0f * time);
		new CallDelayer().DelayCall(playSmallExplosion4, 4.0f * time);
		new CallDelayer().DelayCall(playSmallExplosion5, 5.0f * time);

	}
	
	private void playBigExplosion() {
		bigExplosion.renderer.enabled = true;
		bigExplosion.Play();
	}

	private void playSmallExplosion1() {
		foreach (tk2dSpriteAnimator explosion in smallExplosion1) {
			explosion.renderer.enabled = true;
			explosion.Play();
		}
	}
	
	private void playSmallExplosion2() {
		foreach (tk2dSpriteAnimator explosion in smallExplosion2) {
			explosion.renderer.enabled = true;
			explosion.Play();
		}
	}
	
	private void playSmallExplosion3() {
		foreach (tk2dSpriteAnimator explosion in smallExplosion3) {
			explosion.renderer.enabled = true;
			explosion.Play();
		}
	}
	
	private void playSmallExplosion4() {
		foreach (tk2dSpriteAnimator explosion in smallExplosion4) {
			explosion.renderer.enabled = true;
			explosion.Play();
		}
	}
	
	private void playSmallExplosion5() {
		foreach (tk2dSpriteAnimator explosion in smallExplosion5) {
			explosion.renderer.enabled = true;
			explosion.Play();
		}
	}
	
	private void Update() {
	}
}
