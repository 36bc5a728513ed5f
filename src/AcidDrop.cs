/*
 * A falling hazard that eases its position down to y = 0 over 1.5 seconds on Start. The first
 * trigger its ColliderTrigger reports runs kill, which plays the hit sound, emits one acid
 * particle, hides and disables the drop, and destroys the GameObject two seconds later.
 */
using UnityEngine;
using Holoville.HOTween;

[RequireComponent(typeof(ColliderTrigger))]
[RequireComponent(typeof(Danger))]
public class AcidDrop : Boss
{
  public ParticleSystem acidPop;
  
  public AudioClip hitSound;

  private ColliderTrigger _colliderTrigger;
  private CallDelayer _callDelayer;
  
  protected override void Awake()
  {
    base.Awake();
    
    _colliderTrigger = GetComponent<ColliderTrigger>();
    _callDelayer = new CallDelayer();
    
    _colliderTrigger.onFirstTrigger += handleOnColliderTrigger;
  }
  
  protected override void OnDestroy()
  {
    base.OnDestroy();
    
    _callDelayer.Cancel();
    _colliderTrigger.onFirstTrigger -= handleOnColliderTrigger;
  }
  
  protected override void Start()
  {
    base.Start();
    
    HOTween.To(transform, 1.5f, new TweenParms()
               .Prop("position", new Vector3(transform.position.x, 0, transform.position.z), false)
               .Ease(EaseType.EaseInQuad)
               );
  }

  private void destroy()
  {
    Destroy(gameObject);
  }
  
  private void kill()
  {
    _soundManager.PlaySoundEffect(hitSound);
    
    acidPop.Emit(1);
    
    renderer.enabled = false;
    
    // Stopping the fall tween keeps the hidden drop from moving while it waits to be destroyed.
    HOTween.Kill(transform);
    collider2D.enabled = false;
    _callDelayer.DelayCall(destroy, 2, UpdateType.Update);
  }
  
  private void handleOnColliderTrigger(Collider2D collider)
  {
    kill();
  }
}
