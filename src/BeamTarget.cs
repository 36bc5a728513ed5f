/*
 * Base beam-hit receiver whose default reaction does nothing; subclasses override it.
 */
using UnityEngine;

public class BeamTarget : MonoBehaviour
{
	public BeamTarget()
	{}

	public virtual void BeingHitWithBeam(BeamTarget otherBeamTarget, HeroBeamAnimator otherBeamAnimator)
	{
	}
}
