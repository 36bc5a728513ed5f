/*
 * Drives the hero's visual layers from FusionHero state on every physics step. It mirrors body,
 * head and arms to match the horizontal aim, then picks a body animation through a priority chain:
 * dying, dancing, grounded, airborne. It also switches part renderers on and off to suit that
 * state. Update separately blinks the parts while the hero is invincible. A shoot event plays a
 * blast sprite, a colour tween on a circle, area damage blocked by solid ground, sounds and a
 * camera shake. Awake subscribes to FusionHero events, and Start must find GameCam and
 * SoundManager before any shoot or get-up event arrives.
 */
using UnityEngine;
using Holoville.HOTween;

[RequireComponent(typeof(FusionHero))]
public class FusionHeroAnimator : MonoBehaviour {
	

	// ------VARIABLES------------------------------------------------------------
		
	// OUTSIDE ------------------
	
	// PRIVATE
	FusionHero _fusionHero;
	SoundManager _soundManager;
	GameCam _gameCam;
	/// <summary>
	/// Kept across steps, so an aim with x exactly zero keeps the last facing instead of snapping
	/// right.
	/// </summary>
	Vector2 _scale = new Vector2(1f, 1f);
	
	// INSPECTOR ------------------
	
	public GameObject animatorGameObject;
	public HeroBodyAnimator bodyAnimator;
	public HeroHeadAnimator headAnimator;
	public HeroArmsAnimator armsAnimator;
	public GameObject shotGunArmsAnimator;
	public HeroBeamAnimator beamAnimator;
	public tk2dSpriteAnimator blastAnimator;
	public Renderer blastCircleRenderer;
	public AudioClip[] tauntSounds;
	public AudioClip shotGunBlastSound;
	public AudioClip[] getUpSounds;
	public LayerMask solidGroundLayerMask;

	//-------EVENT HANDLERS---------------------------------------------------------

	// UNITY METHODS-----------
	void Awake() {
		
		_fusionHero = GetComponent<FusionHero>();
		_fusionHero.onShoot += handleOnShoot;
		_fusionHero.onGetUp += handleOnGetUp;
		
	}
	void Start() {
		
		_gameCam = FindObjectOfType(typeof(GameCam)) as GameCam;
		_soundManager = FindObjectOfType(typeof(SoundManager)) as SoundManager;
		
		// The head is set once from the current hat so it is right before any change event;
		// OnDestroy removes this same handler.
		_fusionHero.player.onPlayerHatChanged += handleonPlayerHatChanged;
		headAnimator.SetHead(_fusionHero.player.currentHat);
	}
	void handleonPlayerHatChanged(Player player, int hat) {
		headAnimator.SetHead(hat);
	}
	void OnDestroy() {
		_fusionHero.player.onPlayerHatChanged -= handleonPlayerHatChanged;
	}
	
