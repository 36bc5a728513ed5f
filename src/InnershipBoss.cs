/*
 * Drives a boss core through Undamaged, Damaged, Open and Dead, one step per Health depletion,
 * resetting the core Health after every step but the last. Opening raises onOpen, throws a piece
 * every 2 s and activates the shield. Each shield explosion in Open makes the core dive, electrify
 * the floor for 1.5 s and rise with the shield back on. In Open the core must be depleted six more
 * times. It then crashes, explodes its pieces in sequence and raises onKilled.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class InnershipBoss : Boss
{
    public enum InnershipBossState
    {
        Null,
        Undamaged,
        Damaged,
        Open,
        Dead
    }
    
    public Health core;
    public GameObject coreDanger;
    public GameObject coreHit;
    public InnershipBossShield shield;
    public InnershipPiece innershipPiecePrefab;
    public GameObject redAlert;
    public tk2dSpriteAnimator electricFloor;
    public GameObject electricFloorDanger;
    
    public Transform CoreCrashed;
    public Transform CoreFloor;
    public Transform CoreWarning;
    public Transform PieceFloor;
    public Transform PieceHigh;
    public Transform PieceLeft;
    public Transform PieceRight;
    
    public AudioClip gunshotSound;
    public AudioClip laserSound;
    public AudioClip explosionSound;
    public AudioClip powerdownSound;
    public AudioClip electrocuteSound;
    
    public delegate void InnershipBossEvent();
    public event InnershipBossEvent onKilled;
    
    public delegate void OpenEvent();
    public event OpenEvent onOpen;
    
    private tk2dSpriteAnimator _animator;
    
    private Vector3 _originalPosition;
    
    private InnershipBossState _state;
    
    /// <summary>
    /// Extra depletions absorbed while Open: with 5, the sixth depletion in Open is fatal.
    /// </summary>
    private int _hitCount = 5;
    
    private List<InnershipPiece> _pieces = new List<InnershipPiece>();
    /// <summary>
    /// z offset for the next piece, stepped by -0.0001 per throw so pieces get distinct z values.
    /// </summary>
    private float _piecesSortingOrder;
    
    private bool _beingDamaged;
    private bool _isKilled;
    
    protected override void Awake()
    {
        base.Awake();
        
        _animator = core.gameObject.GetComponent<tk2dSpriteAnimator>();
        
        _originalPosition = transform.position;
        
        coreHit.renderer.enabled = false;
        disableElectricFloor();
        
        core.onLosingHealth += handleLosingHealth;
        core.onKilled += handleKilled;
        
        shield.onExplode += handleShieldExplode;
    }
    
    protected override void OnDestroy()
    {
        base.OnDestroy();
        
        core.onLosingHealth -= handleLosingHealth;
        core.onKilled -= handleKilled;
        
        shield.onExplode -= handleShieldExplode;
    }
    
    /// <summary>
    /// _state starts as Null, so this change always takes effect and plays the Undamaged animation.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        
        changeState(InnershipBossState.Undamaged);
    }
    
    protected override void Update()
    {
        base.Update();
        
        // The core is hittable only while the shield is down and the boss alive; coreDanger stops
        // hurting after death.
        core.collider2D.enabled = !shield.isActive && !_isKilled;
        coreDanger.collider2D.enabled = !_isKilled;
        
        coreHit.renderer.enabled = _beingDamaged && _state == InnershipBossState.Open;
        
        _beingDamaged = false;
    }
    
    private void handleLosingHealth(Health health, float amount)
    {
        _beingDamaged = true;
    }
    
    /// <summary>
    /// Before Open, each depletion advances one state and refills the core. In Open, refills
    /// continue while _hitCount counts down to 0, and the next depletion moves to Dead and calls
    /// kill.
    /// </summary>
    private void handleKilled(Health health)
    {
        if (_state == InnershipBossState.Open)
        {
            if (_hitCount > 0)
            {
                _hitCount--;
                core.Reset();
            }
            else
            {
                DoDamage();
                kill();
            }
        }
        else
        {
            DoDamage();
            core.Reset();
        }
    }
    
    /// <summary>
    /// Each explosion queues one dive 0.5 s later; attack rechecks the shield and state when it
    /// fires.
    /// </summary>
    private void handleShieldExplode()
    {
        new CallDelayer().DelayCall(attack, 0.5f);
    }
    
    /// <summary>
    /// disableElectricFloor runs before _isKilled is set because it does nothing afterwards; killed
    /// follows the 0.5 s crash tween.
    /// </summary>
    private void kill()
    {
        if (!_isKilled)
        {
            HOTween.Kill(transform);
            
            HOTween.To(transform, 0.5f, new TweenParms()
                       .Prop("position", getPosition(CoreCrashed))
                       .Ease(EaseType.EaseInQuad)
                       .OnComplete(killed));
            
            disableElectricFloor();
            
            shield.Reset();
            
            _isKilled = true;
        }
    }
    
    private void killed()
    {
        _gameCam.shakeChannels[GameCam.SHAKECHANNEL_EXPLOSION].FadeOut(0.5f, 0.5f, 0f);
        
        if (_pieces.Count > 0)
        {
            // Explosions spread over one second: with 4 pieces the delays are 0, 0.25, 0.5 and
            // 0.75 s. Destroyed pieces compare null and are skipped but keep their slot.
            float delay = 1f / _pieces.Count;
            
            for (int i = 0; i < _pieces.Count; i++)
            {
                if (_pieces[i] != null)
                {
                    _pieces[i].Explode(i * delay);
                }
            }
        }
        
        if (onKilled != null)
        {
            onKilled();
        }
    }
    
    /// <summary>
    /// Only the danger object is switched off after 1.5 s; disableElectricFloor leaves the
    /// animation alone.
    /// </summary>
    private void enableElectricFloor()
    {
        if (!_isKilled)
        {
            _soundManager.PlaySoundEffect(electrocuteSound);
            
            electricFloorDanger.gameObject.SetActive(true);
            electricFloor.Play();
            
            new CallDelayer().DelayCall(disableElectricFloor, 1.5f);
        }
    }
    
    private void disableElectricFloor()
    {
        if (!_isKilled)
        {
            electricFloorDanger.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Dive timing: 1.5 s to CoreWarning, 0.25 s to CoreFloor, 4 s on the floor, then 2 s back to
    /// _originalPosition. Each step rechecks _isKilled, so death mid-dive stops the chain.
    /// </summary>
    private void attack()
    {
        if (!_isKilled && !shield.isActive && _state == InnershipBossState.Open)
        {
            HOTween.Kill(transform);
            
            HOTween.To(transform, 1.5f, new TweenParms()
                       .Prop("position", getPosition(CoreWarning))
                       .Ease(EaseType.EaseInQuad)
                       .OnComplete(goDown));
        }
    }
    
    private void goDown()
    {
        if (!_isKilled)
        {
            HOTween.Kill(transform);
            
            HOTween.To(transform, 0.25f, new TweenParms()
                       .Prop("position", getPosition(CoreFloor))
                       .Ease(EaseType.EaseInQuad)
                       .OnComplete(hitGround));
        }
    }
    
    private void hitGround()
    {
        if (!_isKilled)
        {
            _soundManager.PlaySoundEffect(gunshotSound);
            
            _gameCam.shakeChannels[GameCam.SHAKECHANNEL_EXPLOSION].FadeOut(0.5f, 0.5f, 0f);
            
            new CallDelayer().DelayCall(goUp, 4f);
            
            enableElectricFloor();
        }
    }
    
    private void goUp()
    {
        if (!_isKilled)
        {
            HOTween.Kill(transform);
            
            HOTween.To(transform, 2f, new TweenParms()
                       .Prop("position", getPosition(_originalPosition))
                       .Ease(EaseType.Linear));
            
            shield.Reset();
            shield.Activate();
        }
    }
    
    /// <summary>
    /// Gives each piece the four anchor transforms, keeps it in _pieces for the death explosion,
    /// and repeats every 2 s until the boss is killed.
    /// </summary>
    private void throwPiece()
    {
        if (!_isKilled)
        {
            InnershipPiece innershipPiece = Instantiate(innershipPiecePrefab, new Vector3(PieceHigh.position.x,
                                                                                          PieceHigh.position.y,
                                                                                          PieceHigh.position.z + _piecesSortingOrder), Quaternion.identity) as InnershipPiece;
            innershipPiece.transform.parent = transform.parent;
            innershipPiece.highPoint = PieceHigh;
            innershipPiece.lowPoint = PieceFloor;
            innershipPiece.leftPoint = PieceLeft;
            innershipPiece.rightPoint = PieceRight;
            
            _pieces.Add(innershipPiece);
            
            _piecesSortingOrder -= 0.0001f;
            
            // After about 10,000 pieces the offset passes -1 and wraps back to 0.
            if (_piecesSortingOrder > 1f || _piecesSortingOrder < -1f)
            {
                _piecesSortingOrder = 0f;
            }
            
            new CallDelayer().DelayCall(throwPiece, 2f);
        }
    }
    
    /// <summary>
    /// Calls with the current state do nothing. Dead only plays sounds and Powerdown; the crash
    /// itself comes from kill.
    /// </summary>
    private void changeState(InnershipBossState state)
    {
        if (_state != state)
        {
            _state = state;
            
            switch (_state)
            {
                case InnershipBossState.Undamaged:
                    _animator.Play("Undamaged");
                    break;
                case InnershipBossState.Damaged:
                    _soundManager.PlaySoundEffect(gunshotSound);
                    _animator.Play("Damaged");
                    _gameCam.shakeChannels[GameCam.SHAKECHANNEL_EXPLOSION].FadeOut(0.5f, 0.5f, 0f);
                    _gameCam.shakeChannels[GameCam.SHAKECHANNEL_CINEMATIC].Play(0.25f);
                    break;
                case InnershipBossState.Open:
                    if (onOpen != null)
                    {
                        onOpen();
                    }
                    
                    _soundManager.PlaySoundEffect(laserSound);
                    _soundManager.PlaySoundEffect(explosionSound);
                    
                    _animator.Play("Open");
                    
                    _gameCam.shakeChannels[GameCam.SHAKECHANNEL_EXPLOSION].FadeOut(0.5f, 0.5f, 0f);
                    _gameCam.shakeChannels[GameCam.SHAKECHANNEL_CINEMATIC].Stop();
                    
                    new CallDelayer().DelayCall(throwPiece, 2f);
                    redAlert.SetActive(true);
                    shield.Activate();
                    break;
                case InnershipBossState.Dead:
                    _soundManager.PlaySoundEffect(powerdownSound);
                    _soundManager.PlaySoundEffect(explosionSound);
                    
                    _animator.Play("Powerdown");
                    break;
            }
        }
    }
    
    /// <summary>
    /// One-step advance; Null and Dead stay unchanged, and the resulting state is returned.
    /// </summary>
    public InnershipBossState DoDamage()
    {
        InnershipBossState newState = _state;
        
        switch (_state)
        {
            case InnershipBossState.Undamaged:
                newState = InnershipBossState.Damaged;
                break;
            case InnershipBossState.Damaged:
                newState = InnershipBossState.Open;
                break;
            case InnershipBossState.Open:
                newState = InnershipBossState.Dead;
                break;
        }
        
        if (newState != _state)
        {
            changeState(newState);
        }
        
        return newState;
    }
}
