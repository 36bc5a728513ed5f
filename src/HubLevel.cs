using UnityEngine;
using Holoville.HOTween;

[RequireComponent(typeof(Level))]
public class HubLevel : CustomLevel
{
	private enum Side
	{
		None,
		Left,
		Right,
	}

	public enum StartPosition
	{
		Unknown,
		InsideHouse1,
		OutsideHouse1,
		InsideHouse2,
		OutsideHouse2,
	}

	public StartPosition startPosition = StartPosition.Unknown;

	public Renderer fullScreenQuadRenderer;
	public FollowCam followCam;

	public FollowCam house1Cam;
	public GameObject house1Inside;
	public GameObject house1Outside;
	public string moviePath1;
	public Material smashInMaterial1;
	public AudioClip movieAudio1;
	public EntranceExitPoint inside1EntrancePoint;
	public EntranceExitPoint othersInside1EntrancePoint;
	public EntranceExitPoint outside1EntrancePoint;

	public FollowCam house2Cam;
	public GameObject house2Inside;
	public GameObject house2Outside;
	public string moviePath2;
	public AudioClip movieAudio2;
	public Material smashInMaterial2;
	public EntranceExitPoint inside2EntrancePoint;
	public EntranceExitPoint othersInside2EntrancePoint;
	public EntranceExitPoint outside2EntrancePoint;

	public EntranceExitPoint[] worldEntrancePoints;

	public AudioClip silenceMusic;
	public AudioClip slowMainTheme;

	public CamBounds[] leftCamBounds;
	public CamBounds[] rightCamBounds;

	public Renderer skyQuadRenderer;
	public Color skyDayColor;
	public Color skyNightColor;

	public Renderer darkOverlayBackground;
	public Color overlayDayColor;
	public Color overlayNightColor;

	public Collider2D border;
	public GameObject arrows;

	public EntranceExitPoint[] openBorderOnExitPortals;

	private Side _side;

