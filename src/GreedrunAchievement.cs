using UnityEngine;

public class GreedrunAchievement : UserAchievement
{
	/// <summary>
	/// Share of a level's cakes that must be eaten for the level to count.
	/// </summary>
	private const float CAKE_THRESHOLD = 1f;
	
	public GreedrunAchievement() : base()
	{
		_name = "Greedrun";
		_steamName = _name;
		
		_requiredLevels.AddRange(WORLD10_LEVELS);
	}
	
	/// <summary>
	/// Progress depends on how many required levels were finished with all their cakes eaten.
	/// </summary>
	override protected void calculateTotalProgress(float completedLevels)
	{
		calculateTotalProgressCakeProgress(completedLevels, CAKE_THRESHOLD);
	}
}
