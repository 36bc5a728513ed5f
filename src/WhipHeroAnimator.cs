/*
 * Drives WhipHero's visuals and sounds. It listens to hero, player and WhipMover events, blinks
 * the sprites while invincible, and aims the whip beam and crosshair arrow. On each physics step
 * it picks body and head animations by priority: dying first, then dancing, then grounded or
 * airborne state. The suction loop's sound handle is shared between the whip handlers, the dying
 * branch and OnDestroy so each of them can stop it.
 */
using UnityEngine;

[RequireComponent(typeof(WhipHero))]
public class WhipHeroAnimator : MonoBehaviour {
	private WhipHero _whipHero;
	private SoundManager _soundManager;

	private Vector2 _scale;
	
	public GameObject			animationsGO;
	
	public HeroBodyAnimator		bodyAnimator;
	public HeroHeadAnimator		headAnimator;
	
	public WhipArrowAnimator	whipArrowAnimator;
	public GameObject			whipBeam;
	public HeroGroundParticlesAnimator[] groundParticlesAnimators;
	public tk2dSprite			glow;
	
	public WhipMover			whipMover;
	
	private SoundManager.SoundHandle _suckSoundHandle;
	public AudioClip suctionSuck;
	public AudioClip suctionPop;
	
	// ____________________________________ M O N O

	void Awake() {
		_scale = new Vector2(1, 1);
		
		_whipHero = GetComponent<WhipHero>();
		_whipHero.onKilled += handleOnKilled;
		_whipHero.onChangedIsHighDefHero += handleOnChangedIsHighDefHero;
		_whipHero.onChangedShowGroundParticles += handleOnChangedShowGroundParticles;
		
		_soundManager = ObjectPool.soundManager;

		whipMover.onStartWhip += handleOnStartWhip;
		whipMover.onStopWhip += handleOnStopWhip;
	}
	
	void OnDestroy() {
		whipMover.onStartWhip -= handleOnStartWhip;
		whipMover.onStopWhip -= handleOnStopWhip;
		// Stops a suction loop that is still running when the animator is destroyed.
		_soundManager.StopSoundEffect(ref _suckSoundHandle);
		
		_whipHero.player.onPlayerHatChanged -= handleonPlayerHatChanged;
	}
	
	void Start() {
		_whipHero.player.onPlayerHatChanged += handleonPlayerHatChanged;
		// Shows the current hat at once, since the handler only reacts to later changes.
		headAnimator.SetHead(_whipHero.player.currentHat);
	}
	
	private void handleonPlayerHatChanged(Player player, int hat) {
		headAnimator.SetHead(hat);
	}
	
	void Update() {
		if (_whipHero.isInvincible) {
			float offTimer = 0.15f;
			// Visible for the first half of each 0.15 s cycle: time 1.08 (remainder 0.03) shows,
			// and 1.13 (remainder 0.08) hides.
			bool enabled = (Time.time % offTimer < offTimer/2);
			bodyAnimator.renderer.enabled = enabled;
			headAnimator.gameObject.SetActive(enabled);
		} else {
			bodyAnimator.renderer.enabled = true;
			headAnimator.gameObject.SetActive(true);
		}
	}
	
	private void handleOnStartWhip() {
		// Keeps the handle so the stop handler or death can end this sound.
		_suckSoundHandle = _soundManager.PlaySoundEffect(suctionSuck);
	}
	
	private void handleOnStopWhip(bool plop) {
		_soundManager.StopSoundEffect(ref _suckSoundHandle);
		// The pop only plays when the mover reports plop; the suck loop stops either way.
		if (plop) {
			_soundManager.PlaySoundEffect(suctionPop);
		}
	}
	