	protected override void Awake()
	{
		base.Awake();
		
		_playerManager.onPlayerJoin += handlePlayersChanged;
		_playerManager.onPlayerLeave += handlePlayersChanged;
		_playerManager.onPlayerUserSwitch += handlePlayersChanged;
		_playerManager.onPlayerUserProgressUpdated += handlePlayersChanged;

		// Previous level names are read as a two-digit world, one separator character, then a
		// three-digit level; a name shorter than six characters makes Substring throw.
		if (_sceneManager.previousLevelName != null && _sceneManager.previousLevelName.Length > 0)
		{
			int worldNum = -1;
			int levelNum = -1;
			if (int.TryParse(_sceneManager.previousLevelName.Substring(0, 2), out worldNum) &&
			    int.TryParse(_sceneManager.previousLevelName.Substring(3, 3), out levelNum))
			{
				if (worldNum >= 0 && levelNum >= 0)
				{
					// World numbers start at 1, so world n uses worldEntrancePoints[n-1]; world 0
					// or too large leaves the entrance points alone.
					if (worldNum > 0 && worldNum <= worldEntrancePoints.Length)
					{
						EntranceExitPoint worldEntranceExitPoint = worldEntrancePoints[worldNum-1];
						if (worldEntranceExitPoint.isUnlocked)
						{
							float x = worldEntranceExitPoint.transform.position.x;
							// Heroes returning from a world start 1.5 units below that world's
							// portal, outside either house.
							float y = worldEntranceExitPoint.transform.position.y - 1.5f;
							outside1EntrancePoint.transform.position = new Vector3(x, y, outside1EntrancePoint.transform.position.z);
							outside2EntrancePoint.transform.position = new Vector3(x, y, outside2EntrancePoint.transform.position.z);
						}
					}
				}
			}
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		_playerManager.onPlayerJoin -= handlePlayersChanged;
		_playerManager.onPlayerLeave -= handlePlayersChanged;
		_playerManager.onPlayerUserSwitch -= handlePlayersChanged;
		_playerManager.onPlayerUserProgressUpdated -= handlePlayersChanged;
	}

	protected override void Update()
	{
		base.Update();

		//check camera bounds to see if the side has changed
		bool isCenterLeft = false;
		// Any matching bounds sets the side; if the camera is in both, left wins and day is shown.
		foreach (CamBounds camBounds in leftCamBounds)
		{
			if (camBounds.bounds.Contains((Vector2)followCam.transform.position))
			{
				isCenterLeft = true;
			}
		}

		bool isCenterRight = false;
		foreach (CamBounds camBounds in rightCamBounds)
		{
			if (camBounds.bounds.Contains((Vector2)followCam.transform.position))
			{
				isCenterRight = true;
			}
		}

		// Tweens run only when the side changes, not every frame.
		if (_side != Side.Left && isCenterLeft)
		{
			_side = Side.Left;
			showDay();
		}
		else if (_side != Side.Right && isCenterRight)
		{
			_side = Side.Right;
			showNight();
		}
	}
	
	protected override void handleSceneStart()
	{
		// Special safe spots are used inside the houses; outside starts switch to Default.
		setSafeSpotGroup(SafeSpotsGenerator.SafeSpotData.SafeSpotGroup.Special);

		// Must run before the border check and branches below, which depend on startPosition.
		determineStartPosition();

		border.enabled = borderEnabled();
		// Arrows are shown only while the border is open.
		arrows.SetActive(!border.enabled);

		if (startPosition == StartPosition.InsideHouse1)
		{
			playSilence();
			_gameCam.CutToCam(house1Cam);
			fullScreenQuadRenderer.material = smashInMaterial1;
			if (skipVideoPressed)
			{
				HideVideo(0);
				SpawnHeroes(inside1EntrancePoint, 0f);
				SpawnHeroes(othersInside1EntrancePoint, 0f);
			}
			else
			{
				PlayVideo(moviePath1, movieAudio1, true);
			}
		}

		if (startPosition == StartPosition.OutsideHouse1)
		{
			setSafeSpotGroup(SafeSpotsGenerator.SafeSpotData.SafeSpotGroup.Default);
			// The flag keeps music going across a level change; it is cleared so it lasts one
			// load.
			if (!_carryOverLevelData.ContainsParameter("DoNotResetMusic"))
			{
				playMusic();
			}
			else
			{
				_carryOverLevelData.ClearParameter("DoNotResetMusic");
			}
			house1Inside.gameObject.SetActive(false);
			house1Outside.gameObject.SetActive(true);
			house2Inside.gameObject.SetActive(false);
			house2Outside.gameObject.SetActive(true);
			restoreGameCamCullingMask();
			_gameCam.CutToCam(followCam);
		}

		if (startPosition == StartPosition.InsideHouse2)
		{
			playSilence();
			_gameCam.CutToCam(house2Cam);
			fullScreenQuadRenderer.material = smashInMaterial2;
			if (skipVideoPressed)
			{
				HideVideo(0);
				SpawnHeroes(inside2EntrancePoint, 0f);
				SpawnHeroes(othersInside2EntrancePoint, 0f);
			}
			else
			{
				PlayVideo(moviePath2, movieAudio2, true);
			}
		}

		if (startPosition == StartPosition.OutsideHouse2)
		{
			setSafeSpotGroup(SafeSpotsGenerator.SafeSpotData.SafeSpotGroup.Default);
			if (!_carryOverLevelData.ContainsParameter("DoNotResetMusic"))
			{
				playMusic();
			}
			else
			{
				_carryOverLevelData.ClearParameter("DoNotResetMusic");
			}
			house1Inside.gameObject.SetActive(false);
			house1Outside.gameObject.SetActive(true);
			house2Inside.gameObject.SetActive(false);
			house2Outside.gameObject.SetActive(true);
			restoreGameCamCullingMask();
			_gameCam.CutToCam(followCam);
		}
	}

	private void playSilence()
	{
		_musicManager.Unlock();
		_musicManager.PlayMusicClip(silenceMusic);
	}

	private void playMusic()
	{
		_musicManager.Unlock();
		_musicManager.PlayMusicClip(slowMainTheme);
	}

	/// <summary>
	/// The border stays closed until any listed exit portal is unlocked.
	/// </summary>
	private bool borderEnabled()
	{
		bool enabled = true;

		for (int i = 0; i < openBorderOnExitPortals.Length; i++)
		{
			if (openBorderOnExitPortals[i].isUnlocked)
			{
				enabled = false;
				break;
			}
		}

		return enabled;
	}

	private void handlePlayersChanged(Player player)
	{
		// Only closes-to-open are applied; once open the border is not closed again by player
		// changes.
		if (border.enabled)
		{
			border.enabled = borderEnabled();
			arrows.SetActive(!border.enabled);
		}
	}

	protected override void handlePlayVideo()
	{
		if (startPosition == StartPosition.InsideHouse1)
		{
			// Shake, hide and spawn times are frame counts within the video; heroes spawn one
			// frame before it hides.
			ShakeCam(0.6f, 56);
			ShakeCam(0.6f, 85);
			ShakeCam(0.3f, 287);
			ShakeCam(0.2f, 319);
			HideVideo(384);
			SpawnHeroes(inside1EntrancePoint, 383);
			SpawnHeroes(othersInside1EntrancePoint, 383);
		}
		else if (startPosition == StartPosition.InsideHouse2)
		{
			ShakeCam(0.2f, 90);
			ShakeCam(0.6f, 469);
			HideVideo(815);
			SpawnHeroes(inside2EntrancePoint, 815);
			SpawnHeroes(othersInside2EntrancePoint, 815);
		}
	}

	protected override void handleSkipVideo()
	{
		SkipVideo();
	}

	protected override void handleHeroSpawned(Hero hero)
	{
		base.handleHeroSpawned(hero);

		if (startPosition == StartPosition.InsideHouse1 ||
			startPosition == StartPosition.InsideHouse2)
		{
			hero.showGroundParticles = false;
		}
	}

	protected override void onHeroesLeftHouse()
	{
		setSafeSpotGroup(SafeSpotsGenerator.SafeSpotData.SafeSpotGroup.Default);
		playMusic();

		_carryOverLevelData.ClearParameter("HubStartDisk1Intro");
		// PlayMusic is a separate method from playMusic.
		_carryOverLevelData.ClearParameter("HubStartDisk1Intro");
		PlayMusic();
		SetHeroesOutside();
		house1Inside.gameObject.SetActive(false);
		house1Outside.gameObject.SetActive(true);
		house2Inside.gameObject.SetActive(false);
		house2Outside.gameObject.SetActive(true);
		restoreGameCamCullingMask();
		_gameCam.TweenToCam(followCam, 0.5f, EaseType.EaseOutQuad);
	}

	public override int GetEntrancePointGroupNum()
	{
		// May be called before handleSceneStart; determineStartPosition only decides once, while
		// startPosition is Unknown.
		determineStartPosition();
		
		// Group 0 is used only while the start position is still Unknown.
		int entrancePointGroupNum = 0;
		if (startPosition == StartPosition.InsideHouse1)
		{
			entrancePointGroupNum = 1;
		}
		if (startPosition == StartPosition.OutsideHouse1)
		{
			entrancePointGroupNum = 2;
		}
		if (startPosition == StartPosition.InsideHouse2)
		{
			entrancePointGroupNum = 3;
		}
		if (startPosition == StartPosition.OutsideHouse2)
		{
			entrancePointGroupNum = 4;
		}
		
		return entrancePointGroupNum;
	}

	private void determineStartPosition()
	{
		if (startPosition == StartPosition.Unknown)
		{
			if (_carryOverLevelData.ContainsParameter("HubStartDisk1Intro"))
			{
				startPosition = StartPosition.InsideHouse1;
				// Each start flag is cleared once read so a later hub load does not replay the
				// intro.
				_carryOverLevelData.ClearParameter("HubStartDisk1Intro");
			}
			else if (_carryOverLevelData.ContainsParameter("HubStartDisk2Intro"))
			{
				startPosition = StartPosition.InsideHouse2;
				_carryOverLevelData.ClearParameter("HubStartDisk2Intro");
			}
			else
			{
				bool isIntro = false;
				if (_carryOverLevelData.ContainsParameter("HubStartDiskIntro"))
				{
					_carryOverLevelData.ClearParameter("HubStartDiskIntro");
					isIntro = true;
				}

				//Determine default start position based on which point they're starting at (house 1 or house 2)
				if (borderEnabled())
				{
					startPosition = isIntro ? StartPosition.InsideHouse1 : StartPosition.OutsideHouse1;
				}
				else
				{
					startPosition = isIntro ? StartPosition.InsideHouse2 : StartPosition.OutsideHouse2;
				}
			}
		}
	}

	private void showDay()
	{
		// These tweens change the shared materials, so every renderer using them changes too.
		HOTween.To(skyQuadRenderer.sharedMaterial, 0.5f, new TweenParms().Prop("color", skyDayColor));
		HOTween.To(darkOverlayBackground.sharedMaterial, 0.5f, new TweenParms().Prop("color", overlayDayColor));
	}

	private void showNight()
	{
		HOTween.To(skyQuadRenderer.sharedMaterial, 0.5f, new TweenParms().Prop("color", skyNightColor));
		HOTween.To(darkOverlayBackground.sharedMaterial, 0.5f, new TweenParms().Prop("color", overlayNightColor));
	}
}
