using UnityEngine;

public class SpeedrunAchievement : UserAchievement
{
	/// <summary>
	/// Seconds of play that the required levels may take together for the achievement to count.
	/// </summary>
	private const float TIME_LIMIT = 300f;
	
	public SpeedrunAchievement() : base()
	{
		_name = "Speedrun";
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
	/// Progress depends on how many required levels were finished within the time limit.
	/// </summary>
	override protected void calculateTotalProgress(float completedLevels)
	{
		calculateTotalProgressPlayedTime(completedLevels, TIME_LIMIT);
	}
}
