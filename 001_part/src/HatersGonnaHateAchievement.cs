using UnityEngine;

public class HatersGonnaHateAchievement : UserAchievement
{
	public HatersGonnaHateAchievement() : base()
	{
		_name = "HatersGonnaHate";
		_steamName = _name;
		
		_requiredLevels.Add("10-010-World10Level1");
		_requiredLevels.Add("10-020-World10Level2");
		_requiredLevels.Add("10-030-World10Level3");
		_requiredLevels.Add("10-040-World10Level4");
		_requiredLevels.Add("10-050-World10Level5");
		_requiredLevels.Add("10-060-World10Level6");
		_requiredLevels.Add("10-070-World10Level7");
		_requiredLevels.Add("10-080-World10Level8");
		_requiredLevels.Add("10-090-World10Level9");
		_requiredLevels.Add("10-100-World10Level10");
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
