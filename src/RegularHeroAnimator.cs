using UnityEngine;

/// <summary>
/// Drives the beam hero's body, head, arms and beam from the hero's state each physics step, on
/// the model of FusionHeroAnimator. It reads the hero and its BeamMover, so it serves RegularHero
/// as well as the other beam heroes (RunnerHero, EvilHero), and it also plays the cake (fat)
/// animations.
/// </summary>
[RequireComponent(typeof(Hero))]
public class RegularHeroAnimator : BodyAnimatorBase {

	// ------VARIABLES------------------------------------------------------------

	// PRIVATE
	Hero _hero;
	BeamMover _beamMover;
	SoundManager _soundManager;
	Vector2 _scale = new Vector2(1f, 1f);
	bool _armsAreVisible = true;

	// INSPECTOR ------------------

	public GameObject animatorGameObject;
	public HeroBodyAnimator bodyAnimator;
	public HeroHeadAnimator headAnimator;
	public HeroArmsAnimator armsAnimator;
	public HeroBeamAnimator beamAnimator;
	public AudioClip[] getUpSounds;

	public override bool armsAreVisible {
		get {
			return _armsAreVisible;
		}
	}

	//-------EVENT HANDLERS---------------------------------------------------------

	// UNITY METHODS-----------
	void Awake() {
		_hero = GetComponent<Hero>();
		_beamMover = GetComponent<BeamMover>();
		_soundManager = ObjectPool.soundManager;

		_hero.onGetUp += handleOnGetUp;
		_hero.onChangedIsHighDefHero += handleOnChangedIsHighDefHero;
	}

	void Start() {
		// The hat follows the player driving the hero; an AI hero (EvilHero) has none.
		if (_hero.player != null) {
			_hero.player.onPlayerHatChanged += handleonPlayerHatChanged;
			headAnimator.SetHead(_hero.player.currentHat);
		}
	}

	void OnDestroy() {
		_hero.onGetUp -= handleOnGetUp;
		_hero.onChangedIsHighDefHero -= handleOnChangedIsHighDefHero;
		if (_hero.player != null) {
			_hero.player.onPlayerHatChanged -= handleonPlayerHatChanged;
		}
	}

	void handleonPlayerHatChanged(Player player, int hat) {
		headAnimator.SetHead(hat);
	}

	void Update() {
		// Blinks with a 0.15 s period while invincible, visible for the first half.
		if (_hero.isInvincible) {
			float period = 0.15f;
			bool vis = (Time.time % period < period / 2f);
			bodyAnimator.renderer.enabled = vis;
			headAnimator.gameObject.SetActive(vis);
			armsAnimator.gameObject.SetActive(vis);
		} else {
			bodyAnimator.renderer.enabled = true;
			headAnimator.gameObject.SetActive(true);
			armsAnimator.gameObject.SetActive(true);
		}
	}

