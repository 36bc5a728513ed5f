/*
 * Holds the settings of a level entrance or exit point and keeps arrays of the players and spare
 * heroes assigned to it. levelIndexToLoad maps the LevelToLoad choice to a scene index through the
 * scene manager, and isUnlocked checks that index unless the game is in demo mode. The arrays are
 * replaced by new ones on each add or remove rather than changed in place.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EntranceExitPoint : MonoBehaviour
{
	public enum EntranceOrExit
	{
		Entrance,
		Exit,
	};
	
	public enum LevelToLoad
	{
		NextLevel,
		PreviousLevel,
		CustomLevel,
		LevelBeforeCustomLevel,
		LevelCreator,
		Nothing,
	};
	
	public EntranceOrExit entranceOrExit;
	public int entrancePointGroupNum = 0;
	public int numHeroesWithoutPlayer = 0;
	public int numPlayersToSpawn = -1;
	public bool overrideCurrentHeroType = false;
	public bool spawnCurrentHeroType = false;
	public bool timeBurstEnabled = true;
	public bool autoSpawnEnabled = true;
	public Hero.HeroType heroType;
	public bool spawnHighDefHero;
	public bool camFollowPointFromStart = true;
	public bool initializeLevelOnCollider = true;
	public bool initializeLevelOnAwake = false;
	public LevelToLoad levelToLoad;
	public string customLevelNameToLoad;
	public bool portalActive = true;
	public Portal portal;
	public bool isBallPortal = false;
	public string[] showNEWhenNotCompleted;
	public string[] trackHatsFromLevels;
	public int ballPortalPreview = 0;
	public bool allPlayersNeedToEnter = false;
	public List<Hero> additionalHeroesThatNeedToEnter = new List<Hero>();
	public bool hasSpawnedHeroes = false;
	private GameManager _gameManager;
	private SceneManager _sceneManager;
	private Player[] _players;
	private Hero[] _emptyHeroes;
	/// <summary>
	/// Guards initialize so it runs once, whether it is called from Awake or from an earlier
	/// isUnlocked read.
	/// </summary>
	private bool _isInitialized = false;
	
	public Player[] players
	{
		get
		{
			return _players;
		}
	}
	
	public Hero[] emptyHeroes
	{
		get
		{
			return _emptyHeroes;
		}
	}
	
	public bool isUnlocked
	{
		get
		{
			return checkUnlocked();
		}
	}
	
	public int levelIndexToLoad
	{
		get
		{
			if (levelToLoad == LevelToLoad.PreviousLevel)
			{
				return _sceneManager.GetPreviousLevelIndex();
			}
			else if (levelToLoad == LevelToLoad.CustomLevel)
			{
				// Uses the first index found for customLevelNameToLoad, so the name must match at
				// least one level.
				return _sceneManager.GetLevelIndexesByName(customLevelNameToLoad)[0];
			}
			else if (levelToLoad == LevelToLoad.LevelBeforeCustomLevel)
			{
				// One below the custom level's first index; for example, index 7 yields 6.
				return _sceneManager.GetLevelIndexesByName(customLevelNameToLoad)[0] - 1;
			}
			else if (levelToLoad == LevelToLoad.LevelCreator)
			{
				return _sceneManager.GetUserLevelCreatorIndex();
			}
			else
			{
				// NextLevel and Nothing both end up here, so Nothing still reports the next
				// level's index.
				return _sceneManager.GetNextLevelIndex();
			}
		}
	}
	
	private void Awake()
	{
		initialize();
	}
	
	private void initialize()
	{
		if (!_isInitialized)
		{
			_gameManager = ObjectPool.gameManager;
			_sceneManager = ObjectPool.sceneManager;
			_players = new Player[0];
			_emptyHeroes = new Hero[0];
			_isInitialized = true;
		}
	}
	
	private bool checkUnlocked()
	{
		bool result = true;
		// isUnlocked may be read before Awake, so the managers are fetched on demand.
		if (!_isInitialized)
		{
			initialize();
		}
		// In demo mode every point counts as unlocked.
		if (!_gameManager.inDemoMode)
		{
			result = _sceneManager.isUnlocked(levelIndexToLoad, false);
		}
		return result;
	}
	
	public void AddPlayer(Player player)
	{
		List<Player> playerList = new List<Player>(_players);
		playerList.Add(player);
		_players = playerList.ToArray();
	}
	
	public void AddEmptyHero(Hero hero)
	{
		List<Hero> heroList = new List<Hero>(_emptyHeroes);
		heroList.Add(hero);
		_emptyHeroes = heroList.ToArray();
	}
	
	/// <summary>
	/// Removes and returns the first spare hero, or null when none are left; for example, [A, B]
	/// returns A and leaves [B].
	/// </summary>
	public Hero RemoveEmptyHero()
	{
		List<Hero> heroList = new List<Hero>(_emptyHeroes);
		Hero hero = null;
		if (heroList.Count > 0)
		{
			hero = heroList[0];
			heroList.Remove(hero);
		}
		_emptyHeroes = heroList.ToArray();
		return hero;
	}
}
