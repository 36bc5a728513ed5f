/*
 * Runs a tug-of-war between two hero beams locked on each other. beamPosPerc is the meeting point
 * as a fraction of the distance from beam1 (0) to beam2 (1). Each beam's owner calls Update once
 * per frame with its own force: beam1 pushes the point toward beam2, beam2 pushes it back, and
 * only beam1's call advances the timers. StopDuel detaches both animators and then notifies
 * onStop.
 */
using UnityEngine;
using Holoville.HOTween;

public class BeamDuel {
	private HeroBeamAnimator _beam1;
	private HeroBeamAnimator _beam2;
	
	private float _beamPosPerc;
	public float beamPosPerc {
		get {
			return this._beamPosPerc;
		}
	}
	
	private float _beamLength;
	public float beamLength {
		get {
			return this._beamLength;
		}
	}
	
	private float _oppBeamLength;
	public float oppBeamLength {
		get {
			return _oppBeamLength;
		}
	}
	
	private float _forceInfluenceTime;
	public float forceInfluenceTime {
		get {
			return this._forceInfluenceTime;
		}
	}
	
	public float forceInfluence;
	
	private float _timeActive;
	public float timeActive {
		get {
			return this._timeActive;
		}
	}
	
	public HeroBeamAnimator beam1 {
		get {
			return _beam1;
		}
	}
	
	public HeroBeamAnimator beam2 {
		get {
			return _beam2;
		}
	}
	
	public delegate void onBeamDuelStopDelegate();
	public onBeamDuelStopDelegate onStop;
	
	public BeamDuel(HeroBeamAnimator beam1, HeroBeamAnimator beam2) {
		_beam1 = beam1;
		_beam2 = beam2;
		
		HOTween.To(this, 2, new TweenParms().Prop("forceInfluence", 1f).Ease(EaseType.Linear).Delay(3));
	}
	
	public void SetBeamVariables(float beamPosPerc, float forceInfluenceTime, float timeActive) {
		_beamPosPerc = beamPosPerc;
		_forceInfluenceTime = forceInfluenceTime;
		_timeActive = timeActive;
	}
	
	public void StopDuel() {
		_beam1.beamDuel = null;
		_beam2.beamDuel = null;
		
		if (onStop != null) {
			onStop();
		}
	}
	
	public void Update(HeroBeamAnimator beam, float force) {
		if (beam == beam1) _forceInfluenceTime += Time.deltaTime;
		// The ramp goes from 0 to 1 between 3 and 5 seconds of duel time, so 4 s gives 0.5.
		forceInfluence = Mathf.Clamp((_forceInfluenceTime - 3) / 2, 0, 1);
		
		if (Vector2.Angle(beam1.aimDirection, -beam2.aimDirection) < 15.0f) {
		}
		
		DebugDraw2D.Cross(beam1.transform.position, Vector2.one * 3, Color.cyan, 0);
		DebugDraw2D.Cross(beam2.transform.position, Vector2.one * 3, Color.black, 0);
		
		float dist = Vector2.Distance(beam1.transform.position, beam2.transform.position);
		if (beam == beam1) {
			_timeActive += Time.deltaTime;
			// The push scales with force over distance: force 0.5, dist 10, influence 1 and dt
			// 0.02 move the point by 0.01.
			_beamPosPerc += 10 * forceInfluence * (force / dist) * Time.deltaTime;
		
			// While forceInfluence is below 1, the point is pulled toward a sine that swings
			// between 0 and 1, by at most 5 per second.
			float oscillatorBeamPosPerc = (Mathf.Sin(_timeActive * 2) + 1) / 2;
			_beamPosPerc += Mathf.Clamp((1 - forceInfluence) * (oscillatorBeamPosPerc - _beamPosPerc), -5, 5) * Time.deltaTime;
		
		} else {
			_beamPosPerc -= 10 * forceInfluence * (force / dist) * Time.deltaTime;
		}
		
		// beamPosPerc itself is not clamped, but the lengths are: dist 10 with 0.3 gives lengths 3
		// and 7.
		_beamLength = Mathf.Clamp(dist * _beamPosPerc, 0, dist);
		_oppBeamLength = Mathf.Clamp(dist - _beamLength, 0, dist);
	}
}