	void FixedUpdate() {
		bool isFiring = _beamMover != null && _beamMover.isFiring;

		beamAnimator.aimDirection = _hero.aimDirection;
		beamAnimator.isFiring = isFiring;
		beamAnimator.isDying = _hero.isDying;

		// Facing follows the aim; an aim x of exactly 0 keeps the previous facing.
		if (_hero.aimDirection.x < 0) {
			_scale = new Vector2(-1, 1);
		} else if (_hero.aimDirection.x > 0) {
			_scale = new Vector2(1, 1);
		}

		bodyAnimator.transform.localScale = _scale;
		// The arms turn to the full aim angle, so they are mirrored across their own axis.
		armsAnimator.transform.localScale = new Vector3(_scale.y, _scale.x, 1f);
		headAnimator.transform.localScale = _scale;

		armsAnimator.isOneHanded = _hero.isFat;
		armsAnimator.aimDirection = _hero.aimDirection;

		if (!_hero.isDancing) {
			headAnimator.SetHorizontalFlip(false);
			headAnimator.SetHeadToForeground();
		}

		if (_hero.isDying) {
			_armsAreVisible = false;
			if (_hero.isDyingOfFire || _hero.isDyingOfAcid) {
				bodyAnimator.PlayAnimation(_hero.isGrounded ? HeroBodyAnimator.BodyAnimation.DropDead : HeroBodyAnimator.BodyAnimation.BurnedUp);
				headAnimator.renderer.enabled = false;
			} else {
				bodyAnimator.PlayAnimation(HeroBodyAnimator.BodyAnimation.Die);
				headAnimator.PlayDieAnimation();
				headAnimator.renderer.enabled = true;
			}
		} else if (_hero.isTransformingToFat || _hero.isTransformingToNormal) {
			_armsAreVisible = false;
			headAnimator.PlayNormalAnimation();
			bodyAnimator.PlayAnimation(_hero.isTransformingToFat ? HeroBodyAnimator.BodyAnimation.TransformToFat : HeroBodyAnimator.BodyAnimation.TransformToNormal);
		} else if (_hero.isDancing) {
			_armsAreVisible = false;
			headAnimator.PlayNormalAnimation();
			bodyAnimator.PlayAnimation(HeroBodyAnimator.BodyAnimation.Dancing);
		} else {
			_armsAreVisible = true;
			if (_hero.isOnFire || _hero.isOnAcid) {
				headAnimator.PlayOnFireAnimation();
			} else {
				headAnimator.PlayNormalAnimation();
			}

			if (_hero.isFat) {
				animatorGameObject.transform.localEulerAngles = Vector3.zero;
				if (_hero.isRolling) {
					bodyAnimator.PlayAnimation(HeroBodyAnimator.BodyAnimation.RollFat);
				} else if (!_hero.isGrounded) {
					bodyAnimator.PlayAnimation(HeroBodyAnimator.BodyAnimation.FallFat);
				} else if (_hero.isWalking) {
					bodyAnimator.PlayAnimation(HeroBodyAnimator.BodyAnimation.RunFat);
				} else {
					bodyAnimator.PlayAnimation(HeroBodyAnimator.BodyAnimation.StandFat);
				}
			} else if (_hero.isGrounded) {
				animatorGameObject.transform.localEulerAngles = Vector3.zero;

				if (_hero.isGettingUp) {
					bodyAnimator.PlayAnimation(HeroBodyAnimator.BodyAnimation.GetUp);
				} else if (_hero.isWalking) {
					bodyAnimator.PlayAnimation(_hero.isOnFire || _hero.isOnAcid ? HeroBodyAnimator.BodyAnimation.RunOnFire : HeroBodyAnimator.BodyAnimation.Run);
				} else {
					bodyAnimator.PlayAnimation(_hero.isOnFire || _hero.isOnAcid ? HeroBodyAnimator.BodyAnimation.StandOnFire : HeroBodyAnimator.BodyAnimation.Stand);
				}
			} else if (_hero.isFlailing || _hero.isFlying || _hero.isFallingOutLevel) {
				bodyAnimator.PlayAnimation(HeroBodyAnimator.BodyAnimation.Fly);

				// The sprite's up axis points along the travel, measured in the hero's own frame.
				if (_hero.totalVelocity.magnitude > 0) {
					animatorGameObject.transform.localEulerAngles = new Vector3(0f, 0f, MathLap.RotationVec2ToAngleInDegrees(MathLap.RotateVec2(_hero.totalVelocity.normalized, transform.localEulerAngles.z)) - 90f);
				}
			} else {
				animatorGameObject.transform.localEulerAngles = Vector3.zero;

				// A vertical velocity of exactly 0 leaves the current animation playing.
				if (_hero.isFallingOffLedge) {
					bodyAnimator.PlayAnimation(HeroBodyAnimator.BodyAnimation.Fall);
				} else if (_hero.totalVelocity.y > 0) {
					bodyAnimator.PlayAnimation(HeroBodyAnimator.BodyAnimation.Jump);
				} else if (_hero.totalVelocity.y < 0) {
					bodyAnimator.PlayAnimation(HeroBodyAnimator.BodyAnimation.Land);
				}
			}
		}

		armsAnimator.renderer.enabled = _armsAreVisible;

		// Fire and acid effects are off, without their sounds, while dying.
		bodyAnimator.PlayFire(_hero.isOnFire && !_hero.isDying, !_hero.isDying);
		bodyAnimator.PlayAcid(_hero.isOnAcid && !_hero.isDying, !_hero.isDying);
	}

	// EVENT HANDLERS ---------

	void handleOnGetUp() {
		if (getUpSounds != null && getUpSounds.Length > 0) {
			_soundManager.PlaySoundEffect(getUpSounds[Random.Range(0, getUpSounds.Length)]);
		}
	}

	void handleOnChangedIsHighDefHero(bool isHighDefHero) {
		bodyAnimator.isHighDefHero = isHighDefHero;
		headAnimator.isHighDefHero = isHighDefHero;
		armsAnimator.isHighDef = isHighDefHero;
	}
}
