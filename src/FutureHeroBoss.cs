/*
 * Runs a scripted boss entrance and then chases the hero into an exit portal. Start plays the jump
 * clip and schedules land, point and run at 0.3, 0.75 and 3.5 seconds, all counted from Start. If
 * runToHero is true, run turns on following, and each frame Update eases the ground velocity
 * toward plus or minus 6 at 12 per second, heading for the closest target. One second after
 * running starts, the trigger is armed. Its first contact moves the exit portal to the touching
 * collider, grows it open, sends the hero in and stops the chase.
 */
using UnityEngine;
using Holoville.HOTween;

public class FutureHeroBoss : Boss 
{
    public enum Animation
    {
        FutureGuyJump,
        FutureGuyLand,
        FutureGuyPoint,
        FutureGuyRunning
    }


    /// <summary>
    /// When false, run does nothing, so the boss never follows and the trigger is never armed.
    /// </summary>
    public bool runToHero = true;
    public Animation animation;
    public Hero hero;
    public tk2dSpriteAnimator spriteAnimator;
    public WalkMover walkMover;
    private bool _isFollowing;
    private Transform _target;
    private float _groundVelocity;
    public ColliderTrigger trigger;
    public EntranceExitPoint exitPoint;
    public AudioClip step;

    protected override void Awake()
    {
        base.Awake();
    }   

    protected override void Start()
    {
        base.Start();
        jump();

        new CallDelayer().DelayCall(land, 0.3f);
        new CallDelayer().DelayCall(point, 0.75f);
        new CallDelayer().DelayCall(run, 3.5f);
        spriteAnimator.AnimationEventTriggered += handleAnimEvent;
    }

    private void handleAnimEvent(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frame)
    {
        // Plays the step sound only on animation frames tagged with the "Step" event.
        if (clip.GetFrame(frame).eventInfo == "Step")
        {
            _soundManager.PlaySoundEffect (step);
        }
    }

    protected override void Update()
    {
        base.Update();

        // The target is looked up again every frame, so the boss switches to whichever target is
        // closest at that moment.
        _target = findClosestTarget ();

        if (_target != null)
        {
            // Within 0.5 units on either side, neither velocity nor facing changes.
            if (_target.position.x < transform.position.x - 0.5f)
            {
                if (_isFollowing)
                {
                    // Starting from rest, reaching -6 takes 6 / 12 = 0.5 seconds.
                    _groundVelocity = Mathf.MoveTowards(_groundVelocity, -6f, 12f * Time.deltaTime);
                }
                // Uses an x scale of 1 for a target on the left and -1 for one on the right to
                // mirror the sprite.
                transform.localScale = new Vector3(1f, 1f, 1f);
            }
            else if (_target.position.x > transform.position.x + 0.5f)
            {
                if (_isFollowing)
                {
                    _groundVelocity = Mathf.MoveTowards(_groundVelocity, 6f, 12f * Time.deltaTime);
                }
                transform.localScale = new Vector3(-1f, 1f, 1f);
            }

            // When not following, the walk mover's ground velocity is reset every frame.
            if (!_isFollowing)
            {
                walkMover.ResetOnGroundVelocity();
            }
            else
            {
                walkMover.SetGroundVelocity(_groundVelocity);
            }
        }
    }
    
    void jump()
    {
        spriteAnimator.Play(Animation.FutureGuyJump.ToString(), false);
    }
    
    void land()
    {
        spriteAnimator.Play(Animation.FutureGuyLand.ToString(), false);
    }
    
    void point()
    {
        spriteAnimator.Play(Animation.FutureGuyPoint.ToString(), false);
    }
    
    void run()
    {
        if (runToHero)
        {
            spriteAnimator.Play(Animation.FutureGuyRunning.ToString(), false);
            _isFollowing = true;
            _target = findClosestTarget();

            new CallDelayer().DelayCall(enableTrigger, 1f);
        }
    }

    private void enableTrigger()
    {
        // Subscribing only here, one second into the run, keeps earlier contacts from opening the
        // portal.
        trigger.onFirstTrigger += new ColliderTrigger.FirstTriggerDelegate(handleOnFirstTrigger);
        trigger.ResetFirst();
        trigger.ResetAll();
    }

    private void handleOnFirstTrigger(Collider2D otherCollider)
    {
        // Takes x and y from the touching collider but keeps the portal's own z.
        exitPoint.portal.transform.position = new Vector3(otherCollider.transform.position.x, otherCollider.transform.position.y, exitPoint.portal.transform.position.z);
        exitPoint.portal.transform.localScale = Vector3.zero;
        // Grows the portal from zero to full scale over one second with an ease-out curve.
        HOTween.To(exitPoint.portal.transform, 1f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutQuad));
        exitPoint.portal.Activate();
        hero.EnterPortal(exitPoint.portal);
        // Stopping the chase makes Update reset the ground velocity from the next frame on.
        _isFollowing = false;
    }
}