	void FixedUpdate() {
		whipArrowAnimator.crossHairSize = _whipHero.crossHairSize;
		// The arrow keeps its own z, so only its x and y follow the crosshair.
		whipArrowAnimator.transform.position = new Vector3(_whipHero.crossHairPosition.x, _whipHero.crossHairPosition.y, whipArrowAnimator.transform.position.z);
		
		float angle = MathLap.RotationVec2ToAngleInDegrees((_whipHero.crossHairPosition - (Vector2)transform.position).normalized);
		whipBeam.transform.eulerAngles = new Vector3(0, 0, angle);
		// Stretches the beam along x by one unit per 8 units of distance, so a crosshair 16 units
		// away gives scale 2.
		whipBeam.transform.localScale = new Vector3(Vector2.Distance(_whipHero.crossHairPosition, transform.position) / 8.0f, 1, 1);
		whipBeam.renderer.enabled = _whipHero.isWhipping;
		
		// Horizontal flipping
		if (_whipHero.aimDirection.x < 0 && _whipHero.isGettingUp == false) {
			_scale = new Vector2(-1, 1);
		} else if (_whipHero.aimDirection.x > 0 || _whipHero.isGettingUp) {
			_scale = new Vector2(1, 1);
		}
		bodyAnimator.transform.localScale = new Vector3(_scale.x, _scale.y, 1);
		headAnimator.transform.localScale = new Vector3(_scale.x, _scale.y, 1);
		
		// Animations
		if (_whipHero.isGettingUp) {
			whipArrowAnimator.renderer.enabled = false;
		} else {
			whipArrowAnimator.renderer.enabled = true;
		}
		
		// Outside dancing, the head is reset to unflipped and in front.
		if (_whipHero.isDancing == false) {
			headAnimator.SetHorizontalFlip(false);
			headAnimator.SetHeadToForeground();
		}
		
		if (_whipHero.isDying) {
			_soundManager.StopSoundEffect(ref _suckSoundHandle);
			
			// A fire death drops the body and hides the head; other deaths play the head's own
			// death animation.
			if (_whipHero.isDyingOfFire) {
				bodyAnimator.PlayAnimation(HeroBodyAnimator.BodyAnimation.DropDead);
				headAnimator.renderer.enabled = false;
			} else {
				bodyAnimator.PlayAnimation(HeroBodyAnimator.BodyAnimation.Die);
				headAnimator.PlayDieAnimation();
				headAnimator.renderer.enabled = true;
			}
		} else if (_whipHero.isDancing) {
			headAnimator.PlayNormalAnimation();
			bodyAnimator.PlayAnimation(HeroBodyAnimator.BodyAnimation.Dancing);
		} else {
			if (_whipHero.isOnFire) {
				headAnimator.PlayOnFireAnimation();
			} else if (!_whipHero.isOnFire) {
				headAnimator.PlayNormalAnimation();
			}
			
			// Grounded poses clear any spin left over from flying.
			if (_whipHero.isGrounded) {
				animationsGO.transform.localEulerAngles = Vector3.zero;
				
				if (_whipHero.isGettingUp) {
					bodyAnimator.PlayAnimation(HeroBodyAnimator.BodyAnimation.GetUp);
				} else if (_whipHero.isWalking) {
					if (_whipHero.isOnFire) {
						bodyAnimator.PlayAnimation(HeroBodyAnimator.BodyAnimation.RunOnFire);
					} else if (!_whipHero.isOnFire) {
						bodyAnimator.PlayAnimation(HeroBodyAnimator.BodyAnimation.Run);
					}
				} else {
					if (_whipHero.isOnFire) {
						bodyAnimator.PlayAnimation(HeroBodyAnimator.BodyAnimation.StandOnFire);
					} else {
						bodyAnimator.PlayAnimation(HeroBodyAnimator.BodyAnimation.Stand);
					}
				}
			} else {
				if (_whipHero.isFlying) {
					// Flying spins the animations object by rotationSpeed degrees per second,
					// added on each step.
					animationsGO.transform.localEulerAngles = new Vector3(0, 0, animationsGO.transform.localEulerAngles.z + _whipHero.rotationSpeed*Time.deltaTime);
				}
				
				// Zero vertical velocity leaves the current body animation unchanged.
				if (_whipHero.totalVelocity.y > 0) {
					bodyAnimator.PlayAnimation(HeroBodyAnimator.BodyAnimation.Jump);
				} else if (_whipHero.totalVelocity.y < 0) {
					bodyAnimator.PlayAnimation(HeroBodyAnimator.BodyAnimation.Land);
				}
			}
		}
	}
	
	private void handleOnKilled() {
	}

    void handleOnChangedIsHighDefHero(bool isHighDefHero) {
        bodyAnimator.isHighDefHero = isHighDefHero;
        headAnimator.isHighDefHero = isHighDefHero;
    }
	
	void handleOnChangedShowGroundParticles(bool showParticles) {
		// Toggles every ground particle animator together.
		for (int i = 0; i < groundParticlesAnimators.Length; i++) {
			groundParticlesAnimators[i].gameObject.SetActive(showParticles);
		}
	}
}
