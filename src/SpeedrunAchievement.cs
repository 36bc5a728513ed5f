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
		
		_requiredLevels.AddRange(WORLD10_LEVELS);
	}
	
	/// <summary>
	/// Progress depends on how many required levels were finished within the time limit.
	/// </summary>
	override protected void calculateTotalProgress(float completedLevels)
	{
		calculateTotalProgressPlayedTime(completedLevels, TIME_LIMIT);
	}
}
