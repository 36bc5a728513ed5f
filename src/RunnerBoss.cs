/*
 * Drives the runner-level boss. It follows a reference transform horizontally with a tweened
 * offset, eases vertically toward the current-floor platform just ahead of it, and eats non-bomb
 * platforms that enter its mouth trigger. BeHit costs 10 health, pushes the boss back, slows the
 * level and freezes its height for 4 s. Health events switch the damage sprites. On death,
 * repeated small explosions play while the boss sinks; once it falls below y = -15, a big
 * explosion plays and the next level loads 3 s later.
 */
using UnityEngine;
using Holoville.HOTween;

public class RunnerBoss : Boss
{
    public Transform runnerBossTransform;

    public World14Level1 world14Level1;

    public Health health;
    public Rotator bladeRotator;
    public tk2dSprite bladeSwoosh;

    public float speed;

    public ColliderTrigger mouthTrigger;

    public ParticleSystem grassParticles;
    public ParticleSystem rocksParticles;
    public ParticleSystem cloudParticles;

    public tk2dSpriteAnimator explosion;
    public AudioClip explosionSound;
    public AudioClip hitSound;
    public AudioClip eatingSound;
    public AudioClip bigExplosion;

    private tk2dSpriteAnimator _animator;

    [HideInInspector]
    public float _xOffset = 0.0f;
    /// <summary>
    /// Highest hero y from Update's scan. The scan starts from 0, so heroes all below 0 leave it at
    /// 0.
    /// </summary>
    private float _highestY;
    /// <summary>
    /// _thisY is the smoothed height actually used for the position; _goalY is the height it is
    /// easing toward.
    /// </summary>
    private float _thisY;
    private float _goalY;
    private float _goalYSpeed = 0.0f;
    private float _ySpeed = 0.0f;

    public float _moveTowardsSpeed = 150.0f;

    private bool _isKilled = false;
    private float _fallDownSpeed = 0.0f;

    [HideInInspector]
    public float _bladeSpeed = 0.0f;

    /// <summary>
    /// Seconds left in the post-hit freeze, during which BeHit deals no damage and _goalY is left
    /// unchanged.
    /// </summary>
    private float _beHitTimer = 0.0f;

    /// <summary>
    /// Set once the final explosion fires; it ends the repeating small explosions and stops the
    /// final sequence from running twice.
    /// </summary>
    private bool _bossExploded = false;

    private Collider2D[] _linecastColliders = new Collider2D[50];

    // Use this for initialization
    protected override void Awake()
    {
        base.Awake();

        _animator = GetComponent<tk2dSpriteAnimator>();

        // Removed again in OnDestroy, so these objects do not call into a destroyed boss.
        health.onLosingHealth += handleonLosingHealth;
        health.onKilled += handleKilled;

        mouthTrigger.onTrigger += handleOnMouthTrigger;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        health.onLosingHealth -= handleonLosingHealth;
        health.onKilled -= handleKilled;
        mouthTrigger.onTrigger -= handleOnMouthTrigger;
    }

    void handleonLosingHealth(Health health, float amount)
    {
        // Picks a damage sprite from the value Health passes. For example, 25 falls to the <= 30
        // branch and plays Boss2; anything above 50 leaves the animation unchanged.
        if(amount <= 0.0f)
        {
            _animator.Play("BossDead", false);
        }
        else
        if(amount <= 20.0f)
        {
            _animator.Play("Boss3", false);
        }
        else
        if(amount <= 30.0f)
        {
            _animator.Play("Boss2", false);
        }
        else
        if(amount <= 50.0f)
        {
            _animator.Play("Boss", false);
        }
    }

    void handleOnMouthTrigger(Collider2D collider)
    {
        RunnerPlatform platform = collider.GetComponent<RunnerPlatform>();

        if(platform != null)
        {
            // Bomb platforms are not eaten, so their bomb stays and can detect the boss.
            if(platform.platformSpecial != RunnerPlatform.PlatformSpecial.Bomb)
            {
                _soundManager.PlaySoundEffect(eatingSound);
                // Only flags the platform; the boss does not remove or hide it itself.
                platform.wantsToBeDestroyed = true;

                if(platform.platformType == RunnerPlatform.PlatformType.Grass)
                {
                    grassParticles.Emit(10);
                }
                if(platform.platformType == RunnerPlatform.PlatformType.Rocks)
                {
                    rocksParticles.Emit(10);
                }
                if(platform.platformType == RunnerPlatform.PlatformType.Cloud)
                {
                    cloudParticles.Emit(10);
                }
            }
        }
    }

