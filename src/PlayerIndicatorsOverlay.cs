/*
 * Hands each player's indicator the cameras and hero it needs. On each scene activation it moves
 * its hero-spawn subscription from the previous level to the new one, so handlers do not pile up.
 * When a hero spawns, every indicator whose player matches that hero's player gets the overlay
 * camera, the level camera and the hero. Reset clears all indicators.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerIndicatorsOverlay : MonoBehaviour
{
	private SceneManager _sceneManager;
	private Level _currentLevel;
	private Hero _currentHero;

	[HideInInspector]
	public new Camera camera;
	private GameCam _levelGameCam;

	public List<PlayerIndicator> playerIndicators;


	private void Awake()
	{
		_sceneManager = ObjectPool.sceneManager;
		_sceneManager.onActivateSceneComplete += handleonActivateSceneComplete;

		Reset();
	}


	private void handleonActivateSceneComplete(Level level)
	{
		if(_currentLevel != null)
		{
			_currentLevel.onHeroSpawned -= handleOnSpawnedHero;
		}

		_currentLevel = level;
		_levelGameCam = level.gameCam;
		_currentLevel.onHeroSpawned += handleOnSpawnedHero;
	}


	private void handleOnSpawnedHero(Hero hero)
	{
		foreach(PlayerIndicator playerIndicator in playerIndicators)
		{
			if(playerIndicator.player == hero.player)
			{
				playerIndicator.GUICam = camera;
				playerIndicator.levelCam = _levelGameCam.camera;
				playerIndicator.hero = hero;
			}
		}
	}


	public void Reset()
	{
		foreach(PlayerIndicator playerIndicator in playerIndicators)
		{
			playerIndicator.Reset();
		}
	}
}
