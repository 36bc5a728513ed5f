/*
 * Scripted ending: the ship sinks 25 units and tilts 20 degrees over 3.5 seconds while the camera
 * tweens to the zoom cam. Small explosions start at 0.5 seconds and the big one at 3. The hero and
 * crab attack from 4 seconds, the next level is preloaded at 8, and the level changes at 11 with
 * silent music. Attacks are stopped at that transition and again at scene end.
 */
using UnityEngine;
using Holoville.HOTween;

[RequireComponent(typeof(Level))]
public class World5Level14 : CustomLevel
{
	public FollowCam zoomCam;
	public GameObject ship;
	public ShipExplosions shipExplosions;
	public AudioClip bigExplosionSound;
	public GameObject shipBigExplosion;
	public World5Hero hero;
	public Crab crab;
	public AudioClip silenceClip;
	
	
	protected override void handleSceneStart()
	{
		base.handleSceneStart();

		// Both tweens are relative; the position moves on FixedUpdate while the rotation uses the
		// default update.
		HOTween.To(ship.transform, 3.5f, 
					new TweenParms().Prop("localPosition", new Vector3(0, -25, 0), true)
					.Ease(EaseType.EaseInQuad).UpdateType(Holoville.HOTween.UpdateType.FixedUpdate));
		HOTween.To(ship.transform, 3.5f, 
					new TweenParms().Prop("localEulerAngles", new Vector3(0, 0, -20), true)
					.Ease(EaseType.EaseInOutQuad));
		
		new CallDelayer().DelayCall(shipExplosions.Play, 0.5f);
		new CallDelayer().DelayCall(shipExplode, 3f);
		
		new CallDelayer().DelayCall(startAttacking, 4f);
		new CallDelayer().DelayCall(PreloadNextLevel, 8f);
		new CallDelayer().DelayCall(gotoNextLevel, 11);
	
		_gameCam.TweenToCam(zoomCam, 2.5f);
	}
	
	protected override void handleSceneEnd()
	{
		base.handleSceneEnd();
		stopAttacking();
	}
	
	void shipExplode()
	{
		shipExplosions.Stop();
		_gameCam.shakeChannels[GameCam.SHAKECHANNEL_EXPLOSION].FadeOut(3, 1, 0, false);
		_soundManager.PlaySoundEffect(bigExplosionSound);
		shipBigExplosion.SetActive(true);
	}
	
	void startAttacking()
	{
		hero.StartAttacking();
		crab.StartAttacking();
	}
	
	void stopAttacking()
	{
		hero.StopAttacking();
		crab.StopAttacking();
	}
	
	void gotoNextLevel()
	{
		GotoNextLevel(SceneManager.TransitionEffect.BlackDelay);
		_musicManager.PlayMusicClip(silenceClip, true);
		stopAttacking();
	}
}
