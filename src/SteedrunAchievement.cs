using UnityEngine;

public class SteedrunAchievement : UserAchievement
{
	/// <summary>
	/// Zero lives may be used across the required levels for the achievement to count.
	/// </summary>
	private const int LIVES_THRESHOLD = 0;
	
	public SteedrunAchievement() : base()
	{
		_name = "Steedrun";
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
		
		_requiredHats.Add(36);
	}
	
	/// <summary>
	/// Progress depends on how many required levels were finished within the lives threshold.
	/// </summary>
	override protected void calculateTotalProgress(float completedLevels)
	{
		calculateTotalProgressLivesUsed(completedLevels, LIVES_THRESHOLD);
	}
}
