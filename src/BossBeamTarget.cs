/*
 * Forwards each beam hit, with its arguments unchanged, to the assigned boss.
 */
using UnityEngine;

public class BossBeamTarget : BeamTarget
{
	public Boss boss;

	public BossBeamTarget()
	{}

	public override void BeingHitWithBeam(BeamTarget otherBeamTarget, HeroBeamAnimator otherBeamAnimator)
	{
		boss.BeingHitWithBeam(otherBeamTarget, otherBeamAnimator);
	}
}
