using UnityEngine;

/// <summary>
/// 
/// Body animator base
/// 
/// </summary>

public class BodyAnimatorBase : MonoBehaviour {
	
	/// <summary>
	/// Base value is false; subclasses override it when arms are shown.
	/// </summary>
	public virtual bool armsAreVisible
	{
		get
		{
			return false;
		}
	}
}
