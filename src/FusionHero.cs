/*
 * Combines a shotgun and a beam on one hero. The ShotgunMover's shots are re-raised as this
 * class's own onShoot event. When this hero's beam and an incoming beam hit each other, a shared
 * BeamDuel is created and stored on both animators. Each frame the duel advances, and the hero
 * whose side the beam position reaches takes the normal beam hit. The fixed step derives flying
 * from the shotgun only while not firing, and blocks beaming while getting up or falling out of
 * the level.
 */
using UnityEngine;

[RequireComponent (typeof (ShotgunMover))]
public class FusionHero : Hero 
{
    public event OnShootDelegate onShoot;
    public delegate void OnShootDelegate(Vector2 aimDirection);

    public HeroBeamAnimator beamAnimator;

    private ShotgunMover _shotgunMover;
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

    protected override float GETUPTIME    { get { return 0.375f; } }

    protected override void awake()
    {
        _beamMover = GetComponent<BeamMover>();
        _shotgunMover = GetComponent<ShotgunMover>();
        _shotgunMover.onShoot += new ShotgunMover.OnShootDelegate(handleonShoot);
    }

    /// <summary>
    /// The null check stops the event from being raised when it has no subscribers.
    /// </summary>
    private void handleonShoot(Vector2 aimDirection)
    {
        if (onShoot != null)
        {
            onShoot (aimDirection);
        }
    }

    public override void BeingHitWithBeam(BeamTarget otherBeamTarget, HeroBeamAnimator otherBeamAnimator)
    {
        // goBeingHit is what this hero's own beam is hitting. It resolves to a BeamTarget directly
        // or through a BeamTargetRef, and the ref wins when both are present.
        if (beamAnimator.goBeingHit != null)
        {
            BeamTarget resolvedHitBeamTarget = null;

            if (beamAnimator.goBeingHit.GetComponent<BeamTarget>() != null)
            {
                resolvedHitBeamTarget = beamAnimator.goBeingHit.GetComponent<BeamTarget>();
            }

            if (beamAnimator.goBeingHit.GetComponent<BeamTargetRef>() != null)
            {
                resolvedHitBeamTarget = beamAnimator.goBeingHit.GetComponent<BeamTargetRef>().beamTarget;
            }

            // The beams meet head on only when this hero's beam hits the same target whose beam is
            // hitting it.
            if (resolvedHitBeamTarget == otherBeamTarget)
            {
                _beamDuel = new BeamDuel(beamAnimator, otherBeamAnimator);
                beamAnimator.beamDuel = _beamDuel;
                otherBeamAnimator.beamDuel = _beamDuel;
            }
        }

        // An active duel absorbs the hit, so only without one does the normal beam damage apply.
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
                // Adds firing time in seconds to the player's fuel statistic, and only when a
                // player is attached.
                _controls.player.user.progress.totalBeamFuelUsed += Time.deltaTime;
            }
        }

        if (beamAnimator.beamDuel != null)
        {
            beamAnimator.beamDuel.Update(beamAnimator, beamAnimator.beamDuelForce);

            // beam1 loses when the position falls to 0 and beam2 when it reaches 1. Each hero
            // checks only its own side, and the hit is applied with no attacking animator.
            if (beamAnimator.beamDuel.beam1 == beamAnimator && beamAnimator.beamDuel.beamPosPerc <= 0)
            {
                base.BeingHitWithBeam(beamAnimator.beamDuel.beam2.beamTarget, null);
            }

            if (beamAnimator.beamDuel.beam2 == beamAnimator && beamAnimator.beamDuel.beamPosPerc >= 1)
            {
                base.BeingHitWithBeam(beamAnimator.beamDuel.beam1.beamTarget, null);
            }
        }
    }

    protected override void fixedUpdate()
    {
        base.fixedUpdate();

        // Firing the beam overrides shotgun flight, so the hero counts as not flying while
        // beaming.
        _isFlying = _shotgunMover.isFlying && !_beamMover.isFiring;

        if (_isGettingUp || _isFallingOutLevel)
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
}
