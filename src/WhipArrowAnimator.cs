using UnityEngine;

/// <summary>
/// The whip hero's crosshair arrow (the whip point it aims at). WhipHeroAnimator places it and
/// hands it the whip mover's crosshair size, which scales it: it shrinks to 0.75 while the whip is
/// fired and grows back to 1 while aiming.
/// </summary>
[RequireComponent(typeof(tk2dSprite))]
public class WhipArrowAnimator : WhipPointAnimator
{
	private Vector3 _baseScale = Vector3.one;
	private float _crossHairSize = 1.0f;

	public float crossHairSize
	{
		get { return _crossHairSize; }
		set
		{
			_crossHairSize = value;
			transform.localScale = _baseScale * _crossHairSize;
		}
	}

	private void Awake()
	{
		_baseScale = transform.localScale;
	}
}
