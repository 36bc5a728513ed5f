/*
 * A hero driven by a beam mover that can duel other beams. It blocks beaming while getting up,
 * falling out of the level or kicked, and stops flailing while firing. When a beam hits it while
 * its own beam is on the shooter's target, one shared BeamDuel is made for both animators. Each
 * frame the duel advances, and when its position reaches this hero's end the normal beam hit is
 * applied. Being carried disables beaming and puts the carrier on the beam's ignore list until
 * release.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent (typeof (BeamMover))]
public class RegularHero : Hero
{
	public HeroBeamAnimator beamAnimator;
	
	private BeamMover _beamMover;
	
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
		base.fixedUpdate();
		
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
			
			// A duel starts only when the two heroes beam each other; otherwise the base hit
			// handling runs below.
			if (prevBeamTarget == otherBeamTarget)
			{
				_beamDuel = new BeamDuel(beamAnimator, otherBeamAnimator);
				beamAnimator.beamDuel = _beamDuel;
				otherBeamAnimator.beamDuel = _beamDuel;
			}
		}
		
		// While a duel is active, even one made earlier, a direct hit is absorbed.
		if (beamAnimator.beamDuel == null)
		{
			base.BeingHitWithBeam(otherBeamTarget, otherBeamAnimator);
		}
	}
	
	public override void BeCarried (GameObject carrier, bool beCarried)
	{
		_beamMover.isEnabled = !beCarried;
		
		RegularHeroAnimator heroAnimator = GetComponent<RegularHeroAnimator>();
		
		if (beCarried == true)
		{
			// Checked first so the carrier is not added twice.
			if (!(new List<GameObject>(heroAnimator.beamAnimator.gameObjectsToIgnore).Contains(carrier)))
			{
				List<GameObject> tempGameObjectsToIgnore = new List<GameObject>(heroAnimator.beamAnimator.gameObjectsToIgnore);
				tempGameObjectsToIgnore.Add(carrier);
				heroAnimator.beamAnimator.gameObjectsToIgnore = tempGameObjectsToIgnore.ToArray();
			}
		}
		else
		{
			if (new List<GameObject>(heroAnimator.beamAnimator.gameObjectsToIgnore).Contains(carrier))
			{
				List<GameObject> tempGameObjectsToIgnore = new List<GameObject>(heroAnimator.beamAnimator.gameObjectsToIgnore);
				tempGameObjectsToIgnore.Remove(carrier);
				heroAnimator.beamAnimator.gameObjectsToIgnore = tempGameObjectsToIgnore.ToArray();
			}
		}
		
		base.BeCarried(carrier, beCarried);
	}
	
	protected override void update()
	{
		base.update();
		
		if (_beamMover.isFiring)
		{
			if (_controls.player != null)
			{
				// Fuel use is counted in seconds of firing, and only for heroes a player controls.
				_controls.player.user.progress.totalBeamFuelUsed += Time.deltaTime;
			}
		}
		
		if (beamAnimator.beamDuel != null)
		{
			beamAnimator.beamDuel.Update(beamAnimator, beamAnimator.beamDuelForce);
			
			// A percentage of 0 is beam1's end and 1 is beam2's; for example, if this is beam1 and
			// it falls to 0, this hero takes beam2's hit with no animator passed.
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