	void Update () {
		
		if (_fusionHero.isInvincible) {
			float period = 0.15f;
	
			// Visible for the first 0.075 s of each 0.15 s cycle; at Time.time 1.0 the remainder
			// is 0.1, so the parts are hidden.
			bool vis = (Time.time % period < period / 2f);
			bodyAnimator.renderer.enabled = vis;
			headAnimator.gameObject.SetActive(vis);
			armsAnimator.gameObject.SetActive(vis);
			shotGunArmsAnimator.gameObject.SetActive(vis);
		} else {
			// Restores every part, otherwise a part left hidden by the last blink would stay
			// hidden.
			bodyAnimator.renderer.enabled = true;
			headAnimator.gameObject.SetActive(true);
			armsAnimator.gameObject.SetActive(true);
			shotGunArmsAnimator.gameObject.SetActive(true);
		}
	}
	void FixedUpdate() {
		
		beamAnimator.aimDirection = _fusionHero.aimDirection;
		beamAnimator.isFiring = _fusionHero.isFiring;
		beamAnimator.isDying = _fusionHero.isDying;
			
		// Flipping direction to match aim
		if(_fusionHero.aimDirection.x < 0) {
			_scale = new Vector2(-1, 1);
		} else if(_fusionHero.aimDirection.x > 0) {
			_scale = new Vector2(1, 1);
		}
		
		bodyAnimator.transform.localScale = _scale;
		// Arms get x and y swapped, so facing left gives (1, -1). They are rotated to the aim
		// angle, so flipping local y mirrors them about the aim line without reversing where they
		// point.
		armsAnimator.transform.localScale = new Vector3(_scale.y, _scale.x, 1f);
		headAnimator.transform.localScale = _scale;
	
		// Set every step, and the setter calls SetSprite each time.
		armsAnimator.isOneHanded = _fusionHero.isFat;
		armsAnimator.aimDirection = Vector2.Scale(Vector2.one, _fusionHero.aimDirection);

		// Dying
		if (_fusionHero.isDying) {
			
			// Do burnt out, drop dead
			if (_fusionHero.isDyingOfFire || _fusionHero.isDyingOfAcid) {
				// Fire or acid deaths: DropDead on the ground, BurnedUp in the air, with arms and
				// head hidden either way.
				if (_fusionHero.isGrounded) {
					
					bodyAnimator.PlayAnimation(HeroBodyAnimator.BodyAnimation.DropDead);
					armsAnimator.renderer.enabled = false;
					shotGunArmsAnimator.renderer.enabled = false;
					headAnimator.renderer.enabled = false;
					
				} else {
					bodyAnimator.PlayAnimation(HeroBodyAnimator.BodyAnimation.BurnedUp);
					armsAnimator.renderer.enabled = false;
					shotGunArmsAnimator.renderer.enabled = false;
					headAnimator.renderer.enabled = false;
				}
			
			// all other cases of death
			} else {
				// Other deaths keep the head visible and play its own die animation.
				bodyAnimator.PlayAnimation(HeroBodyAnimator.BodyAnimation.Die);
				headAnimator.PlayDieAnimation();
				armsAnimator.renderer.enabled = false;
				shotGunArmsAnimator.renderer.enabled = false;
				shotGunArmsAnimator.renderer.enabled = false;
				headAnimator.renderer.enabled = true;
			}
			
		// Not dying
		} else if (!_fusionHero.isDying) {
			if (_fusionHero.isDancing) {
				
				armsAnimator.renderer.enabled = false;
				shotGunArmsAnimator.renderer.enabled = false;
				headAnimator.PlayNormalAnimation();
				bodyAnimator.PlayAnimation(HeroBodyAnimator.BodyAnimation.Dancing);
				
			// Hero is alive
			} else {
				armsAnimator.renderer.enabled = true;
				shotGunArmsAnimator.renderer.enabled = true;
				headAnimator.PlayNormalAnimation();
			
				if (_fusionHero.isGrounded) {
					
					// Not in the air clear body rotation
					animatorGameObject.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
					
					if (_fusionHero.isGettingUp) {
						bodyAnimator.PlayAnimation(HeroBodyAnimator.BodyAnimation.GetUp);
					} else if (_fusionHero.isWalking) {
						if (_fusionHero.isOnFire || _fusionHero.isOnAcid) {
							bodyAnimator.PlayAnimation(HeroBodyAnimator.BodyAnimation.RunOnFire);
						} else if (!_fusionHero.isOnFire && !_fusionHero.isOnAcid) {
							bodyAnimator.PlayAnimation(HeroBodyAnimator.BodyAnimation.Run);
						}
					} else {
						if (_fusionHero.isOnFire || _fusionHero.isOnAcid) {
							bodyAnimator.PlayAnimation(HeroBodyAnimator.BodyAnimation.StandOnFire);
						} else {
							bodyAnimator.PlayAnimation(HeroBodyAnimator.BodyAnimation.Stand);
						}
					}
				} else if (!_fusionHero.isGrounded) {
					 if (_fusionHero.isFlying || _fusionHero.isFallingOutLevel) {
					
						bodyAnimator.PlayAnimation(HeroBodyAnimator.BodyAnimation.Fly);
						
						// sets rotation of sprite to the angle of velocity
						if (_fusionHero.totalVelocity.magnitude > 0) {
							// Velocity is rotated by this object's own z angle, turned into
							// degrees and offset by 90. It is skipped at zero speed, where there
							// is no direction to take.
							animatorGameObject.transform.localEulerAngles = new Vector3(0f, 0f, MathLap.RotationVec2ToAngleInDegrees(MathLap.RotateVec2(_fusionHero.totalVelocity.normalized, transform.localEulerAngles.z)) - 90f);
						}
						
					} else if (!_fusionHero.isFlying) {
						
						animatorGameObject.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
					
						// At exactly zero vertical velocity neither branch runs and the previous
						// animation keeps playing.
						if (_fusionHero.totalVelocity.y > 0) {
							bodyAnimator.PlayAnimation(HeroBodyAnimator.BodyAnimation.Jump);
						} else if (_fusionHero.totalVelocity.y < 0) {
							bodyAnimator.PlayAnimation(HeroBodyAnimator.BodyAnimation.Land);
						}
					}
				}
			}
		}
	
		// Fire and acid overlays run only while alive; the second argument is also false during
		// death.
		bodyAnimator.PlayFire(_fusionHero.isOnFire && !_fusionHero.isDying, !_fusionHero.isDying);
		bodyAnimator.PlayAcid(_fusionHero.isOnAcid && !_fusionHero.isDying, !_fusionHero.isDying);
	}
	
