/*
 * Hands each player's crosshair the cameras and hero it needs. On each scene activation it moves
 * its hero-spawn subscription from the previous level to the new one, so handlers do not pile up.
 * When a hero spawns, every crosshair whose player matches that hero's player gets the overlay
 * camera, the level camera and the hero. Reset clears all crosshairs.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerCrossHairsOverlay : MonoBehaviour
{
	private SceneManager _sceneManager;
	private Level _currentLevel;
	private Hero _currentHero;

	[HideInInspector]
	public new Camera camera;
	private GameCam _levelGameCam;

	public List<PlayerCrossHair> playerCrossHairs;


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
		foreach(PlayerCrossHair playerCrossHair in playerCrossHairs)
		{
			if(playerCrossHair.player == hero.player)
			{
				playerCrossHair.GUICam = camera;
				playerCrossHair.levelCam = _levelGameCam.camera;
				playerCrossHair.hero = hero;
			}
		}
	}


	public void Reset()
	{
		foreach(PlayerCrossHair playerCrossHair in playerCrossHairs)
		{
			playerCrossHair.Reset();
		}
	}
}
