/*
 * A beam hero that runs toward a fixed x position instead of walking under control, with the same
 * beam duel and fuel tracking as the regular beam hero. Each physics step it turns off the walk
 * mover and the getting-up state and runs the base step. It then sets the x velocity to 1 or -1
 * toward goalX and keeps the vertical speed.
 */
using UnityEngine;

[RequireComponent (typeof (BeamMover))]
public class RunnerHero : Hero
{
	public HeroBeamAnimator beamAnimator;
	
	private BeamMover _beamMover;
	public float goalX = 4;
	private float _xVel;
	
	public float beamForce
	{
		get
		{
			return _beamMover.beamForce;
		}
	}
	
	public bool isFiring
	{
		get
		{
			return _beamMover.isFiring;
		}
	}
	
	protected override void awake()
	{
		_beamMover = GetComponent<BeamMover>();
	}
	
	protected override void fixedUpdate()
	{
		// Landing is allowed only while moving downward.
		_canLand = rigidbody2D.velocity.y < 0;
		
		_walkMover.isEnabled = false;
		// Cleared before the base step, so beaming below is blocked by getting up only if the base
		// step sets it again.
		_isGettingUp = false;
		base.fixedUpdate();
		
		_xVel = 0;
		// Speed is a fixed 1 unit per second; for example, at x 2 with goalX 4 it moves right, and
		// at exactly 4 it stops.
		if (transform.position.x < goalX)
		{
			_xVel = 1;
		}
		else if (transform.position.x > goalX)
		{
			_xVel = -1;
		}
		rigidbody2D.velocity = new Vector2(_xVel, rigidbody2D.velocity.y);
		
		if (_isGettingUp || _isFallingOutLevel || _isKicked)
		{
			_beamMover.allowBeaming = false;
		}
		else
		{
			_beamMover.allowBeaming = true;
		}
		
		if (_beamMover.isFiring)
		{
			_isFlailing = false;
		}
	}
	
	public override void BeingHitWithBeam (BeamTarget otherBeamTarget, HeroBeamAnimator otherBeamAnimator)
	{
		if (beamAnimator.goBeingHit != null)
		{
			BeamTarget prevBeamTarget = null;
			if (beamAnimator.goBeingHit.GetComponent<BeamTarget>() != null)
			{
				prevBeamTarget = beamAnimator.goBeingHit.GetComponent<BeamTarget>();
			}
			if (beamAnimator.goBeingHit.GetComponent<BeamTargetRef>() != null)
			{
				prevBeamTarget = beamAnimator.goBeingHit.GetComponent<BeamTargetRef>().beamTarget;
			}
			
			if (prevBeamTarget == otherBeamTarget)
			{
				_beamDuel = new BeamDuel(beamAnimator, otherBeamAnimator);
				beamAnimator.beamDuel = _beamDuel;
				otherBeamAnimator.beamDuel = _beamDuel;
			}
		}
		
		// A live duel absorbs the hit instead of the base handling.
		if (beamAnimator.beamDuel == null)
		{
			base.BeingHitWithBeam(otherBeamTarget, otherBeamAnimator);
		}
	}
	
	protected override void update()
	{
		base.update();
		
		if (_beamMover.isFiring)
		{
			if (_controls.player != null)
			{
				_controls.player.user.progress.totalBeamFuelUsed += Time.deltaTime;
			}
		}
		
		if (beamAnimator.beamDuel != null)
		{
			beamAnimator.beamDuel.Update(beamAnimator, beamAnimator.beamDuelForce);
			
			// When the percentage reaches this hero's end, it takes the other beam's hit with no
			// animator passed.
			if (beamAnimator.beamDuel.beam1 == beamAnimator && beamAnimator.beamDuel.beamPosPerc <= 0)
			{
				base.BeingHitWithBeam(beamAnimator.beamDuel.beam2.beamTarget,
					null);
			}
			if (beamAnimator.beamDuel.beam2 == beamAnimator && beamAnimator.beamDuel.beamPosPerc >= 1)
			{
				base.BeingHitWithBeam(beamAnimator.beamDuel.beam1.beamTarget,
					null);
			}
		}
	}
}
