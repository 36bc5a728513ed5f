/*
 * Keeps a lid sprite attached to the cake body and adds its own opening angle on top of the body's
 * rotation. Toggle tweens the public rotation field between 0 and 60 degrees, and Update combines
 * it with the body's angles and position each frame. DoDamage darkens the sprite the same way as
 * the jets.
 */
using Holoville.HOTween;
using UnityEngine;

public class CakeBossLid : MonoBehaviour {
	
	public CakeBossBody body;
	/// <summary>
	/// Public so HOTween can tween it by its string name; 0 is closed and 60 is open.
	/// </summary>
	[HideInInspector] public float rotation;
	
	public float damageTone = -0.25f;
	
	private bool _isOpen = false;
	private Vector3 _eulerAngles = Vector3.zero;
	
	private float _tone = 1f;
	private float _oldTone;
	private float _oldRotation;
	
	private Vector3 _originalPosition;
	private tk2dSprite _sprite;
	
	private void Awake() {
		_originalPosition = transform.localPosition;
		_sprite = GetComponent<tk2dSprite>();
	}
	
	private void Update() {
		if (_oldTone != _tone) {
			_sprite.color = new Color(_tone, _tone, _tone);
			_oldTone = _tone;
		}
		
		if (_oldRotation != rotation) {
			_eulerAngles = new Vector3(0f, 0f, rotation);
			_oldRotation = rotation;
		}
		
		// The body's current local position is added to the lid's starting offset, so the lid
		// follows the body's hover and shake.
		transform.localPosition = new Vector3(body.transform.localPosition.x + _originalPosition.x, body.transform.localPosition.y + _originalPosition.y, transform.localPosition.z);
		transform.localEulerAngles = body.transform.localEulerAngles + _eulerAngles;
				
		gameObject.SetActive(false);
		gameObject.SetActive(true);
	}
	
	public void Toggle() {
		// _isOpen flips immediately rather than when the tween ends, so calling Toggle again
		// within 0.25 seconds starts a tween toward the opposite end.
		float target = _isOpen ? 0f : 60f;
		
		HOTween.To(this, 0.25f, new TweenParms()
			.Prop("rotation", target, false)
			.Ease(EaseType.EaseInOutQuad)
		);
		
		_isOpen = !_isOpen;
	}
	
	public void Open() {
		if (!_isOpen) { Toggle(); }
	}
	
	public void Close() {
		if (_isOpen) { Toggle(); }
	}
	
	public void DoDamage() {
		_tone += damageTone;
	}
}
