/*
 * Steps a cake boss body down through High, Mid, Low and Dead, one state per DoDamage call,
 * playing the matching animation, explosions and sounds on each change. In FixedUpdate, a damped
 * spring moves private offsets toward random hover targets, with random shake added in Low. Update
 * adds those offsets to the local position captured in Awake and writes them to the transform only
 * when they change. Dead stops both motions and schedules a portal sound 5.3 seconds later.
 */
using Holoville.HOTween;
using UnityEngine;

public class CakeBossBody : Boss {

	public enum CakeBossState {
		Null, High, Mid, Low, Dead
	}

	public tk2dSpriteAnimator explosion1;
	public tk2dSpriteAnimator explosion2;
	public tk2dSpriteAnimator explosion3;
	public tk2dSpriteAnimator bigExplosion;
	
	public AudioClip explosionSound;
	public AudioClip bigExplosionSound;
	public AudioClip smashSound;
	public AudioClip portalSound;
	
	private tk2dSpriteAnimator _animator;
	/// <summary>
	/// Defaults to Null, the first enum member, so the first changeState(High) in Start is not
	/// skipped by the same-state check.
	/// </summary>
	private CakeBossState _state;

	private Vector3 _originalPosition;
	
	private float _posX;
	private float _posY;
	
	private float _oldPosX;
	private float _oldPosY;
	
	private float _targetX;
	private float _targetY;
	
	private float _speedX;
	private float _speedY;
	
	private float _rotation;
	private float _oldRotation;
	private float _targetRotation;
	
	private bool _isHovering;
	private bool _isShaking;
	
	
	public float hoverRadius = 0.25f;
	public float hoverSpeed = 1f;
	public float hoverElasticness = 0.94f;
	public float hoverQuickness = 0.01f;
	public float hoverRotation = 5f;
	public float shakeRadius = 0.05f;

	protected override void Awake () {
		base.Awake ();
				
		_animator = GetComponent<tk2dSpriteAnimator>();
		
		_originalPosition = transform.localPosition;
	}
	
	protected override void Start () {
		base.Start ();
		
		changeState(CakeBossState.High);
	}

	protected override void Update () {
		base.Update ();
		
		// Offsets are added to the local position captured in Awake, so all hover and shake motion
		// stays around that spot.
		if (_oldPosX != _posX || _oldPosY != _posY) {
			transform.localPosition = new Vector3(_originalPosition.x + _posX, _originalPosition.y + _posY, transform.localPosition.z);
			_oldPosX = _posX;
			_oldPosY = _posY;
		}
		
		if (_oldRotation != _rotation) {
			transform.localEulerAngles = new Vector3(0f, 0f, _rotation);
			_oldRotation = _rotation;
			
			gameObject.SetActive(false);
			gameObject.SetActive(true);
		}
	}
	
	protected override void FixedUpdate() {
		base.FixedUpdate();
		
		if (_isHovering) {
			hover ();
		}
		
		if (_isShaking) {
			shake();
		}
	}
	
	private void hover() {
		float deltaX = _targetX - _posX;
		float deltaY = _targetY - _posY;
		
		// Each fixed step keeps hoverElasticness of the old speed and adds hoverQuickness of the
		// remaining distance. Example with defaults: from rest with the target 0.2 away, speed is
		// 0.002, then 0.00188 + 0.198 * 0.01 = 0.00386.
		float speedX = _speedX * hoverElasticness + deltaX * hoverQuickness;
		float speedY = _speedY * hoverElasticness + deltaY * hoverQuickness;
		
		_posX += speedX;
		_posY += speedY;
		_speedX = speedX;
		_speedY = speedY;
		
		// Rotation moves toward its target by at most hoverRotation/20 degrees per fixed step,
		// which is 0.25 with the default 5.
		_rotation = Mathf.MoveTowards(_rotation, _targetRotation, hoverRotation / 20.0f);
		
		// The rounded value is 0 only when the random draw is below 0.5. With hoverSpeed 1 the
		// range is 0 to 30, so a new target is picked on about one step in 60. A hoverSpeed of 0
		// or less disables retargeting and avoids dividing by zero.
		if (hoverSpeed > 0f && Mathf.Round(Random.Range(0f, 30f / hoverSpeed)) == 0) {
			_targetX = Random.Range(-hoverRadius, hoverRadius);
			_targetY = Random.Range(-hoverRadius, hoverRadius);
		}
		
		if (hoverRadius > 0f) {
			// Tilt grows with the x distance from the target; being a full hoverRadius away gives
			// hoverRotation degrees. The guard above avoids dividing by zero.
			_targetRotation = (hoverRotation * (_posX - _targetX)) / hoverRadius;
		}
	}
	
	private void shake() {
		// Shake nudges the same offsets that hover integrates, so in Low the spring keeps pulling
		// the jitter back toward the hover target.
		_posX += Random.Range(-shakeRadius, shakeRadius);
		_posY += Random.Range(-shakeRadius, shakeRadius);
	}
	
	private void playExplosion(tk2dSpriteAnimator explosion) {
		explosion.gameObject.SetActive(true);
		explosion.Play(false);
	}

	private void explode(bool big = false) {
		if (big) {
			_gameCam.shakeChannels[GameCam.SHAKECHANNEL_EXPLOSION].FadeOut(1f, 1f, 0f);
			_soundManager.PlaySoundEffect(bigExplosionSound);
			playExplosion(bigExplosion);
		}
		else {
			_gameCam.shakeChannels[GameCam.SHAKECHANNEL_EXPLOSION].FadeOut(0.5f, 0.5f, 0f);
			_soundManager.PlaySoundEffect(explosionSound);
			playExplosion(explosion1);
			playExplosion(explosion2);
			playExplosion(explosion3);
		}
		
		_soundManager.PlaySoundEffect(smashSound);
	}

	private void warpBadGuy() {
		_soundManager.PlaySoundEffect(portalSound);
	}

	private void changeState(CakeBossState state) {
		// Repeating the current state does nothing, so animations and explosions play once per
		// transition.
		if (_state != state) {
			_state = state;
			
			switch (_state) {
				case CakeBossState.High:
					_animator.Play("High");
					_isHovering = true;
					_isShaking = false;
					break;
				case CakeBossState.Mid:
					_animator.Play("Mid");
					_isHovering = true;
					_isShaking = false;
					explode();
					break;
				case CakeBossState.Low:
					_animator.Play("Low");
					_isHovering = true;
					_isShaking = true;
					explode();
					break;
				case CakeBossState.Dead:
					new CallDelayer().DelayCall(warpBadGuy, 5.3f);
					_animator.Play("Dead");
					_isHovering = false;
					_isShaking = false;
					explode(true);
					break;
			}
		}
	}

	public CakeBossState DoDamage() {
		// Dead and Null have no case and keep their value, so DoDamage after death returns Dead
		// without replaying anything.
		CakeBossState newState = _state;
		
		switch (_state) {
			case CakeBossState.High:
				newState = CakeBossState.Mid;
				break;
			case CakeBossState.Mid:
				newState = CakeBossState.Low;
				break;
			case CakeBossState.Low:
				newState = CakeBossState.Dead;
				break;
		}
		
		if (newState != _state) {
			changeState(newState);
		}
		
		return newState;
	}
	
	/// <summary>
	/// Switches the body's 2D collider on or off; with no argument it turns it on.
	/// </summary>
	public void setSolid(bool solid = true) {
		collider2D.enabled = solid;
	}
}
