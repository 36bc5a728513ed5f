/*
 * A mover whose ground and air updates leave both velocities unchanged.
 */
using UnityEngine;

public class RunnerMover : HeroMover {

    public float goalX = 25f; //we want to run to..

    public override void UpdateInAir(ref Vector2 inAirVelocity, ref Vector2 airControlVelocity) {
    }

    public override void UpdateOnGround(ref float onGroundVelocity)
    {
    }
}
