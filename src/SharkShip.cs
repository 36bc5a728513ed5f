using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

/// <summary>
/// Rises, lowers the passenger with a beam and carries the heroes off, raising onBeam when the
/// heroes are pulled and onStop once it has flown away.
/// </summary>
public class SharkShip : Boss
{
	public delegate void EventDelegate();
	public event EventDelegate onBeam;
	public event EventDelegate onStop;

    public tk2dSpriteAnimator beam;
    public OctoShark octoShark;

    public FollowCam shipCam;

    private bool _leaving;

	protected override void Start()
	{
		base.Start();
		HOTween.To(transform, 2, new TweenParms().Prop("position", new Vector3(transform.position.x, 30, transform.position.z)).OnComplete(showBeam));
	}

	private void showBeam()
	{
        _gameCam.TweenToCam(shipCam, 10);
        octoShark.octoState = OctoShark.OctoState.JumpUp;

		beam.gameObject.SetActive(true);
		HOTween.To(octoShark.transform, 1, new TweenParms().Prop("position", new Vector3(transform.position.x, transform.position.y + 5.0f, octoShark.transform.position.z)).Ease(EaseType.EaseInQuad).OnComplete(beamHeroesUp));
	}

	private void beamHeroesUp()
	{
        octoShark.gameObject.SetActive(false);

		List<Hero> heroes = _level.heroes;
		if (heroes.Count > 0)
		{
			for (int i = 0; i < heroes.Count; i++)
			{
                HOTween.Kill(heroes[i].transform);
                // Runs on FixedUpdate so the pull stays in step with physics; every hero calls
                // leave when it arrives, but only the first arrival carries the ship off.
                HOTween.To(heroes[i].transform, 5, 
                    new TweenParms().Prop("position", new Vector3(transform.position.x, transform.position.y, heroes[i].transform.position.z)).Ease(EaseType.EaseInQuad).UpdateType(UpdateType.FixedUpdate).OnComplete(leave));
			}
			if (onBeam != null)
			{
				onBeam();
			}
			return;
		}

        // Reschedules itself every 5 seconds while the level lists no heroes, so the lift tween and onBeam
        // start once heroes are listed.
        new CallDelayer().DelayCall(beamHeroesUp, 5, UpdateType.Update);
	}

	private void leave()
	{
		if (_leaving)
		{
			return;
		}
		_leaving = true;
		beam.Play("StopBeam", false);
		List<Hero> heroes = _level.heroes;
		for (int i = 0; i < heroes.Count; i++)
		{
			heroes[i].gameObject.SetActive(false);
		}

		// Relative move of 30 units up from wherever the ship is now.
		HOTween.To(transform, 2, new TweenParms().Prop("position", new Vector3(0, 30, 0), true).Ease(EaseType.EaseInBack).OnComplete(stop));
	}

	private void stop()
	{
		if (onStop != null)
		{
			onStop();
		}
	}
}
