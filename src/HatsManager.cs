using System.Collections.Generic;
using UnityEngine;

public class HatsManager : MonoBehaviour
{
	private GameGUI _gameGUI;

	/// <summary>
	/// Hat numbers are expected between these bounds, inclusive.
	/// </summary>
	public static int MIN_HAT_NUM = 1;
	public static int MAX_HAT_NUM = 60;

	[System.Serializable]
	public class Hat
	{
		// Hat number
		public int hatNum;

		// The level the hat is in
		public string level = string.Empty;
	}

	// The list of all our hats
	[SerializeField]
	public List<Hat> hats = new List<Hat>();

	void Awake()
	{
		_gameGUI = ObjectPool.gameGUI;
	}

	// Get the hat for this sceneName, null for none
	public Hat GetHatForScene(string sceneName)
	{
		Hat hatForScene = null;

		for(int i = 0; i < hats.Count; i ++)
		{
			if(hats[i].level == sceneName)
			{
				hatForScene = hats[i];
			}
		}

		return hatForScene;
	}

	// Check if this sceneName has a hat
	public bool HasHat(string sceneName)
	{
		return (GetHatForScene(sceneName) == null) ? false : true;
	}

	/// <summary>
	/// Records the hat in the player's user progress before showing the collect overlay with its
	/// number.
	/// </summary>
	public void CollectHat(Player player, Hero hero, Hat hat)
	{
		player.user.progress.HatCollected(player, hero, hat.hatNum, true, true);
		_gameGUI.hatCollectedOverlay.ShowCollect(hat.hatNum);
	}
}
