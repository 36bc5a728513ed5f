using UnityEngine;

/// <summary>
/// A gravity orb placed by ItemsGenerator (ItemType.GravBall). It is listed in the generator's
/// gravBalls, and HeroBeamAnimator bends every beam that passes near it toward it.
/// </summary>
public class GravBall : Item
{
}
