using UnityEngine;

public class MmyesIndeedrunAchievement : UserAchievement
{
	/// <summary>
	/// Share of the time played across the required levels that must be danced for the achievement
	/// to count.
	/// </summary>
	private const float DANCED_SHARE = 0.5f;
	
	public MmyesIndeedrunAchievement() : base()
	{
		_name = "MmyesIndeedrun";
		_steamName = _name;
		
		_requiredLevels.AddRange(WORLD10_LEVELS);
	}
	
	/// <summary>
	/// Progress depends on how many required levels were finished while dancing enough of the time.
	/// </summary>
	override protected void calculateTotalProgress(float completedLevels)
	{
		calculateTotalProgressDancedTime(completedLevels, DANCED_SHARE);
	}
}