    // Use this for initialization
    protected override void Start()
    {
        base.Start();

        // Starts 5 units behind the reference, then tweens the offset to 0 over 5 s after a 1 s
        // delay, so the boss slides into place.
        _xOffset = -5.0f;
        resetXOffset(5.0f);
        this.transform.position = new Vector3(runnerBossTransform.position.x + _xOffset, runnerBossTransform.position.y, this.transform.position.z);
        // Seeds the smoothing from the placed height so the first frames do not jump.
        _highestY = _thisY = this.transform.position.y;
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();

        speed = world14Level1.speed;
        // Spin and swoosh opacity scale with level speed times _bladeSpeed; alpha reaches 1 when
        // that product is 27.
        bladeRotator.deltaRotation = new Vector3(0.0f, 0.0f, -50.0f * speed * _bladeSpeed);
        bladeSwoosh.color = new Color(1.0f, 1.0f, 1.0f, (speed * _bladeSpeed)/27.0f);

        //Find the highest hero
        if(_level.heroes.Count > 0)
        {
            _highestY = 0.0f;
            for(int i = 0; i < _level.heroes.Count; i++)
            {
                if(_level.heroes[i].transform.position.y >= _highestY)
                {
                    _highestY = _level.heroes[i].transform.position.y;
                }
            }
        }

        //Set the _goalY
        if (_beHitTimer > 0.0f)
        {
            _beHitTimer -= Time.deltaTime;
            //_goalY is set in BeHit()
        }
        else
        if (_isKilled)
        {
            // After death the goal sinks faster and faster: fall speed gains 2 per second, so the
            // goal drops about 1 unit in the first second.
            _fallDownSpeed += 2.0f * Time.deltaTime;
            _goalY -= _fallDownSpeed * Time.deltaTime;
        }
        else
        {
            // A zero-width area at x + 7, from y -6 to 60, works as a vertical line just ahead of
            // the boss. The first platform on the current floor sets the goal; if none is found,
            // the goal keeps its last value.
            int linecastCount = Physics2D.OverlapAreaNonAlloc(new Vector2(this.transform.position.x + 7.0f, -6.0f), new Vector2(this.transform.position.x + 7.0f, 60.0f), _linecastColliders);
            for(int i = 0; i < linecastCount && i < _linecastColliders.Length; i++)
            {
                RunnerPlatform platform = _linecastColliders[i].GetComponent<RunnerPlatform>();
                if (platform != null && platform.floor == world14Level1.currentFloor)
                {
                    _goalY = platform.transform.position.y;
                    break;
                }
            }
        }

        //Set the _thisY
        _goalYSpeed = Mathf.Clamp((_goalY - _thisY) / Time.deltaTime, -20.0f, 20.0f);
        // The desired speed is capped at 20 units/s (at 60 fps a 1-unit gap asks for 60 and is
        // clamped), and the actual speed moves toward it by at most 150 units/s² before being
        // halved per second of damping.
        _ySpeed = Mathf.MoveTowards(_ySpeed, _goalYSpeed, 150.0f * Time.deltaTime);
        _ySpeed *= Mathf.Pow(0.5f, Time.deltaTime);
        _thisY += _ySpeed * Time.deltaTime;

        //Finally, set your own position
        this.transform.position = new Vector3(runnerBossTransform.position.x + _xOffset, _thisY, this.transform.position.z);

        //Check if boss can be totally destroyed
        if(_isKilled && _bossExploded == false)
        {
            if(transform.position.y < -15.0f)
            {
                // Setting this first keeps the final sequence to a single run.
                _bossExploded = true;
                _level.gameCam.shakeChannels[GameCam.SHAKECHANNEL_EXPLOSION].FadeOut(2.0f, 2.0f);

                _soundManager.PlaySoundEffect(bigExplosion);
                // The scene change is scheduled 3 s after the big explosion on a fresh
                // CallDelayer.
                new CallDelayer().DelayCall(gotoNextLevel, 3.0f);
            }
        }
    }

    public void BeHit()
    {
        _soundManager.PlaySoundEffect(hitSound);

        // During the 4 s freeze, further hits only play the sound.
        if(_beHitTimer <= 0.0f)
        {
            health.ApplyDamage(10.0f);

            // A killing hit skips the freeze and push-back, so Update moves straight to the
            // falling branch.
            if(health.amount > 0.0f)
            {
                _beHitTimer = 4.0f;

                // Holding the goal at the current height keeps the boss level while it is pushed 5
                // units back over 1 s.
                _goalY = _thisY;
                setXOffset(5.0f);
            }

            world14Level1.SpeedDown(true, 0.2f);

            _level.gameCam.shakeChannels[GameCam.SHAKECHANNEL_EXPLOSION].FadeOut(1.0f, 1.0f);
            playSmallExplosion();
        }
    }

    void playSmallExplosion()
    {
        _soundManager.PlaySoundEffect(explosionSound);

        explosion.gameObject.SetActive(true);
        explosion.Play();
    }

    void playSmallExplosions()
    {
        // Reschedules itself every 0.25 s until Update sets _bossExploded.
        if(_bossExploded == false)
        {
            playSmallExplosion();
            new CallDelayer().DelayCall(playSmallExplosions, 0.25f);
        }
    }

    void handleKilled(Health health)
    {
        _isKilled = true;
        _animator.Play("BossDead", false);

        playSmallExplosions();
    }

    void setXOffset(float offset, float duration, float delay)
    {
        // Kills this boss's running tweens first, so the push-back does not compete with a return
        // tween; when it completes, it chains into resetXOffset().
        HOTween.Kill(this);
        HOTween.To(this, duration, new TweenParms().Delay(delay).Prop("_xOffset", -offset).Ease(EaseType.EaseInQuad).OnComplete(resetXOffset));

        _bladeSpeed = 0.0f;
    }

    void setXOffset(float offset, float duration)
    {
        setXOffset(offset, duration, 0.0f);
    }

    void setXOffset(float offset)
    {
        setXOffset(offset, 1.0f);
    }

    void resetXOffset(float duration, float delay)
    {
        // Returns the offset to 0 and the blade speed to 1 together. For example, after a hit the
        // offset reaches -5 in 1 s, waits 1 s, then eases back over 2 s.
        HOTween.Kill(this);
        HOTween.To(this, duration, new TweenParms().Delay(delay).Prop("_xOffset", 0.0f).Ease(EaseType.EaseOutQuad));
        HOTween.To(this, duration, new TweenParms().Delay(delay).Prop("_bladeSpeed", 1.0f).Ease(EaseType.EaseOutQuad));
    }

    void resetXOffset(float duration)
    {
        resetXOffset(duration, 1.0f);
    }

    void resetXOffset()
    {
        resetXOffset(2.0f);
    }

    void gotoNextLevel()
    {
        _sceneManager.TransitionToLevel(_sceneManager.GetNextLevelIndex(), SceneManager.TransitionEffect.PortalFlash);
    }
}
