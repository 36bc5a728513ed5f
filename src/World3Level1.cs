/*
 * When any collider first touches the car trigger, the car is tweened to x 7.25 and a bumper
 * trigger is subscribed. Each hero the bumper hits is thrown out of the level, and its player is
 * moved onto an inactive hero taken from one of two entrance points, together with a deactivated
 * TimeBurst. A conversion that finds an empty hero at the main shot guy point sets _carActivated.
 * That flag later lets the car door animation play, and the animation's "Complete" event spawns
 * heroes there. The bumper handler is removed 0.25 seconds after the car tween ends, so
 * conversions only happen while the car moves and shortly after.
 */
using UnityEngine;
using Holoville.HOTween;

[RequireComponent(typeof(Level))]
public class World3Level1 : CustomLevel
{
	public ColliderTrigger carColliderTrigger;
	public ColliderTrigger carBumperColliderTrigger;
	public ColliderTrigger enterHoleColliderTrigger;
	
	public EntranceExitPoint initialEntranceExitPoint;
	public EntranceExitPoint shotguyEntrancePoint;
	public EntranceExitPoint otherShotguysEntrancePoint;
	
	public tk2dSpriteAnimator car;
	public ConsistantClaw consistantShark;
	
	public AudioClip kickAudioClip;
	public AudioClip shutUpAudioClip;
	
	public GameObject shotGunFans;
	
	/// <summary>
	/// Set only when a bumper hit finds an empty hero at shotguyEntrancePoint; if that never
	/// happens, the door animation never plays and no heroes spawn at that point.
	/// </summary>
	bool _carActivated = false;
	
	/// <summary>
	/// Players already moved onto a shot guy, so a later bumper hit on the same player's hero is
	/// ignored after it has been reparented.
	/// </summary>
	System.Collections.Generic.List<Player> _convertedPlayers = new System.Collections.Generic.List<Player>();

	protected override void handleSceneStart()
	{
		base.handleSceneStart();
		carColliderTrigger.onFirstTrigger += new ColliderTrigger.FirstTriggerDelegate(handleOnCarTrigger);
	}
	
	void handleOnCarTrigger(Collider2D otherCollider)
	{
		moveCar();
	}
	
	void moveCar()
	{
		consistantShark.Stop();
		_soundManager.PlaySoundEffect(shutUpAudioClip);
		_musicManager.PlayMusicClip(musicClip);
		// Subscribed here rather than at scene start, so the bumper reacts only once the car has
		// started moving.
		carBumperColliderTrigger.onFirstTrigger += new ColliderTrigger.FirstTriggerDelegate(handleOnCarBumperFirstTrigger);
		// Only x is tweened, to 7.25, over 0.25 seconds; y and z keep the car's current values.
		HOTween.To(car.transform, 0.25f, new TweenParms().Prop("position", new Vector3(7.25f, car.transform.position.y, car.transform.position.z)).Ease(EaseType.EaseInQuad).OnComplete(onCarComplete));
	}
	