	// EVENT HANDLERS ---------
	
	void handleOnShoot(Vector2 aimDirection) {
		playBlastAnimation(aimDirection);
	}
	void handleOnGetUp() {
		// The integer Random.Range excludes its upper bound, so any index of the array can be
		// picked.
		_soundManager.PlaySoundEffect(getUpSounds[Random.Range(0, getUpSounds.Length)]);
	}
	
	// ------PRIVATE METHODS-------------------------------------------------
	void playBlastAnimation(Vector2 aimDirection) {
		
		// Reparented to the hero's parent so the blast stays where it was fired instead of
		// following the hero; its own z is kept.
		blastAnimator.transform.parent = transform.parent;
		blastAnimator.transform.position = new Vector3(transform.position.x, transform.position.y, blastAnimator.transform.position.z);
		blastAnimator.transform.localEulerAngles = new Vector3(0f, 0f, MathLap.RotationVec2ToAngleInDegrees(aimDirection));
		blastAnimator.renderer.enabled = true;
		blastAnimator.PlayFrom(0);
		
		// Bloom circle
		Sequence mySequence = new Sequence();
		// White and opaque over about 0.083 s, snap to black, then fade to transparent white over
		// about 0.29 s.
		mySequence.Append(HOTween.To(blastCircleRenderer.material, 0.083333336f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 1f))));
		mySequence.Append(HOTween.To(blastCircleRenderer.material, 0f, new TweenParms().Prop("color", new Color(0f, 0f, 0f, 1f))));
		mySequence.Append(HOTween.To(blastCircleRenderer.material, 0.29166666f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f))));
		mySequence.Play();
		
		// Deal damage
		Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, 4f);
		// Every collider within 4 units is tested, but only those with a Health component can be
		// damaged.
		foreach (Collider2D collider in colliders) {
			if(collider.gameObject.GetComponent<Health>() != null ) {
				float angleDegrees = MathLap.RotationVec2ToAngleInDegrees(_fusionHero.aimDirection);
				// The angle from target to hero, minus the aim angle, is wrapped through a vector
				// round trip so it can be compared as a single range.
				float angleDifference = MathLap.RotationVec2ToAngleInDegrees(MathLap.AngleInDegreesToRotationVec2(MathLap.RotationVec2ToAngleInDegrees(transform.position - collider.transform.position) - angleDegrees));
				float distance = Vector2.Distance(transform.position, collider.transform.position);
			
				// Hits targets whose hero-ward direction is within 30 degrees of opposite the aim,
				// meaning ahead of the shot, or any target closer than 2 units.
				if (angleDifference > 150 || angleDifference < -150 || distance < 2.0f) {
					// Do a raycast
					Ray2D ray = new Ray2D(transform.position, collider.transform.position - transform.position);
					// The ray stops at the target's centre, so only solid ground between hero and
					// target blocks the hit.
					RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction, Vector2.Distance(ray.origin, collider.transform.position), solidGroundLayerMask); 
					if(hit.collider == null) {
						// One point of damage per Health per blast.
						collider.gameObject.GetComponent<Health>().ApplyDamage(1f);
						Debug.DrawLine(transform.position, collider.transform.position, new Color(1f, 1f,1f, 1f), 1);
					}
				}
			}
		}
		
		// Plays the blast sound together with a randomly chosen taunt.
		_soundManager.PlaySoundEffect(shotGunBlastSound);	
		_soundManager.PlaySoundEffect(tauntSounds[Random.Range(0, tauntSounds.Length)]);
		
		// Shake
		_gameCam.AddFadeOutShakeChannel(0.5f, 0.25f);
	}
}
