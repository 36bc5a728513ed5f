/*
 * Arms a bomb tile on a runner platform: every frame it scans a 2-unit circle, starting a short
 * flash-then-explode countdown when a hero is inside and exploding at once when a boss is.
 * Exploding hides the platform's collider and sprite and activates the explosion object, whose
 * activation applies the blast. Reset reverses all three and cancels any pending countdown, so the
 * platform can reuse the bomb.
 */
using UnityEngine;

public class RunnerBomb : MonoBehaviour
{
    public RunnerPlatform runnerPlatform;
    private CallDelayer _callDelayer = new CallDelayer();
    /// <summary>
    /// Guards Explode, so the flash countdown, the boss or a neighbouring blast all take effect
    /// only once until Reset.
    /// </summary>
    private bool _hasExploded = false;
    public RunnerBombExplosion explosion;

    /// <summary>
    /// Reused by the overlap query each frame so it allocates nothing; at most 50 colliders are
    /// seen per frame.
    /// </summary>
    private Collider2D[] _overlapColliders = new Collider2D[50];

    // Use this for initialization
    void Start()
    {
    }

    public void Reset()
    {
        // Cancel first, so a countdown started before the reset cannot explode the reused bomb.
        _callDelayer.Cancel();

        _hasExploded = false;
        runnerPlatform.collider2D.enabled = true;
        runnerPlatform.spriteAnimator.renderer.enabled = true;

        explosion.Reset();
    }

    // Update is called once per frame
    void Update()
    {
        int overlapCount = Physics2D.OverlapCircleNonAlloc(transform.position, 2.0f, _overlapColliders);
        if (overlapCount > 0)
        {
            for (int i = 0; i < _overlapColliders.Length && i < overlapCount; i++)
            {
                if (_overlapColliders[i] != null)
                {
                    RunnerHero hero = _overlapColliders[i].gameObject.GetComponent<RunnerHero>();
                    RunnerBoss boss = _overlapColliders[i].gameObject.GetComponent<RunnerBoss>();

                    if (hero != null)
                    {
                        // Runs on every frame a hero stays in range; _hasExploded keeps Explode
                        // from acting twice.
                        startFlashing();
                    }
                    if (boss != null)
                    {
                        Explode();
                    }
                }
            }
        }
    }

    void startFlashing()
    {
        runnerPlatform.spriteAnimator.Play("BombFlashing");
        _callDelayer.DelayCall(Explode, 0.15f);
    }

    public void Explode()
    {
        if (!_hasExploded)
        {
            _hasExploded = true;
            runnerPlatform.collider2D.enabled = false;
            runnerPlatform.spriteAnimator.renderer.enabled = false;
            explosion.gameObject.SetActive(true);
        }
    }
}
