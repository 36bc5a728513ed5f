/*
 * Settles the eye beam's duel: while the boss's beam is locked in a BeamDuel and pushed fully to
 * its own end, a health pool of 1 drains by frame time and, at zero, torchOnKilled ends the laser
 * attack. Beams that hit the eye are gathered through BeingHitWithBeam, and if the eye's beam is
 * hitting one of their targets, a duel is set up between the two.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaselEye : Boss {

	public HeroBeamAnimator beamAnimator;
	public Weasel weasel;

	private float _health = 1;
	private BeamDuel _beamDuel;
	private List<BeamTarget> _otherBeamTargets = new List<BeamTarget>();
	private List<HeroBeamAnimator> _otherBeamAnimators = new List<HeroBeamAnimator>();

	public void ResetHealth() {
		_health = 1;
	}

	protected override void Update() {
		base.Update();
		if (beamAnimator.beamDuel != null) {
			beamAnimator.beamDuel.Update(beamAnimator, beamAnimator.beamDuelForce);	
			// Loss depends on which side this beam holds: as beam1 it loses at beamPosPerc 0 or
			// below, as beam2 at 1 or above, so the eye gives out after about one second held
			// there.
			if (beamAnimator.beamDuel.beam1 == beamAnimator && beamAnimator.beamDuel.beamPosPerc <= 0) {	
				_health -= Time.deltaTime;
			}
			if (beamAnimator.beamDuel.beam2 == beamAnimator && beamAnimator.beamDuel.beamPosPerc >= 1) {
				_health -= Time.deltaTime;
			}
			if (_health <= 0) {
				weasel.torchOnKilled();
			}
		} else {
			// Health refills whenever no duel is running.
			_health = 1;
		}
		if (_otherBeamTargets.Count > 0) {
			beingHitWithBeams();
		}
	}

	private void beingHitWithBeams() {
		if (beamAnimator.goBeingHit != null) {
			BeamTarget beamTarget = null;
			if (beamAnimator.goBeingHit.GetComponent<BeamTarget>() != null) {
				beamTarget = beamAnimator.goBeingHit.GetComponent<BeamTarget>();	
			}
			if (beamAnimator.goBeingHit.GetComponent<BeamTargetRef>() != null) {
				beamTarget = beamAnimator.goBeingHit.GetComponent<BeamTargetRef>().beamTarget;
			}
			if (_otherBeamTargets.Contains(beamTarget)) {
				if (beamAnimator.beamDuel == null) {
					// The attacking animator is taken from the same index as its target, so the
					// two lists are read as matching pairs.
					_beamDuel = new BeamDuel(beamAnimator, _otherBeamAnimators[_otherBeamTargets.IndexOf (beamTarget)]);
					beamAnimator.beamDuel = _beamDuel;
					_otherBeamAnimators[_otherBeamTargets.IndexOf (beamTarget)].beamDuel = _beamDuel;
				}
			}
		}
		// Hits are collected afresh for each frame; the lists are emptied once checked.
		_otherBeamTargets.Clear ();
		_otherBeamAnimators.Clear ();
	}

	public override void BeingHitWithBeam (BeamTarget otherBeamTarget, HeroBeamAnimator otherBeamAnimator) {
		if (!_otherBeamTargets.Contains(otherBeamTarget)) {
			_otherBeamTargets.Add (otherBeamTarget);
		}
		if (!_otherBeamAnimators.Contains(otherBeamAnimator)) {
			_otherBeamAnimators.Add (otherBeamAnimator);
		}
	}

}
