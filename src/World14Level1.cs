using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The runner level: the heroes run in place while the pooled platform tiles scroll left at speed,
/// which grows up to maxSpeed from the scene start. Each floor is a row of tiles; a tile that
/// leaves on the left, or that the boss has eaten, is reset and put at the front of its row with a
/// new special (snowman, booster or bomb), sometimes one tile further on to leave a gap.
/// </summary>
[RequireComponent(typeof(Level))]
public class World14Level1 : CustomLevel
{
	/// <summary>
	/// The tiles; all the RunnerPlatforms under the level when left empty.
	/// </summary>
	public RunnerPlatform[] platforms = new RunnerPlatform[0];
	/// <summary>
	/// Tile type by floor number; floors past the end take the last one.
	/// </summary>
	public RunnerPlatform.PlatformType[] floorPlatformTypes = new RunnerPlatform.PlatformType[] {
		RunnerPlatform.PlatformType.Rocks,
		RunnerPlatform.PlatformType.Grass,
		RunnerPlatform.PlatformType.Cloud
	};
	public float platformWidth = 2f;
	/// <summary>
	/// Tiles whose centre passes left of this x go back to the front.
	/// </summary>
	public float recycleX = -20f;
	public float startSpeed = 8f;
	public float maxSpeed = 27f;
	public float minSpeed = 4f;
	/// <summary>
	/// Speed gained per second.
	/// </summary>
	public float acceleration = 0.5f;
	public float gapChance = 0.1f;
	public float snowManChance = 0.08f;
	public float boosterChance = 0.05f;
	public float bombChance = 0.05f;
	/// <summary>
	/// Optional; its lines show more as the speed grows.
	/// </summary>
	public SpeedLines speedLines;

	private const float SLOW_MOTION_TIME_SCALE = 0.3f;
	private const float SLOW_MOTION_DURATION = 0.5f;

	private GameManager _gameManager;
	private float _speed;
	private int _currentFloor;
	private bool _isRunning;
	private float _slowMotionTimeLeft;

	public float speed
	{
		get { return _speed; }
	}

	/// <summary>
	/// The floor of the tile under the highest hero, kept while that hero is in the air.
	/// </summary>
	public int currentFloor
	{
		get { return _currentFloor; }
	}

