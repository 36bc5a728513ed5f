/*
 * Animates the head each frame from one of nine sprites, which face the nearest target or flicker
 * between two frames while panicking. The heart animation speeds up as energy runs out. Each
 * Health kill costs one energy: kills before the last explode and reset Health, and the last
 * raises onKilled. A hit overlay shows for one frame after each damage event.
 */
using UnityEngine;

public class GutsBossHead : Boss
{
    public int energy = 8;
    
    public GameObject hit;
    public tk2dSpriteAnimator heart;
    public tk2dSpriteAnimator explosion;
    
    public AudioClip explosionSound;
    
    public delegate void GutsBossHeadEvent();
    public event GutsBossHeadEvent onKilled;
    
    private string _spriteName = "GutsBoss_head";
    
    private Transform _target;
    
    private tk2dSprite _sprite;
    private tk2dSprite _hitSprite;
    
    private Health _health;
    
    private float _time;
    
    private int _spriteNum;
    private int _energyLeft;
    
    private bool _beingDamaged;
    private bool _isPanicking;
    private bool _isKilled;
    
    protected override void Awake()
    {
        base.Awake();
        
        _sprite = GetComponent<tk2dSprite>();
        _hitSprite = hit.GetComponent<tk2dSprite>();
        
        _health = GetComponent<Health>();
        
        _health.onLosingHealth += handleOnLosingHealth;
        _health.onKilled += handleOnKilled;
        
        hit.renderer.enabled = false;
        
        _energyLeft = energy;
    }
    
    protected override void OnDestroy()
    {
        base.OnDestroy();
        
        _health.onLosingHealth -= handleOnLosingHealth;
        _health.onKilled -= handleOnKilled;
    }
    
    protected override void Update()
    {
        base.Update();
        
        if (_isKilled)
        {
            // After death the heart plays at a fixed 12 fps and the head sprites stop changing.
            heart.Play(heart.CurrentClip, 0f, 12f);
        }
        else
        {
            if (_isPanicking)
            {
                _time += Time.deltaTime;
                
                // Every 0.25 s the frame toggles between 7 and 3; _time advances only while
                // panicking.
                if (_time >= 0.25f)
                {
                    if (_spriteNum == 7)
                    {
                        _spriteNum = 3;
                    }
                    else
                    {
                        _spriteNum = 7;
                    }
                    
                    _time = 0f;
                }
            }
            else
            {
                _target = findClosestTarget();
                
                if (_target != null)
                {
                    Vector2 direction = (_target.position - transform.position).normalized;
                    
                    // The angle is measured from straight up and made clockwise to 360 when the
                    // target is on the left. A target directly right gives 90°, and 10*90/360 =
                    // 2.5, which Mathf.Round rounds to the even 2. Below gives 5, and straight up
                    // gives 0, clamped to 1.
                    float angle = Vector2.Angle(Vector2.up, direction);
                    
                    if (direction.x < 0f)
                    {
                        angle = 360f - angle;
                    }
                    
                    _spriteNum = (int)Mathf.Round(10f * angle / 360f);
                }
            }
            
            if (_spriteNum <= 0)
            {
                _spriteNum = 1;
            }
            
            if (_spriteNum >= 10)
            {
                _spriteNum = 9;
            }
            
            // The 1 to 9 clamp keeps the index one digit, giving names such as GutsBoss_head0005
            // and GutsBoss_head_hit0005.
            _sprite.SetSprite(_spriteName + "000" + _spriteNum);
            
            _hitSprite.SetSprite(_spriteName + "_hit000" + _spriteNum);
            
            // With energy 8 the heart plays at 24 fps when full, 48 with 4 left, and 66 with 1
            // left.
            heart.Play(heart.CurrentClip, 0f, 24f + (1f - _energyLeft / (float)energy) * 48f);
        }
        
        // Set by handleOnLosingHealth and cleared straight after, so the overlay shows only on the
        // frame after a hit.
        hit.renderer.enabled = _beingDamaged;
        
        _beingDamaged = false;
    }
    
    private void handleOnLosingHealth(Health health, float amount)
    {
        _beingDamaged = true;
    }
    
    /// <summary>
    /// With energy 8, seven kills are absorbed with a reset and the eighth is final.
    /// </summary>
    private void handleOnKilled(Health health)
    {
        _energyLeft--;
        
        if (_energyLeft <= 0)
        {
            _isKilled = true;
            
            if (onKilled != null)
            {
                onKilled();
            }
        }
        else
        {
            _soundManager.PlaySoundEffect(explosionSound);
            
            explosion.gameObject.SetActive(true);
            explosion.Play();
            
            _health.Reset();
        }
    }
    
    public void Panic(bool panic = true)
    {
        _isPanicking = panic;
    }
}
