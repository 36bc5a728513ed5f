// Stand-in for HOTween's enums: the ease curves, the update loop a tween runs in, and the path type.
namespace Holoville.HOTween
{
	public enum EaseType
	{
		Linear,
		EaseInQuad,
		EaseOutQuad,
		EaseInOutQuad,
		EaseInBack,
		EaseOutBack,
		EaseInOutBack,
		EaseOutExpo,
		EaseInOutCirc,
		EaseInElastic,
		EaseOutElastic
	}

	public enum UpdateType
	{
		Update,
		FixedUpdate,
		// Runs on real (unscaled) time.
		TimeScaleIndependentUpdate
	}

	public enum PathType
	{
		Curved
	}
}
