/*
 * Runs a boss whose attack loop starts only when Attack is called: it settles at idle, lines up
 * beside the nearest target, sweeps across, returns and repeats, with each step started by a
 * tween's OnComplete or by _attackDelayer. A shield deactivation interrupts the loop with a panic
 * phase. In that phase the boss shakes, crosses the drop points spawning acid, and reactivates the
 * shield before sweeping resumes. The head's onKilled ends it all: tweens stop, shield and axe are
 * dropped, the boss explodes and flies off, and onKilled then onExit are raised.
 */
using UnityEngine;
using Holoville.HOTween;

public class GutsBoss : Boss
{
    public GutsBossHead head;
    public tk2dSpriteAnimator explosion;
    public GutsBossShield shield;
    public GameObject axe;
    public AcidDrop acidDropPrefab;
    public Transform idlePosition;
    public Transform upPosition;
    public Transform dropLeftPosition;
    public Transform dropRightPosition;
    public Transform sweepLeftPosition;
    public Transform sweepRightPosition;
    
    public AudioClip shieldUpSound;
    public AudioClip shieldDownSound;
    public AudioClip explosionSound;
    public AudioClip dropSound;
    
    public delegate void GutsBossEvent();
    public event GutsBossEvent onKilled;
    public event GutsBossEvent onExit;
    
    public float shakeRadius = 0.1f;
    
    /// <summary>
    /// Waypoint lists built in Awake; the ToRight or ToLeft suffix names the direction of travel,
    /// chosen elsewhere by comparing an x against idlePosition.
    /// </summary>
    private Transform[] _prepSweepToRight;
    private Transform[] _prepSweepToLeft;
    private Transform[] _sweepToRight;
    private Transform[] _sweepToLeft;
    private Transform[] _sweepHighToRight;
    private Transform[] _sweepHighToLeft;
    private Transform[] _prepDropToRight;
    private Transform[] _prepDropToLeft;
    private Transform[] _dropToRight;
    private Transform[] _dropToLeft;
    
    private Transform _target;
    
    private bool _sweepHigh;
    /// <summary>
    /// Set only by Attack and cleared by kill; together with _isKilled it gates every step of the
    /// attack and panic loop.
    /// </summary>
    private bool _isAttacking;
    private bool _isPanicking;
    /// <summary>
    /// True only while crossing the drop points; dropAcid stops rescheduling itself once
    /// waitAndReturn clears it.
    /// </summary>
    private bool _isDropping;
    private bool _isShaking;
    private bool _isKilled;
    
    private CallDelayer _attackDelayer = new CallDelayer();
    
    protected override void Awake()
    {
        base.Awake();
        
        shield.onDeactivate += handleOnShieldDeactivate;
        head.onKilled += handleOnKilled;
        
        // A boss heading right first moves to sweepLeftPosition, so the sweep that follows crosses
        // from left to right.
        _prepSweepToRight = new Transform[] { idlePosition, sweepLeftPosition };
        _prepSweepToLeft = new Transform[] { idlePosition, sweepRightPosition };
        _sweepToRight = new Transform[] { sweepLeftPosition, sweepRightPosition };
        _sweepToLeft = new Transform[] { sweepRightPosition, sweepLeftPosition };
        // High sweeps pass through idlePosition between the two sweep points instead of going
        // straight across.
        _sweepHighToRight = new Transform[] { sweepLeftPosition, idlePosition, sweepRightPosition };
        _sweepHighToLeft = new Transform[] { sweepRightPosition, idlePosition, sweepLeftPosition };
        // Drop preparation starts at the sweep point on the same side and then moves to the
        // matching drop point.
        _prepDropToRight = new Transform[] { sweepLeftPosition, dropLeftPosition };
        _prepDropToLeft = new Transform[] { sweepRightPosition, dropRightPosition };
        _dropToRight = new Transform[] { dropLeftPosition, dropRightPosition };
        _dropToLeft = new Transform[] { dropRightPosition, dropLeftPosition };
    }
    