	void handleOnCarBumperFirstTrigger(Collider2D otherCollider)
	{
		shotGunFans.gameObject.SetActive(true);
		_level.gameCam.shakeChannels[GameCam.SHAKECHANNEL_CINEMATIC].FadeOut(0.3f, 0.3f, 0, false);
		_soundManager.PlaySoundEffect(kickAudioClip);
		Hero hero = otherCollider.gameObject.GetComponent<Hero>();
		// Non-hero colliders still get the fans, shake and kick sound above, because those steps
		// come before this check; only the conversion is skipped.
		if(hero == null)
		{
			carBumperColliderTrigger.ResetFirst();
			return;
		}
		// Carried by the bumper from here on; this runs before the duplicate check, so an already
		// converted hero is still reparented.
		hero.transform.parent = carBumperColliderTrigger.gameObject.transform;
		
		if(_convertedPlayers.Contains(hero.player))
		{
			carBumperColliderTrigger.ResetFirst();
			return;
		}
		_convertedPlayers.Add(hero.player);
		
		// A new follow point is created for every conversion; its starting active state comes from
		// the entrance point's setting, and it is handed to the TimeBurst.
		CamFollowPoint followOthers = _level.AddCamFollowPoint(null, otherShotguysEntrancePoint.transform);
		followOthers.isActive = otherShotguysEntrancePoint.camFollowPointFromStart;
		
		// The main shot guy point is preferred; the other point is used only when the main point
		// returns no empty hero.
		Hero generic1 = shotguyEntrancePoint.RemoveEmptyHero();
		if(generic1 != null)
		{
			_carActivated = true;
			
			// Once the main point has taken a player, the initial entrance point switches to the
			// ShotGuy hero type.
			initialEntranceExitPoint.heroType = Hero.HeroType.ShotGuy;
			shotguyEntrancePoint.AddPlayer(hero.player);
			generic1.player = hero.player;
			Hero shotguy = generic1;
			generic1.gameObject.SetActive(false);
			
			TimeBurst tb = GameObjectExt.Instantiate(Resources.Load("Items/TimeBurst") as GameObject, new object[] { shotguyEntrancePoint.timeBurstEnabled, followOthers, shotguy, _level }).GetComponent<TimeBurst>();
			generic1.transform.parent = _level.transform;
			tb.transform.position = shotguyEntrancePoint.transform.position;
			tb.transform.parent = shotguyEntrancePoint.transform.parent;
			tb.gameObject.SetActive(false);
			tb.gameObject.name = "SHOT GUY SPAWN POINT";
			// The player now refers to the hidden shot guy, so the hero thrown out below is no
			// longer that player's hero.
			if(shotguy.player != null)
				shotguy.player.hero = shotguy;
		}
		else
		{
			Hero generic2 = otherShotguysEntrancePoint.RemoveEmptyHero();
			if(generic2 != null)
			{
				otherShotguysEntrancePoint.AddPlayer(hero.player);
				generic2.player = hero.player;
				Hero shotguy = generic2;
				generic2.gameObject.SetActive(false);
				generic2.transform.parent = _level.transform;
				
				TimeBurst tb = GameObjectExt.Instantiate(Resources.Load("Items/TimeBurst") as GameObject, new object[] { otherShotguysEntrancePoint.timeBurstEnabled, followOthers, shotguy, _level }).GetComponent<TimeBurst>();
				tb.transform.position = otherShotguysEntrancePoint.transform.position;
				tb.transform.parent = otherShotguysEntrancePoint.transform.parent;
				tb.gameObject.SetActive(false);
				tb.gameObject.name = "OTHER SHOT GUY SPAWN POINT";
				
				// Unlike the main branch, this one spawns heroes at once (argument 4); the main
				// point waits for the car door animation event.
				_level.SpawnHeroes(otherShotguysEntrancePoint, 4);
				if(shotguy.player != null)
					shotguy.player.hero = shotguy;
			}
		}
		// Launch velocity is random per hit, e.g. (6, 10) lies within the x 5–7 and y 9–11 ranges.
		hero.FallOutLevel(new Vector2(Random.Range(5f, 7f), Random.Range(9f, 11f)));
		carBumperColliderTrigger.ResetFirst();
		
	}
	
	void onCarComplete()
	{
		// The bumper handler is removed 0.25 seconds after the car stops, and the door opens 0.5
		// seconds after.
		new CallDelayer().DelayCall(removeCarBumperTrigger, 0.25f);
		new CallDelayer().DelayCall(playCarDoorOpenAnimation, 0.5f);
	}
	
	void playCarDoorOpenAnimation()
	{
		if(_carActivated)
		{
			car.AnimationEventTriggered += new System.Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int>(handleOnCarAnimationEventTriggered);
			car.Play(false);
		}
	}
	
	void removeCarBumperTrigger()
	{
		carBumperColliderTrigger.onFirstTrigger -= handleOnCarBumperFirstTrigger;	
	}

	void handleOnCarAnimationEventTriggered (tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frame)
	{
		// Case-insensitive match, so a frame event of "complete" also triggers the spawn.
		if(string.Compare("Complete", clip.frames[frame].eventInfo, System.StringComparison.OrdinalIgnoreCase) == 0)
		{
			_level.SpawnHeroes(shotguyEntrancePoint, 0);
			
			// The controls indicator is scheduled once, one second later, if at least one joined
			// player uses a joystick; the break stops further scheduling.
			for(int i = 0; i < _playerManager.joinedPlayers.Count; i++)
			{
				Player player = _playerManager.joinedPlayers[i];
				if(player.controller != null && player.controller.controllerType == Controller.ControllerType.Joystick)
				{
					new CallDelayer().DelayCall(showControlsIndicator, 1);
					break;
				}
			}
		}
	}
	
}
