using Holoville.HOTween;
using UnityEngine;

[RequireComponent(typeof(Wobble))]
[RequireComponent(typeof(RotateAroundPoint))]
public class ShipBody : MonoBehaviour
{
	private RotateAroundPoint _rotateAroundPoint;
	private Wobble _wobble;

	private void Awake()
	{
        _rotateAroundPoint = GetComponent<RotateAroundPoint>();
		_wobble = GetComponent<Wobble>();
	}

	/// <summary>
	/// Eases rotation and wobble to the new size over 2 seconds instead of jumping.
	/// </summary>
	public void SetAmount(float rotateSize, float wobbleSize)
	{
		HOTween.To(_rotateAroundPoint, 2, new TweenParms().Prop("tweenSize", new Vector3(0, rotateSize, 0)).Ease(EaseType.EaseInOutQuad));
		HOTween.To(_wobble, 2, new TweenParms().Prop("size", wobbleSize).Ease(EaseType.EaseInOutQuad));
	}

    public void StopMoving()
	{
        // Turns the components off outright, so any running SetAmount tweens no longer have a
        // visible effect.
        _rotateAroundPoint.enabled = false;
        _wobble.enabled = false;
	}
}