    protected override void OnDestroy()
    {
        base.OnDestroy();
        
        shield.onDeactivate -= handleOnShieldDeactivate;
        head.onKilled -= handleOnKilled;
    }
    
    protected override void Update()
    {
        base.Update();
        
        if (!_isKilled)
        {
            head.Panic(_isPanicking);
        }
        else
        {
            head.Panic(false);
        }
    }
    
    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        
        // Offsets are added to the current position each fixed step rather than to a rest point,
        // so with shakeRadius 0.1 each axis can move up to 0.1 per step and the drift accumulates.
        if (!_isKilled && _isShaking)
        {
            transform.position = new Vector3(transform.position.x + Random.Range(-shakeRadius, shakeRadius),
                                             transform.position.y + Random.Range(-shakeRadius, shakeRadius),
                                             transform.position.z);
        }
    }
    
    /// <summary>
    /// Only the first call acts. flyOff is scheduled 2 s later and is not gated, while clearing
    /// _isAttacking and setting _isKilled turns every other queued step into a no-op.
    /// </summary>
    private void kill()
    {
        if (!_isKilled)
        {
            HOTween.Kill(transform);
            
            loseShield();
            loseAxe();
            explode();
            
            // Delay before flying
            _attackDelayer.DelayCall(flyOff, 2f);
            
            _isAttacking = false;
            _isPanicking = false;
            _isDropping = false;
            _isKilled = true;
        }
    }
    
    private void loseShield()
    {
        // Disabling the head collider stops further hits, and shield.Kill keeps the shield from
        // ever reactivating.
        head.collider2D.enabled = false;
        shield.Kill();
    }
    
    private void loseAxe()
    {
        axe.collider2D.enabled = false;
        
        // Reparenting to the level keeps the axe from being carried by flyOff; it then falls to y
        // = 0 over 1 s, keeping its x and z.
        axe.transform.parent = _level.transform;
        
        HOTween.Kill(axe.transform);
        
        HOTween.To(axe.transform, 1.0f, new TweenParms()
                   .Prop("position", new Vector3(axe.transform.position.x,
                                                 0f,
                                                 axe.transform.position.z))
                   .Ease(EaseType.EaseInQuad));
    }
    
    private void explode()
    {
        _soundManager.PlaySoundEffect(explosionSound);
        
        explosion.gameObject.SetActive(true);
        explosion.Play();
    }
    
    private void flyOff()
    {
        HOTween.Kill(transform);
        
        // Relative tween (third Prop argument true): the boss rises 100 units from wherever it is,
        // over 2 s.
        HOTween.To(transform, 2f, new TweenParms()
                   .Prop("position", new Vector3(0f, 100f, 0f), true)
                   .Ease(EaseType.EaseInQuad));
    }
    
    private void handleOnShieldDeactivate()
    {
        if (!_isKilled && _isAttacking)
        {
            panicAttack();
        }
    }
    
    /// <summary>
    /// onExit fires 2 s after onKilled through its own CallDelayer, separate from _attackDelayer.
    /// </summary>
    private void handleOnKilled()
    {
        if (!_isKilled)
        {
            kill();
            
            if (onKilled != null)
            {
                onKilled();
            }
            
            // Delay before exiting
            new CallDelayer().DelayCall(handleOnExit, 2f);
        }
    }
    
    private void handleOnExit()
    {
        if (onExit != null)
        {
            onExit();
        }
    }
    
    private void startShake()
    {
        _isShaking = true;
    }
    
    private void stopShake()
    {
        _isShaking = false;
    }
    
    /// <summary>
    /// The entry tween takes 1 s and the first attack is queued 3 s after the call, so the boss
    /// waits about 2 s at idle.
    /// </summary>
    private void enterLevel()
    {
        HOTween.Kill(transform);
        
        HOTween.To(transform, 1f, new TweenParms()
                   .Prop("position", getPosition(idlePosition))
                   .Ease(EaseType.EaseOutQuad));
        
        // Delay before attacking
        _attackDelayer.DelayCall(attack, 3f);
    }
    
    /// <summary>
    /// _isAttacking must be set before enterLevel, because the attack it schedules checks the flag.
    /// </summary>
    public void Attack()
    {
        _isAttacking = true;
        enterLevel();
    }
    
    private void attack()
    {
        if (!_isKilled && _isAttacking)
        {
            prepSweep();
        }
    }
    
    /// <summary>
    /// Targets are re-picked every cycle. With no target the boss goes straight to waitAndReturn,
    /// so the loop keeps polling until one appears.
    /// </summary>
    private void prepSweep()
    {
        if (!_isKilled && _isAttacking)
        {
            _target = findClosestTarget();
            
            if (_target != null)
            {
                HOTween.Kill(transform);
                
                HOTween.To(transform, 3f, new TweenParms()
                           .Prop("position", createPath(_target.position.x > idlePosition.position.x ? _prepSweepToRight : _prepSweepToLeft, transform.position.z))
                           .Ease(EaseType.EaseInOutQuad)
                           .OnComplete(waitAndSweep));
            }
            else
            {
                waitAndReturn();
            }
        }
    }
    
    private void waitAndSweep()
    {
        if (!_isKilled && _isAttacking)
        {
            // Delay before sweeping
            _attackDelayer.DelayCall(sweepAttack, 2f);
        }
    }
    
    /// <summary>
    /// Direction comes from where the boss is, not from the target: right of idle means sweep left.
    /// Each sweep lasts 1 s.
    /// </summary>
    private void sweepAttack()
    {
        if (!_isKilled && _isAttacking)
        {
            HOTween.Kill(transform);
            
            if (_sweepHigh)
            {
                HOTween.To(transform, 1f, new TweenParms()
                           .Prop("position", createPath(transform.position.x > idlePosition.position.x ? _sweepHighToLeft : _sweepHighToRight, transform.position.z))
                           .Ease(EaseType.EaseInQuad)
                           .OnComplete(waitAndReturn));
            }
            else
            {
                HOTween.To(transform, 1f, new TweenParms()
                           .Prop("position", createPath(transform.position.x > idlePosition.position.x ? _sweepToLeft : _sweepToRight, transform.position.z))
                           .Ease(EaseType.EaseInQuad)
                           .OnComplete(waitAndReturn));
            }
            
            // Toggled after the choice, so the first sweep is low, the second high, and so on.
            _sweepHigh = !_sweepHigh;
        }
    }
    
    /// <summary>
    /// The 1 s relative dip of 2 units ends before prepDrop fires at 1.5 s, so the boss shakes in
    /// place for about half a second after sinking.
    /// </summary>
    private void panicAttack()
    {
        if (!_isKilled && _isAttacking)
        {
            _isPanicking = true;
            
            _attackDelayer.Cancel();
            
            // Delay before dropping
            _attackDelayer.DelayCall(prepDrop, 1.5f);
            
            startShake();
            
            HOTween.Kill(transform);
            
            HOTween.To(transform, 1f, new TweenParms()
                       .Prop("position", new Vector3(0f, -2f, 0f), true)
                       .Ease(EaseType.EaseInOutQuad));
        }
    }
    
    /// <summary>
    /// Mirrors prepSweep: a target right of idle sends the boss through sweepLeftPosition to
    /// dropLeftPosition, so the drop crossing heads right.
    /// </summary>
    private void prepDrop()
    {
        if (!_isKilled && _isAttacking)
        {
            _target = findClosestTarget();
            
            stopShake();
            
            if (_target != null)
            {
                
                HOTween.Kill(transform);
                
                HOTween.To(transform, 1f, new TweenParms()
                           .Prop("position", createPath(_target.position.x > idlePosition.position.x ? _prepDropToRight : _prepDropToLeft, transform.position.z))
                           .Ease(EaseType.EaseInOutQuad)
                           .OnComplete(waitAndDrop));
            }
            else
            {
                waitAndReturn();
            }
        }
    }
    
    private void waitAndDrop()
    {
        if (!_isKilled && _isAttacking)
        {
            // Delay before dropping
            _attackDelayer.DelayCall(dropAttack, 0.5f);
        }
    }
    
    private void dropAttack()
    {
        if (!_isKilled && _isAttacking)
        {
            HOTween.Kill(transform);
                
            HOTween.To(transform, 2f, new TweenParms()
                       .Prop("position", createPath(transform.position.x > idlePosition.position.x ? _dropToLeft : _dropToRight, transform.position.z))
                       .Ease(EaseType.EaseInOutQuad)
                       .OnComplete(waitAndReturn));
            
            // Must be set before dropAcid, which checks it and otherwise would not start.
            _isDropping = true;
            
            dropAcid();
        }
    }
    
    /// <summary>
    /// Shared tail of sweeps, drops and target-less prep steps. Clearing _isDropping ends the acid
    /// loop, so a 2 s drop crossing spawns about 20 drops at 0.1 s spacing.
    /// </summary>
    private void waitAndReturn()
    {
        if (!_isKilled && _isAttacking)
        {
            // Delay before returning to idle
            _attackDelayer.DelayCall(returnToIdle, 1f);
            
            _isDropping = false;
        }
    }
    
    /// <summary>
    /// Exact float equality means only a boss exactly at idle skips the tween. A boss above idle is
    /// routed through the sweep point on its side before descending; otherwise it moves straight to
    /// idle.
    /// </summary>
    private void returnToIdle()
    {
        if (!_isKilled && _isAttacking)
        {
            HOTween.Kill(transform);
            
            if (transform.position.x != idlePosition.position.x || transform.position.y != idlePosition.position.y)
            {
                Transform[] path;
                
                if (transform.position.y > idlePosition.position.y)
                {
                    path = new Transform[] { transform, transform.position.x > idlePosition.position.x ? sweepRightPosition : sweepLeftPosition, idlePosition };
                }
                else
                {
                    path = new Transform[] { transform, idlePosition };
                }
                
                HOTween.To(transform, 3f, new TweenParms()
                           .Prop("position", createPath(path, transform.position.z))
                           .Ease(EaseType.EaseInOutQuad)
                           .OnComplete(waitAndAttack));
            }
            else
            {
                waitAndAttack();
            }
        }
    }
    
    /// <summary>
    /// After a panic, the shield returns 1.5 s later and attack follows 0.5 s after that, 2 s in
    /// all; a normal cycle waits 3 s.
    /// </summary>
    private void waitAndAttack()
    {
        if (!_isKilled && _isAttacking)
        {
            if (_isPanicking)
            {
                // Delay before reactivating shield
                _attackDelayer.DelayCall(reactivateShield, 1.5f);
                
                _isPanicking = false;
            }
            else
            {
                // Delay before attacking
                _attackDelayer.DelayCall(attack, 3f);
            }
        }
    }
    
    private void reactivateShield()
    {
        if (!_isKilled && _isAttacking)
        {
            _attackDelayer.DelayCall(attack, 0.5f);
            
            shield.Reactivate();
        }
    }
    
    private void dropAcid()
    {
        if (!_isKilled && _isAttacking && _isDropping)
        {
            _soundManager.PlaySoundEffect(dropSound);
            
            AcidDrop acidDrop = Object.Instantiate(acidDropPrefab, transform.position, Quaternion.identity) as AcidDrop;
            // Drops are parented to the boss's parent, not the boss, so they do not move with it.
            acidDrop.transform.parent = transform.parent;
            
            // Delay before next acid
            _attackDelayer.DelayCall(dropAcid, 0.1f);
        }
    }
}
