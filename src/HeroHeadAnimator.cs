using UnityEngine;

/// <summary>
/// The hero's head: a sprite named after the hat worn and the face shown, e.g. "Head12" (normal),
/// "Head12_Die" and "Head12_OnFire", or spriteNameHD instead of spriteName for a high definition
/// hero. The body's animation events flip the head and put it behind or in front of the body.
/// </summary>
[RequireComponent(typeof(tk2dSprite))]
public class HeroHeadAnimator : MonoBehaviour {

	private enum HeadAnimation
	{
		Normal,
		Die,
		OnFire
	}

	// INSPECTOR -------------------
	public string spriteName = "Head";
	public string spriteNameHD = "HeadHD";
	public string dieSpriteSuffix = "_Die";
	public string onFireSpriteSuffix = "_OnFire";

	//PRIVATE--------------

	/// <summary>
	/// How far behind its own depth the head goes when it is put in the background.
	/// </summary>
	private readonly float BACKGROUNDDEPTH = 0.1f;

	tk2dSprite _sprite;
	bool _isHighDef;
	int _hat = HatsManager.MIN_HAT_NUM;
	HeadAnimation _animation = HeadAnimation.Normal;
	float _foregroundZ;

	//-------UNITY CALLS---------------------------------------------------------

	void Awake() {
		_sprite = GetComponent<tk2dSprite>();
		_foregroundZ = transform.localPosition.z;
		setSprite();
	}

	//--------PROPERTIES-------

	public bool isHighDefHero {
		set {
			_isHighDef = value;
			setSprite();
		}
	}

	//--------PUBLIC METHODS-------

	public void SetHead(int hat) {
		_hat = hat;
		setSprite();
	}

	public void SetHeadToBackground() {
		setDepth(_foregroundZ + BACKGROUNDDEPTH);
	}

	public void SetHeadToForeground() {
		setDepth(_foregroundZ);
	}

	/// <summary>
	/// Mirrors the sprite itself, on top of the facing the hero animators give through localScale.
	/// </summary>
	public void SetHorizontalFlip(bool flip) {
		Vector3 scale = _sprite.scale;
		scale.x = flip ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
		_sprite.scale = scale;
	}

	public void PlayNormalAnimation() {
		playAnimation(HeadAnimation.Normal);
	}

	public void PlayDieAnimation() {
		playAnimation(HeadAnimation.Die);
	}

	public void PlayOnFireAnimation() {
		playAnimation(HeadAnimation.OnFire);
	}

	//--------PRIVATE METHODS-------

	void playAnimation(HeadAnimation headAnimation) {
		// The animators call this on every physics step; the sprite only changes with the face.
		if (headAnimation != _animation) {
			_animation = headAnimation;
			setSprite();
		}
	}

	void setDepth(float z) {
		Vector3 position = transform.localPosition;
		if (position.z != z) {
			transform.localPosition = new Vector3(position.x, position.y, z);
		}
	}

	void setSprite() {
		string name = (_isHighDef ? spriteNameHD : spriteName) + _hat;
		if (_animation == HeadAnimation.Die) {
			name += dieSpriteSuffix;
		} else if (_animation == HeadAnimation.OnFire) {
			name += onFireSpriteSuffix;
		}
		_sprite.SetSprite(name);
	}
}
