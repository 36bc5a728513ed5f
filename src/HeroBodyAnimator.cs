/*
 * Drives the hero's body sprite and the effects tied to it. It plays named clips on a
 * tk2dSpriteAnimator, switches fire and acid light, particle and sound effects on and off, and
 * spawns bubbles while the water trigger is active. It also handles per-frame clip events, which
 * play footsteps and control the separate head animator. Awake caches the animator and the
 * managers and subscribes to frame events. The level comes from LateAwake or the inspector field
 * in Start and must be set before Update spawns bubbles or a Die or GetUp clip reaches the camera.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[RequireComponent(typeof(tk2dSpriteAnimator))]
public class HeroBodyAnimator : MonoBehaviour {

    #region Private Variables
    
    private tk2dSpriteAnimator  _animator;

    private SoundManager        _soundManager;
    private LightManager        _lightManager;
    
    private LightEffect         _dieLightEffect;
    private LightEffect         _onFireLightEffect;
    private LightEffect         _onAcidLightEffect;
    
    /// <summary>
    /// When assigned in the inspector, Start copies this into _level and overrides any value
    /// LateAwake passed in earlier.
    /// </summary>
    public Level level;
    private Level _level;
    
    /// <summary>
    /// Each flag records whether its effect is running, so PlayFire and PlayAcid act only when the
    /// requested state differs from the current one.
    /// </summary>
    private bool                _isPlayFire;
    private bool                _isPlayAcid;
    
    /// <summary>
    /// Seconds left until the next bubble. It counts down only while in water and is not reset on
    /// leaving, so the next dive resumes from the stored value.
    /// </summary>
    private float               _bubbleTimeOut;
    
    #endregion
    
    #region Public Variables

    public tk2dSpriteAnimation  spriteAnimLib;
    public tk2dSpriteAnimation  spriteHDAnimLib;
    
    
    public AudioClip[]          walkSounds;
    
    public AudioClip            getupSound;
    
    public HeroHeadAnimator     heroHeadAnimator;
    
    public ColliderTrigger      groundColliderTrigger;
    public ColliderTrigger      waterColliderTrigger;
    
    public Bubble               bubblePrefab;
    
    public ParticleSystem       smokeParticles;
    public ParticleSystem       acidParticles;
    
    public AudioClip            ingniteAudioClip;
    public AudioClip            steamAudioClip;
    
    public ParticleSystem 		smallExplosionSpark;
    
    #endregion
    #region Constants

    /// <summary>
    /// Interval in seconds between bubbles while submerged.
    /// </summary>
    private readonly float BUBBLETIMEOUT = 0.5f;

    #endregion
    /// <summary>
    /// Write-only switch between the normal and HD clip libraries; it needs Awake to have run so
    /// _animator is set.
    /// </summary>
    public bool isHighDefHero 
    {
        set
        {
            if (value)
            {
                _animator.Library = spriteHDAnimLib;
            }
            else 
            {
                _animator.Library = spriteAnimLib;
            }
        }
    }
    
    /// <summary>
    /// String-backed enum: the constructor is private, so only the listed instances exist, and each
    /// name must match a clip name in the animator's library.
    /// </summary>
    public sealed class BodyAnimation
    {
        private readonly string name;
        BodyAnimation(string name)
        {
            this.name = name;
        }
        
        public static readonly BodyAnimation
            Stand = new BodyAnimation("Stand"),
            Run = new BodyAnimation("Run"),
            Jump = new BodyAnimation("Jump"),
            Land = new BodyAnimation("Land"),
            Fly = new BodyAnimation("Fly"),
            Fall = new BodyAnimation("Fall"),
            Die = new BodyAnimation("Die"),
            GetUp = new BodyAnimation("GetUp"),
            RunOnFire = new BodyAnimation("RunOnFire"),
            StandOnFire = new BodyAnimation("StandOnFire"),
            DropDead = new BodyAnimation("DropDead"),
        
            TransformToFat = new BodyAnimation("TransformToFat"),
            StandFat = new BodyAnimation("StandFat"),
            RunFat = new BodyAnimation("RunFat"),
            FallFat = new BodyAnimation("FallFat"),
            RollFat = new BodyAnimation("RollFat"),
            TransformToNormal = new BodyAnimation("TransformToNormal"),
            BurnedUp = new BodyAnimation("BurnedUp"),
            Dancing = new BodyAnimation("Dancing");

        public override string ToString()
        {
            return name;
        }
    }

    void Awake () {		
		_animator = GetComponent<tk2dSpriteAnimator>();
		// Routes each frame's eventInfo string to handleAnimationEventTriggered, which is how
		// clips trigger footsteps and head changes.
		_animator.AnimationEventTriggered += handleAnimationEventTriggered;
		
        _soundManager = ObjectPool.soundManager;
        _lightManager = ObjectPool.lightManager;
	}
    
    public void LateAwake(Level level)
    {
        _level = level;
    }

    void Start () 
    {
        // An inspector-assigned level takes precedence over one given through LateAwake, because
        // Start runs after it.
        if (level != null)
        {
            _level = level;
        }
    }
    
    void OnDestroy()
    {
        // Both light effects are stopped whatever the flags say, so a burning or acid-covered hero
        // leaves no light behind.
        _lightManager.StopLightEffect(_onFireLightEffect);
        _lightManager.StopLightEffect(_onAcidLightEffect);
    }
    
    void Update()
    {
        if (waterColliderTrigger.isTriggered)
        {
            _bubbleTimeOut -= Time.deltaTime;
            // The loop spawns as many bubbles as intervals have elapsed, for example a timeout of
            // 0.1 and a frame of 1.2 s gives -1.1, then -0.6, -0.1 and 0.4, which is three
            // bubbles.
            while (_bubbleTimeOut < 0)
            {
                _bubbleTimeOut += BUBBLETIMEOUT;
                
                Bubble bubble = Instantiate(bubblePrefab, transform.position, Quaternion.identity) as Bubble;
                // Parented to the level so the bubbles live in the level's hierarchy rather than
                // following the hero.
                bubble.transform.parent = _level.transform;
            }
        }
    }

    public void PlayFire(bool playFire, bool playSound = false)
    {
        // Starting builds a fresh light effect of four colours each time, and the effect is kept
        // so the matching stop call can pass the same instance.
        if (playFire && !_isPlayFire)
        {
            _onFireLightEffect = new LightEffect(
                new List<Color>()
                {
                    new Color(1f, 1f, 1f, 1f),
                    new Color(1f, 1f, 0.4f, 1f),
                    new Color(1f, 0.4f, 0f, 1f),
                    new Color(0.75f, 0.45f, 0.27f, 1f)
                },
                LightEffect.LightAnimation.RandomColorsRandomPosition,
                0.1f,
                true);
            _lightManager.PlayLightEffect(_onFireLightEffect);
            smokeParticles.Play();
            // A single spark particle is emitted once at ignition, while the smoke keeps playing
            // until it is stopped.
            smallExplosionSpark.Emit(1);
            _isPlayFire = true;
            if(playSound)
            {
                _soundManager.PlaySoundEffect(ingniteAudioClip);
            }
        }
        else if (!playFire && _isPlayFire)
        {
            _lightManager.StopLightEffect(_onFireLightEffect);
            smokeParticles.Stop();
            _isPlayFire = false;
            if (playSound) 
            {
                _soundManager.PlaySoundEffect(steamAudioClip);
            }
        }
    }

    public void PlayAcid(bool playAcid, bool playSound = false)
    {
        if (playAcid && !_isPlayAcid)
        {
            // Same pattern as PlayFire with a green palette and acid particles; it reuses the
            // ignite and steam clips.
            _onAcidLightEffect = new LightEffect(
                new List<Color>()
                {
                    new Color(1f, 1f, 1f, 1f),      // white
                    new Color(0.8f, 0.9f, 0.45f, 1f),

                    new Color(0.6f, 1f, 0.22f, 1f),
                    new Color(0.22f, 0.26f, 0.18f, 1f)
                },
                LightEffect.LightAnimation.RandomColorsRandomPosition,
                0.1f,
                true);
            _lightManager.PlayLightEffect(_onAcidLightEffect);
            acidParticles.Play();
            _isPlayAcid = true;
            if(playSound)
            {
                _soundManager.PlaySoundEffect(ingniteAudioClip);
            }
        }
        else if (!playAcid && _isPlayAcid)
        {
            _lightManager.StopLightEffect(_onAcidLightEffect);
            acidParticles.Stop();
            _isPlayAcid = false;
            if (playSound) 
            {
                _soundManager.PlaySoundEffect(steamAudioClip);
            }
        }
    }
    
    public void PlayAnimation(BodyAnimation bodyAnimation)
    {
        if (_animator != null)
        {
            // Skipped when the requested clip is already current, so calling this every frame
            // neither restarts the clip nor repeats the Die and GetUp side effects.
            if (_animator.CurrentClip == null || _animator.CurrentClip.name != bodyAnimation.ToString())
            {
                tk2dSpriteAnimationClip clip;
                if (bodyAnimation == BodyAnimation.Die)
                {
                    _level.gameCam.shakeChannels[GameCam.SHAKECHANNEL_DIE].FadeOut(0.5f, 0.25f, 0f);
                    // The death light is a single red colour played with CycleThroughColors, and
                    // it is kept in _dieLightEffect.
                    _dieLightEffect = new LightEffect(
                        new List<Color>(1) { 
                            new Color(1f, 0f, 0f, 1f)
                        },
                        LightEffect.LightAnimation.CycleThroughColors,
                        0.5f,
                        false);
                    _lightManager.PlayLightEffect(_dieLightEffect);
                }
                // GetUp fades the same shake channel as Die, but only when a get-up sound is
                // assigned, and it plays that sound.
                if (bodyAnimation == BodyAnimation.GetUp && getupSound != null)
                {
                    _level.gameCam.shakeChannels[GameCam.SHAKECHANNEL_DIE].FadeOut(0.5f, 0.25f, 0f);
                    _soundManager.PlaySoundEffect(getupSound);
                }
                // The head is made visible on every clip change, because a HideHead event in the
                // previous clip may have left it hidden.
                heroHeadAnimator.renderer.enabled = true;
                // The clip is looked up first so that a name missing from the current library logs
                // a warning instead of being played.
                clip = _animator.GetClipByName(bodyAnimation.ToString());
                if (clip != null)
                {
                    _animator.Play(bodyAnimation.ToString());
                }
                else
                {
                    Debug.LogWarning("tk2dAnimationClip " + bodyAnimation.ToString() + " not found on tk2dSpriteAnimator " + _animator + "!");
                }
            }
        }
    }
    
    private void handleAnimationEventTriggered(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frame) {
        // Each known tag is compared with the frame's eventInfo ignoring case. The checks are
        // separate ifs, but a given string can match only one tag, and unknown tags are ignored.
        if (String.Compare("Step", clip.frames[frame].eventInfo, StringComparison.OrdinalIgnoreCase) == 0) 
        {   
            playWalkSound();
        }
        if (String.Compare("HideHead", clip.frames[frame].eventInfo, StringComparison.OrdinalIgnoreCase) == 0) 
        {   
            heroHeadAnimator.renderer.enabled = false;
        }
        if (String.Compare("ShowHead", clip.frames[frame].eventInfo, StringComparison.OrdinalIgnoreCase) == 0) 
        {   
            heroHeadAnimator.renderer.enabled = true;
        }
        if (String.Compare("HorFlipHeadTrue", clip.frames[frame].eventInfo, StringComparison.OrdinalIgnoreCase) == 0) 
        {   
            heroHeadAnimator.SetHorizontalFlip(true);
        }   
        if (String.Compare("HorFlipHeadFalse", clip.frames[frame].eventInfo, StringComparison.OrdinalIgnoreCase) == 0) 
        {   
            heroHeadAnimator.SetHorizontalFlip(false);
        }   
        if (String.Compare("HeadToBackground", clip.frames[frame].eventInfo, StringComparison.OrdinalIgnoreCase) == 0) 
		{	
			heroHeadAnimator.SetHeadToBackground();
		}		
		if (String.Compare("HeadToForeground", clip.frames[frame].eventInfo, StringComparison.OrdinalIgnoreCase) == 0) 
		{	
			heroHeadAnimator.SetHeadToForeground();
		}	
    }

    private void playWalkSound() {
        // The integer Random.Range excludes its upper bound, so the index runs from 0 to Length -
        // 1, and the array needs at least one clip.
        _soundManager.PlaySoundEffect(walkSounds[UnityEngine.Random.Range(0, walkSounds.Length)]);
    }
}
