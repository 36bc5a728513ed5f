using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

public class Ship : Boss
{
	public delegate void KilledDelegate();
	public event KilledDelegate onKilled;

    public ShipFire shipFire;
    public ShipBody shipBody;

	public ShipBooster[] boosters;

    public tk2dSpriteAnimator eye;

    public ShipExplosions shipExplosions;

	public GameObject bigExplosion;

	public GameObject shipettePrefab;
	public Transform shipetteSpawnPoint;

	public AudioClip shippetteLaunchSound;
	public AudioClip explosion;

	private int _activeBoostersCount;
	private bool _isAttacking;
	public bool _isKilled;

	public tk2dSprite[] goBlackSprites;

	protected override void Start()
	{
		base.Start();
		// Starts at the booster count; the thresholds below assume three boosters.
		_activeBoostersCount = boosters.Length;
		for (int i = 0; i < boosters.Length; i++)
		{
			boosters[i].onKilled += handleOnBoosterKilled;
		}
	}

	protected override void Update()
	{
		base.Update();
		// Until attacking starts, boosters are reset every frame, so they cannot be destroyed
		// before the fight begins.
		if (!_isAttacking && !_isKilled)
		{
			for (int i = 0; i < boosters.Length; i++)
			{
				boosters[i].Reset();
			}
		}
	}

	private void handleOnBoosterKilled()
	{
		_activeBoostersCount--;
		// Each lost booster makes the body swing harder; reaching zero kills the ship, and any
		// further decrement matches no branch.
		if (_activeBoostersCount == 2)
		{
			// move rotation and wobbling towards 0.5, 10
			shipBody.SetAmount(0.5f, 10);
		}
		else if (_activeBoostersCount == 1)
		{
			// move rotation and wobbling towards 1.5, 25
			shipBody.SetAmount(1.5f, 25);
			// show eye
			eye.Play(false);
		}
		else if (_activeBoostersCount == 0)
		{
			// show lots of explosions
			shipExplosions.Play();
			// stop rotating and wobbling
			shipBody.StopMoving();
			// stop firing
			shipFire.Stop();
			// no longer kill on hit
            _isKilled = true;
			// Turns off the body's hits while it falls, so the dead ship no longer harms heroes.
			shipBody.gameObject.collider2D.enabled = false;

			// fall off screen
            HOTween.To(transform, 4, new TweenParms().Prop("position", new Vector3(0, -30, 0), true).Ease(EaseType.EaseInBack).OnComplete(fallDownComplete));

            
            // darken over 2 seconds
            for (int i = 0; i < goBlackSprites.Length; i++)
            {
                HOTween.To(goBlackSprites[i], 2, new TweenParms().Prop("color", new Color(0.5f, 0.5f, 0.5f, 1.0f)));
            }
		}
	}

	private void fallDownComplete()
	{
		// stop explosions
		shipExplosions.Stop();
		// stop firing
		shipFire.Stop();
		_isAttacking = false;

		// show big explosion
		bigExplosion.SetActive(true);
        _soundManager.PlaySoundEffect(explosion);

        // The shake fades out over about the same 4 seconds the delay below waits before onKilled.
        _gameCam.shakeChannels[GameCam.SHAKECHANNEL_EXPLOSION].FadeOut(3, 1);
		// after 4 seconds report the ship as killed
        new CallDelayer().DelayCall(destroy, 4, UpdateType.Update);
	}

	private void destroy()
	{
		if (onKilled != null)
		{
			onKilled();
		}
	}

	public void StartAttacking()
	{
		_isAttacking = true;
		fire();
	}

	private void fire()
	{
		// Each cycle lasts 12 seconds: the beam build-up, three shipettes at 6, 6.5 and 7 seconds,
		// then the next cycle; once killed, no new cycle is scheduled.
		if (_isAttacking && !_isKilled)
		{
			// first build up
			shipFire.Fire();
			// in 6 seconds launch shippette
            new CallDelayer().DelayCall(fireShippette, 6, UpdateType.Update);
			// again 0.5 seconds later
            new CallDelayer().DelayCall(fireShippette, 6.5f, UpdateType.Update);
            new CallDelayer().DelayCall(fireShippette, 7, UpdateType.Update);

			// in 12 seconds fire again
            new CallDelayer().DelayCall(fire, 6 + 6, UpdateType.Update);
		}
	}

	private void fireShippette()
	{
		if (_isAttacking && !_isKilled)
		{
			_soundManager.PlaySoundEffect(shippetteLaunchSound);
			GameObject go = (GameObject)Instantiate(shipettePrefab, shipetteSpawnPoint.position, Quaternion.identity);
			// Spawned under the spawn point so the drone follows the ship until its launch move
			// ends and it reparents itself.
			go.transform.parent = shipetteSpawnPoint;
		}
	}
}
