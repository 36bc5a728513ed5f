using UnityEngine;

public class HeroBeamTarget : BeamTarget
{
	public Hero hero;

	public HeroBeamTarget()
	{}

	public override void BeingHitWithBeam(BeamTarget otherBeamTarget, HeroBeamAnimator otherBeamAnimator)
	{
		// Passes the hit on to the hero; hero must be assigned.
		hero.BeingHitWithBeam(otherBeamTarget, otherBeamAnimator);
	}
}