	protected override void Awake()
	{
		base.Awake();
		_gameManager = ObjectPool.gameManager;

		if (platforms.Length == 0)
		{
			platforms = GetComponentsInChildren<RunnerPlatform>();
		}
		for (int i = 0; i < platforms.Length; i++)
		{
			RunnerPlatform platform = platforms[i];
			platform.world14Level1 = this;
			platform.Reset(this);
			platform.platformType = getPlatformType(platform.floor);
			platform.platformSpecial = RunnerPlatform.PlatformSpecial.None;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		stopSlowMotion();
	}

	protected override void handleSceneStart()
	{
		base.handleSceneStart();
		_speed = startSpeed;
		_isRunning = true;
	}

	protected override void handleSceneEnd()
	{
		base.handleSceneEnd();
		_isRunning = false;
		stopSlowMotion();
	}

	/// <summary>
	/// Takes the given part off the speed (0.5 halves it), never below minSpeed. With slowMotion the
	/// game also runs slowed down for a moment.
	/// </summary>
	public void SpeedDown(bool slowMotion, float amount)
	{
		_speed = Mathf.Max(minSpeed, _speed * (1f - amount));

		if (slowMotion)
		{
			_gameManager.gameplayTimeScale = SLOW_MOTION_TIME_SCALE;
			_slowMotionTimeLeft = SLOW_MOTION_DURATION;
		}
	}

	protected override void Update()
	{
		base.Update();

		if (!_isRunning)
		{
			return;
		}

		if (_slowMotionTimeLeft > 0)
		{
			_slowMotionTimeLeft = Mathf.Max(0, _slowMotionTimeLeft - Time.unscaledDeltaTime);
			if (_slowMotionTimeLeft == 0)
			{
				_gameManager.gameplayTimeScale = 1;
			}
		}

		_speed = Mathf.MoveTowards(_speed, maxSpeed, acceleration * Time.deltaTime);

		Vector3 move = new Vector3(-_speed * Time.deltaTime, 0, 0);
		for (int i = 0; i < platforms.Length; i++)
		{
			platforms[i].transform.position += move;
		}
		for (int i = 0; i < platforms.Length; i++)
		{
			RunnerPlatform platform = platforms[i];
			if (platform.wantsToBeDestroyed || platform.transform.position.x < recycleX)
			{
				recyclePlatform(platform);
			}
		}

		updateCurrentFloor();

		if (speedLines != null)
		{
			speedLines.alpha = _speed / maxSpeed;
		}
	}

	private void stopSlowMotion()
	{
		if (_slowMotionTimeLeft > 0)
		{
			_slowMotionTimeLeft = 0;
			_gameManager.gameplayTimeScale = 1;
		}
	}

	private void recyclePlatform(RunnerPlatform platform)
	{
		float frontX = float.MinValue;
		for (int i = 0; i < platforms.Length; i++)
		{
			if (platforms[i] != platform && platforms[i].floor == platform.floor)
			{
				frontX = Mathf.Max(frontX, platforms[i].transform.position.x);
			}
		}
		if (frontX == float.MinValue)
		{
			frontX = platform.transform.position.x;
		}

		float x = frontX + platformWidth;
		if (Random.value < gapChance)
		{
			x += platformWidth;
		}

		platform.Reset(this);
		RunnerPlatform.PlatformType platformType = getPlatformType(platform.floor);
		platform.platformType = platformType;
		platform.platformSpecial = getRandomSpecial(platformType);
		platform.transform.position = new Vector3(x, platform.transform.position.y, platform.transform.position.z);
	}

	private RunnerPlatform.PlatformType getPlatformType(int floor)
	{
		if (floorPlatformTypes.Length == 0)
		{
			return RunnerPlatform.PlatformType.Grass;
		}
		return floorPlatformTypes[Mathf.Clamp(floor, 0, floorPlatformTypes.Length - 1)];
	}

	/// <summary>
	/// Clouds carry no snowman or booster.
	/// </summary>
	private RunnerPlatform.PlatformSpecial getRandomSpecial(RunnerPlatform.PlatformType platformType)
	{
		float value = Random.value;
		if (value < bombChance)
		{
			return RunnerPlatform.PlatformSpecial.Bomb;
		}
		if (platformType != RunnerPlatform.PlatformType.Cloud)
		{
			value -= bombChance;
			if (value < snowManChance)
			{
				return RunnerPlatform.PlatformSpecial.SnowMan;
			}
			value -= snowManChance;
			if (value < boosterChance)
			{
				return RunnerPlatform.PlatformSpecial.Booster;
			}
		}
		return RunnerPlatform.PlatformSpecial.None;
	}

	private void updateCurrentFloor()
	{
		Hero highestHero = null;
		List<Hero> heroes = _level.heroes;
		for (int i = 0; i < heroes.Count; i++)
		{
			if (heroes[i].gameObject.activeSelf &&
			    (highestHero == null || heroes[i].transform.position.y > highestHero.transform.position.y))
			{
				highestHero = heroes[i];
			}
		}
		if (highestHero == null)
		{
			return;
		}

		Vector3 heroPosition = highestHero.transform.position;
		RunnerPlatform platformBelow = null;
		for (int i = 0; i < platforms.Length; i++)
		{
			Vector3 platformPosition = platforms[i].transform.position;
			if (Mathf.Abs(platformPosition.x - heroPosition.x) <= platformWidth * 0.5f &&
			    platformPosition.y <= heroPosition.y &&
			    (platformBelow == null || platformPosition.y > platformBelow.transform.position.y))
			{
				platformBelow = platforms[i];
			}
		}
		if (platformBelow != null)
		{
			_currentFloor = platformBelow.floor;
		}
	}
}
