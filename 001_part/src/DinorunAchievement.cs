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
}
