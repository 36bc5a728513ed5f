/*
 * Enemy hero whose shield soaks up beam damage and whose own beam can lock with an opponent's into
 * a BeamDuel. Beam hits go through BeingHitWithBeam, which may start the duel and drains the
 * shield. update advances the duel each frame and passes the hit to the base class once either
 * side loses. Death raises onDied but only goes ahead when _canDie is set.
 */
using UnityEngine;

[RequireComponent(typeof(BeamMover))]
public class EvilHero : Hero {
	public EvilShield evilShield;
	public HeroBeamAnimator beamAnimator;
	
	private BeamMover _beamMover;
	
	public bool _canDie;
	
	private bool _storeIsBeingHitWithBeam;
	
	private bool _isBeingHitWithBeam;
	public bool isBeingHitWithBeam {
		get {
			return _isBeingHitWithBeam;
		}
	}
	
	public delegate void DiedDelegate();
	public DiedDelegate onDied;
	
	protected override float ONFIRETIMEOUT {
		get {
			return 0.5f;
		}
	}
	
	protected override void awake() {
		_beamMover = GetComponent<BeamMover>();
	}
	
	public float beamForce {
		get {
			return _beamMover.beamForce;
		}
	}
	
	public bool isFiring {
		get {
			return _beamMover.isFiring;
		}
	}
	
	protected override void fixedUpdate() {
		base.fixedUpdate();
		
		if (_isGettingUp || _isFallingOutLevel) {
			_beamMover.allowBeaming = false;
		} else {
			_beamMover.allowBeaming = true;
		}
		
		if (_beamMover.isFiring) {
			_isFlailing = false;
		}
	}
	
	public override void BeingHitWithBeam(BeamTarget otherBeamTarget, HeroBeamAnimator otherBeamAnimator) {
		if (beamAnimator.goBeingHit != null) {
			BeamTarget beamTarget = null;
			
			// A BeamTargetRef on the hit object overrides a BeamTarget found there.
			if (beamAnimator.goBeingHit.GetComponent<BeamTarget>() != null) {
				beamTarget = beamAnimator.goBeingHit.GetComponent<BeamTarget>();
			}
			
			if (beamAnimator.goBeingHit.GetComponent<BeamTargetRef>() != null) {
				beamTarget = beamAnimator.goBeingHit.GetComponent<BeamTargetRef>().beamTarget;
			}
			
			// Equal targets mean each beam is hitting the other's owner, so both animators share
			// one new duel.
			if (beamTarget== otherBeamTarget)
			{
				_beamDuel = new BeamDuel(beamAnimator, otherBeamAnimator);
				_beamDuel.onStop += handleOnBeamDuelStop;
				beamAnimator.beamDuel = _beamDuel;
				otherBeamAnimator.beamDuel = _beamDuel;			
			}
		}
		
		beingHitWithBeam(otherBeamTarget);
	}
	
	private void handleOnBeamDuelStop() {
		
	}
	
	private void beingHitWithBeam(BeamTarget otherBeamTarget) {
		_storeIsBeingHitWithBeam = true;
		
		// Damage is deltaTime per call, so a steady beam drains 1 shield health per second. The
		// base hit applies only once the shield is empty and no duel runs.
		evilShield.health.ApplyDamage(Time.deltaTime);
		if (evilShield.health.amount <= 0 && beamAnimator.beamDuel == null) {
			base.BeingHitWithBeam(otherBeamTarget, null);
		}
	}
	
	protected override void update() {
		base.update();
		
		if (beamAnimator.beamDuel != null) {
			// Duel force drifts toward 0.5 at 0.1 per second, so from 0.3 it gets there after 2 s.
			beamAnimator.beamDuelForce = Mathf.MoveTowards(beamAnimator.beamDuelForce, 0.5f, 0.1f * Time.deltaTime);
			beamAnimator.beamDuel.Update(beamAnimator, beamAnimator.beamDuelForce);
			// beam1 loses when the point reaches its own end at 0, and beam2 loses when it reaches
			// 1.
			if (beamAnimator.beamDuel.beam1 == beamAnimator && beamAnimator.beamDuel.beamPosPerc <= 0) {
				base.BeingHitWithBeam(beamAnimator.beamDuel.beam2.beamTarget, null);
			}
			
			if (beamAnimator.beamDuel.beam2 == beamAnimator && beamAnimator.beamDuel.beamPosPerc >= 1) {
				base.BeingHitWithBeam(beamAnimator.beamDuel.beam1.beamTarget, null);
			}
		}
		
		// Hits latched during the frame show as isBeingHitWithBeam for one update, then clear.
		if (_storeIsBeingHitWithBeam) {
			_isBeingHitWithBeam = true;
			_storeIsBeingHitWithBeam = false;
		} else {
			_isBeingHitWithBeam = false;
		}
	}
	
	public override void EnterFire(bool jumpWhenTouch) {
		if (evilShield.health.amount <= 0.0f) {
			base.EnterFire(jumpWhenTouch);
		} else {
			acidBounce();
		}
	}
		
	protected override void die(bool evenIfInvincible) {
		if(onDied!=null)
		{
			onDied();
		}
		
		if(_canDie)
		{	
			base.die(evenIfInvincible);
		}
	}
}
