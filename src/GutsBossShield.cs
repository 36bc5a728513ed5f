/*
 * Turns Health depletion into a shield that switches its GameObject off and raises onDeactivate.
 * Reactivate brings it back with full Health until Kill disables it for good, and Blink runs for
 * frames in which damage arrived.
 */
using UnityEngine;

public class GutsBossShield : Boss
{
    public AudioClip shieldDownSound;
    public AudioClip shieldUpSound;
    
    public delegate void GutsBossShieldEvent();
    public event GutsBossShieldEvent onDeactivate;
    
    private Health _health;
    private Blink _blink;
    
    private bool _beingDamaged;
    private bool _isKilled;
    
    protected override void Awake()
    {
        base.Awake();
        
        _health = GetComponent<Health>();
        
        _blink = GetComponent<Blink>();
        
        _health.onLosingHealth += handleLosingHealth;
        _health.onKilled += deactivate;
        
        _blink.enabled = false;
    }
    
    protected override void OnDestroy()
    {
        base.OnDestroy();
        
        _health.onLosingHealth -= handleLosingHealth;
        _health.onKilled -= deactivate;
    }
    
    protected override void Update()
    {
        base.Update();
        
        if (!_isKilled)
        {
            // Unity does not call Update on an inactive object, so blinking stops updating while
            // the shield is down.
            _blink.enabled = _beingDamaged;
            
            _beingDamaged = false;
        }
    }
    
    private void handleLosingHealth(Health health, float amount)
    {
        _beingDamaged = true;
    }
    
    private void deactivate(Health health)
    {
        // The activeSelf check prevents a second onDeactivate while already down.
        if (!_isKilled && gameObject.activeSelf)
        {
            // Same sound for deactivation and death
            _soundManager.PlaySoundEffect(shieldDownSound);
            
            gameObject.SetActive(false);
            
            if (onDeactivate != null)
            {
                onDeactivate();
            }
        }
    }
    
    public void Reactivate()
    {
        if (!_isKilled && !gameObject.activeSelf)
        {
            _soundManager.PlaySoundEffect(shieldUpSound);
            
            gameObject.SetActive(true);
            
            _health.Reset();
        }
    }
    
    /// <summary>
    /// Setting _isKilled makes later Reactivate and deactivate calls no-ops; no sound or event is
    /// raised.
    /// </summary>
    public void Kill()
    {
        gameObject.SetActive(false);
        
        _isKilled = true;
    }
}
