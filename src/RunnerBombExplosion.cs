/*
 * Applies a bomb blast each time its object is activated: heroes within 2 units are kicked upward
 * and bosses are hit. After 0.1 s, any bomb in the same radius is exploded, so blasts chain across
 * neighbouring tiles. Reset cancels the pending chain step and deactivates the object, so the next
 * activation blasts again.
 */
using UnityEngine;

/// <summary>
/// Does its damage in OnEnable, so this runs on every activation by RunnerBomb.Explode.
/// </summary>
public class RunnerBombExplosion : MonoBehaviour
{
    private SoundManager _soundManager;
    public AudioClip explodeSound;

    private CallDelayer _callDelayer = new CallDelayer();

    void Awake()
    {
        // Cached in Awake because OnEnable needs it, and Awake runs before the first OnEnable.
        _soundManager = ObjectPool.soundManager;
    }

    public void Reset()
    {
        _callDelayer.Cancel();
        gameObject.SetActive(false);
    }

    void OnEnable()
    {
        Collider2D[] overlapColliders = Physics2D.OverlapCircleAll(transform.position, 2.0f);
        
        foreach(Collider2D overlapCollider in overlapColliders)
        {   
            RunnerHero hero = overlapCollider.gameObject.GetComponent<RunnerHero>();
            RunnerBoss boss = overlapCollider.gameObject.GetComponent<RunnerBoss>();

            if(hero != null)
            {
                hero.Kick(Vector2.up, Vector2.up * 5.0f);
            }
            if(boss != null)
            {
                boss.BeHit();
            }
        }

        // The delay makes the chain spread tile by tile, not all in one frame; each bomb's
        // _hasExploded guard stops bombs from exploding each other again.
        _callDelayer.DelayCall(explodeNeighbours, 0.1f);

        _soundManager.PlaySoundEffect(explodeSound);
        GetComponent<tk2dSpriteAnimator>().PlayFrom(0.0f);
    }

    public void explodeNeighbours()
    {
        Collider2D[] overlapColliders = Physics2D.OverlapCircleAll(transform.position, 2.0f);
        
        foreach(Collider2D overlapCollider in overlapColliders)
        {   
            RunnerBomb bomb = overlapCollider.gameObject.GetComponent<RunnerBomb>();

            if(bomb != null)
            {
                bomb.Explode();
            }
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
