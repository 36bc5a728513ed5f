/*
 * Holds one shake strength that GameCam adds into its random offset. The strength can be set
 * directly, for a duration, after a delay, by reference count, or faded to zero with a completion
 * event. Delays run as coroutines on the owning GameCam.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class ShakeChannel {
	public delegate void FadeOutCompleteDelegate(ShakeChannel shakeChannel);
	public FadeOutCompleteDelegate onFadeOutComplete;

	public float amount;

	private GameCam _gameCam;
	private int _numCallers;

	public ShakeChannel(GameCam gameCam) {
		_gameCam = gameCam;
	}
	/// <summary>
	/// This is the reference-counted form: each Play(true, a) adds a caller and sets amount to a.
	/// </summary>
	public void Play(bool addCaller, float a = 0) {
		if (addCaller)
			_numCallers++;
		if (_numCallers >= 1)
			Play(a);
		else
			Stop();
	}
	public void Play(float a, float duration = 0, float delay = 0) {
		if (delay <= 0) {
			amount = a;
			// The scheduled Stop also clears the caller count.
			if (duration > 0) {
				new CallDelayer().DelayCall(Stop, duration);
			}
		} else {
			_gameCam.StartCoroutine(delayedPlay(a, duration, delay));
		}
	}
	private IEnumerator delayedPlay(float a, float duration, float delay) {
		yield return new WaitForSeconds(delay);
		Play(a, duration);
	}
	public void FadeOut(float a, float duration, float delay = 0, bool timeScaleIndependent = false) {
		if (delay <= 0) {
			amount = a;
			HOTween.To(this, duration, new TweenParms().Prop("amount", 0f).UpdateType(timeScaleIndependent ? UpdateType.TimeScaleIndependentUpdate : UpdateType.Update).OnComplete(handleFadeOutComplete));
		} else {
			_gameCam.StartCoroutine(delayedFadeOut(a, duration, delay));
		}
	}
	private IEnumerator delayedFadeOut(float a, float duration, float delay) {
		yield return new WaitForSeconds(delay);
		FadeOut(a, duration);
	}
	private void handleFadeOutComplete() {
		if (onFadeOutComplete != null) {
			onFadeOutComplete(this);
		}
	}
	public void Stop() {
		amount = 0;
		_numCallers = 0;
	}
	/// <summary>
	/// Example: with two callers at 0.1, Stop(true, 0.1) leaves one caller and amount 0.1, while
	/// Stop(true) would set amount to 0. Once the count falls to 0 or below, Stop zeroes both
	/// amount and count.
	/// </summary>
	public void Stop(bool removeCaller, float a = 0) {
		if (removeCaller) {
			_numCallers--;
			Play(false, a);
		}
	}
}
