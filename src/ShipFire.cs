using Holoville.HOTween.Core;
using UnityEngine;

[RequireComponent(typeof(tk2dSpriteAnimator))]
public class ShipFire : Boss
{
	public GameObject beam;
	public GameObject flash;
	public AudioClip beamWarnClip;
	public AudioClip beamStartClip;
	public AudioClip beamFireClip;

	public const float FLASH_TIME = 0.05f;

    public ParticleSystem beamParticles;

	public Danger danger;

    public LayerMask solidGround;

	private tk2dSpriteAnimator _animator;
	private tk2dSpriteAnimator _beamAnimator;

	private CallDelayer _callDelayer;

	private bool _isFiring;

	protected override void Awake()
	{
		base.Awake();
		_animator = GetComponent<tk2dSpriteAnimator>();
		// Assigned instead of added, replacing any other handler on this animator.
		_animator.AnimationEventTriggered = onAnimationEvent;
		_beamAnimator = beam.GetComponent<tk2dSpriteAnimator>();
		_callDelayer = new CallDelayer();
		_beamAnimator.AnimationCompleted = onBeamAnimationCompletedEvent;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		_callDelayer.Cancel();
	}

	protected override void Start()
	{
		base.Start();
		beam.renderer.enabled = false;
		danger.collider2D.enabled = false;
	}

    protected override void Update()
    {
        base.Update();

        if (_isFiring)
        {
            // Beam points along the danger's local down (z angle minus 90 degrees).
            Ray2D ray = new Ray2D(danger.transform.position,
                                  MathLap.AngleInDegreesToRotationVec2(danger.transform.rotation.eulerAngles.z - 90));

            RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction, Mathf.Infinity, solidGround);
			Debug.DrawRay(ray.origin, ray.direction, Color.black, 1f);
            // Puts the impact particles where the beam hits solid ground; with no hit they stay
            // where they were.
            if (hit.collider != null)
            {
				Debug.DrawLine(ray.origin, hit.point, Color.green);
                beamParticles.transform.position = new Vector3(hit.point.x, hit.point.y, beamParticles.transform.position.z);
            }
        }
    }

	/// <summary>
	/// The fire clip drives timing: a "Warn" frame plays the warning sound and a "ShowBeam" frame
	/// turns the beam on.
	/// </summary>
	private void onAnimationEvent(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frame)
	{
		string info = clip.frames[frame].eventInfo;
		if (info == "Warn")
		{
			warn();
		}
		else if (info == "ShowBeam")
		{
			showBeam(true);
		}
	}

	public void Fire()
	{
		_animator.Play(false);
	}

	private void warn()
	{
		if (beamWarnClip != null)
		{
			_soundManager.PlaySoundEffect(beamWarnClip);
		}
	}

	/// <summary>
	/// Sets render, hit area, shake, particles and flash together; the beam animation ending calls
	/// this with false.
	/// </summary>
	private void showBeam(bool show = true)
	{
        beam.renderer.enabled = show;
		danger.collider2D.enabled = show;

		if (show)
		{
            _gameCam.shakeChannels[GameCam.SHAKECHANNEL_CINEMATIC].Play(0.5f, 0, 0);
            _beamAnimator.Play(false);
            beamParticles.Play();

			if (beamStartClip != null)
			{
				_soundManager.PlaySoundEffect(beamStartClip);
			}
			if (beamFireClip != null)
			{
				_soundManager.PlaySoundEffect(beamFireClip);
			}
		}
		else
		{
            _gameCam.shakeChannels[GameCam.SHAKECHANNEL_CINEMATIC].Stop();
			_beamAnimator.Stop();
            beamParticles.Stop();
		}

		showFlash(show);
		_isFiring = show;
	}

	private void showFlash(bool show = true)
	{
		flash.renderer.enabled = show;
		if (show)
		{
			// Flash lasts 0.05 seconds per beam start.
			_callDelayer.DelayCall(hideFlash, FLASH_TIME);
		}
	}

	private void hideFlash()
	{
		showFlash(false);
	}

	private void onBeamAnimationCompletedEvent(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		showBeam(false);
	}

	public void Stop()
	{
		_animator.Stop();
		_animator.enabled = false;
		// Deactivated before showBeam(false) runs, so the cleanup still runs on an inactive
		// object.
		gameObject.SetActive(false);
		showBeam(false);
	}
}
