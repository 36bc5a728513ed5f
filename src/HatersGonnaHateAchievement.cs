using UnityEngine;

public class HatersGonnaHateAchievement : UserAchievement
{
	public HatersGonnaHateAchievement() : base()
	{
		_name = "HatersGonnaHate";
		_steamName = _name;
		
		_requiredLevels.AddRange(WORLD10_LEVELS);
	}
	
	/// <summary>
	/// Progress depends on how many required levels were finished in the run with the level's hat
	/// collected; a level without a hat needs only to be finished.
	/// </summary>
	override protected void calculateTotalProgress(float completedLevels)
	{
		HatsManager hatsManager = ObjectPool.hatsManager;
		float hatLevels = 0;
		
		for (int i = 0; i < _requiredLevels.Count; i++)
		{
			if (!levelCompleted(_requiredLevels[i]))
			{
				continue;
			}
			
			HatsManager.Hat hat = (hatsManager != null) ? hatsManager.GetHatForScene(_requiredLevels[i]) : null;
			
			if (hat == null || _player.user.progress.HatCollected(hat.hatNum))
			{
				hatLevels++;
			}
		}
		
		_totalProgress = hatLevels / _requiredLevels.Count;
	}
}
