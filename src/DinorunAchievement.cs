using UnityEngine;

/// <summary>
/// Finishing every required level in one run is enough; the base class works out the progress.
/// </summary>
public class DinorunAchievement : UserAchievement
{
	public DinorunAchievement() : base()
	{
		_name = "Dinorun";
		_steamName = _name;
		
		_requiredLevels.AddRange(WORLD10_LEVELS);
	}
}
