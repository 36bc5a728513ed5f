/*
 * Runs the boss fight as a chain of timed steps. attack picks a roll, jump or falling-rock attack,
 * and each step schedules the next through tweens, animation-complete handlers or the shared
 * _attackDelayer, until the chain calls attack again. Once the belly is destroyed, the next roar
 * starts a laser-eyes attack, where the eye beam tracks the target until it times out or the eye
 * loses its beam duel and calls torchOnKilled. The first lost duel raises onLava and restarts the
 * cycle, and the second raises onKilled and plays the death sequence that shows the exit.
 */
using UnityEngine;
using System;
using Holoville.HOTween;

public class Weasel : Boss {

	public delegate void WeaselEvent();
	public event WeaselEvent onLava;
	public event WeaselEvent onKilled;
	public event WeaselEvent onExit;

	public GameObject belly;
	public GameObject danger;
	public GameObject torch;
	public GameObject beamCollider;
	public GameObject explosion;
	public GameObject exit;
	public ParticleSystem rockRubble;
	public Transform Eye1;
	public Transform Eye2;
	public WeaselRock weaselRockPrefab;

	public Transform Ceiling;
	public Transform PitLeft;
	public Transform PitRight;
	public Transform PlatformCenter;
	public Transform PlatformLeft;
	public Transform PlatformRight;
	public Transform WallLeft;
	public Transform WallRight;

	public AudioClip rubbleSound;
	public AudioClip kickSound;
	public AudioClip rockslamSound;
	public AudioClip roarSound;
	public AudioClip drillSound;
	public AudioClip laserSound;
	public AudioClip beamSound;
	public AudioClip explosionSound;
	public AudioClip wooshSound;

	/// <summary>
	/// _startRight selects which wall the next roll enters from and which way the boss faces;
	/// toggleDirection flips it after each finished roll.
	/// </summary>
	private bool _startRight = false;
	/// <summary>
	/// _attackCount counts rolls since the last jump or rock attack; _hitCount counts lost beam
	/// duels, and the second one kills the boss.
	/// </summary>
	private int _attackCount = 0;
	private int _hitCount = 0;
	private int _rockCount = 0;
	private tk2dSpriteAnimator _animator;
	private tk2dSpriteAnimator _dangerAnimator;
	private Transform _target;
	private Health _bellyHealth;
	private Health _torchHealth;
	private ColliderTrigger _colliderTrigger;
	private bool _bellyBeingDamaged;
	private bool _bellyDestroyed;
	private bool _torchDestroyed;
	private HeroBeamAnimator _eyeBeam;
	private tk2dSprite _eyeGlow;
	private WeaselEye _eyeEye;
	private Collider2D _eyeCollider;
	private bool _isInLaserEyesAttack;
	private bool _isBeaming;
	private float _beamLength;
	/// <summary>
	/// Holds pending steps of the attack chain; attack, rollAttackRoar and rollAttackEyesBeamStop
	/// call Cancel on it before moving the chain on, so an older step does not fire late.
	/// </summary>
	private CallDelayer _attackDelayer;
	private bool _lavaEnabled;
	private bool _isKilled;

	protected override void Awake() {
		base.Awake();
		exit.collider2D.isTrigger = true;
		danger.collider2D.isTrigger = true;
		belly.collider2D.isTrigger = true;
		collider2D.isTrigger = true;
		_animator = GetComponent<tk2dSpriteAnimator>();
		_dangerAnimator = danger.GetComponent<tk2dSpriteAnimator>();
		_bellyHealth = belly.GetComponent<Health>();
		_torchHealth = torch.GetComponent<Health>();
		_colliderTrigger = exit.GetComponent<ColliderTrigger>();
		_eyeBeam = Eye1.GetComponentInChildren<HeroBeamAnimator>();
		_eyeGlow = Eye2.GetComponentInChildren<tk2dSprite>();
		_eyeEye = Eye1.GetComponentInChildren<WeaselEye>();
		_eyeCollider = Eye1.GetComponent<Collider2D>();
		_attackDelayer = new CallDelayer();
		_bellyHealth.onLosingHealth += bellyOnLosingHealth;
		_bellyHealth.onKilled += bellyOnKilled;
		_colliderTrigger.onFirstTrigger += exitLevel;
		// The belly starts active but not drawn, the torch and eye at full health, and the beam
		// off.
		bellyReset();
		torchReset();
		beamStop();
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		_attackDelayer.Cancel();
		_bellyHealth.onLosingHealth -= bellyOnLosingHealth;
		_bellyHealth.onKilled -= bellyOnKilled;
		_colliderTrigger.onFirstTrigger -= exitLevel;
		// Unsubscribes from the retry event added in Start, checking first that the level and its
		// retry point exist.
		if (_level != null && _level.retryPoint != null) {
			_level.retryPoint.onRetry -= handleRetry;
		}
	}

	protected override void Start() {
		base.Start();
		_level.retryPoint.onRetry += handleRetry;
		_attackDelayer.DelayCall(attack, 5);
	}

	protected override void Update() {
		base.Update();
		if (!_isKilled) {
			// The belly is drawn only in a frame after bellyOnLosingHealth set the flag, so damage
			// shows as a flash; clearing the flag here ends the flash next frame unless more
			// damage comes.
			bellySet(_bellyBeingDamaged, !_bellyDestroyed);
			_bellyBeingDamaged = false;
			if (_isBeaming) {
				// The beam collider sits _beamLength units along the eye's x axis and moves out 5
				// units per second from the 5 set in beamStart, e.g. 7 units after 0.4 s.
				beamCollider.transform.localPosition = new Vector3(_beamLength, 0, 0);
				_beamLength += 5 * Time.deltaTime;
				beamAim();
			}
		}
	}

	/// <summary>
	/// A retry during laser eyes resets the torch so _torchDestroyed is false, which sends
	/// rollAttackEyesBeamStop down the no-hit path back to a belly reset and roar.
	/// </summary>
	private void handleRetry(Hero hero) {
		if (!_isKilled) {
			if (_isInLaserEyesAttack) {
				torchReset();
				rollAttackEyesBeamStop();
			}
		}
	}

	#region Belly
	/// <summary>
	/// Keeps the belly object active while it is not destroyed, but draws its renderer only while
	/// blink is set.
	/// </summary>
	private void bellySet(bool blink=false, bool enabled=true) {
		belly.SetActive(enabled);
		belly.renderer.enabled = enabled && blink;
	}
	
	private void bellyReset() {
		_bellyHealth.Reset();
		_bellyDestroyed = false;
		bellySet(false, true);
	}
	
	private void bellyOnLosingHealth(Health health, float amount) {
		_bellyBeingDamaged = true;
	}
	
	private void bellyOnKilled(Health health) {
		_bellyDestroyed = true;
		rollAttackRoar();
	}
	#endregion

	#region Torch
	private void torchReset() {
		_torchHealth.Reset();
		_torchDestroyed = false;
		_eyeEye.ResetHealth();
	}

	private void torchOnLosingHealth(float amount) {
		_beamLength -= 7 * Time.deltaTime;
		if (_beamLength > 1) {
			torchReset();
		} else {
			_beamLength = 0;
		}
	}
	
	public void torchOnKilled() {
		_torchDestroyed = true;
		rollAttackEyesBeamStop();
	}
	#endregion

	private void exitLevel(Collider2D collider) {
		if (onExit != null) {
			onExit();
		}
	}

	/// <summary>
	/// Faces +1 on x when starting from the right and -1 from the left, except that while beaming
	/// the boss turns toward a target on the other side; the eye beam gets the same scale so it
	/// flips with the body.
	/// </summary>
	private void setOrientation() {
		float flip = 1;
		if (_startRight) {
			if (_isBeaming && _target != null && _target.position.x < base.transform.position.x) {
				flip = -1;
			} else {
				flip = 1;
			}
		} else {
			if (_isBeaming && _target != null && _target.position.x > base.transform.position.x) {
				flip = 1;
			} else {
				flip = -1;
			}
		}
		_eyeBeam.transform.localScale = transform.localScale = new Vector3(flip, 1, 1);
	}

	private void toggleDirection() {
		_startRight = !_startRight;
		setOrientation();
	}

	private void playAnimation(string name) {
		_animator.Play(name);
		_dangerAnimator.Play(name);
	}

	private void beamAim() {
		if (_target != null) {
			Vector3 direction = (_target.position - _eyeBeam.transform.position).normalized;
			_eyeBeam.aimDirection = direction;
		}
		setOrientation();
	}

	private void beamStart() {
		_eyeCollider.enabled = true;
		_eyeGlow.renderer.enabled = true;
		_eyeBeam.isFiring = _isBeaming = true;
		_beamLength = 5;
		torchReset();
		beamAim();
	}

	private void beamStop() {
		_eyeCollider.enabled = false;
		_eyeGlow.renderer.enabled = false;
		_eyeBeam.isFiring = _isBeaming = false;
	}

	/// <summary>
	/// Jumps when the target stands below the center platform, at least two rolls have passed and
	/// lava is off; drops eight rocks after three rolls; otherwise rolls again. From a count of 0
	/// that gives roll, roll, then a jump if the target is low, else a third roll and then rocks.
	/// </summary>
	private void attack() {
		_attackDelayer.Cancel();
		_target = findClosestTarget();
		setOrientation();
		if (_target != null && _target.position.y < PlatformCenter.position.y && _attackCount > 1 && !_lavaEnabled) {
			_attackDelayer.DelayCall(jumpAttack, 2);
			_attackCount = 0;
		} else if (_attackCount > 2) {
			_rockCount = 8;
			_attackDelayer.DelayCall(rockAttack, 2);
			_attackCount = 0;
		} else {
			_attackDelayer.DelayCall(rollAttack);
			_attackCount++;
		}
	}

	private void rollAttack() {
		// Stops any tween still moving the transform so the new one starts from the wall position
		// set below.
		HOTween.Kill(transform);
		Vector3 position;
		if (_startRight) {
			position = getPosition(PlatformRight);
			setPosition(WallRight);
		} else {
			position = getPosition(PlatformLeft);
			setPosition(WallLeft);
		}
		playAnimation("Entrance");
		rockRubble.Emit(50);
		_soundManager.PlaySoundEffect(rubbleSound);
		// A separate delayer plays the landing sounds, so cancelling _attackDelayer does not stop
		// them.
		new CallDelayer().DelayCall(rollAttackLand, 0.35f);
		HOTween.To(transform, 0.5f, new TweenParms().Prop("position", position).Ease(EaseType.EaseOutQuad).OnComplete(rollAttackRoar));
	}

	private void rollAttackLand() {
		_soundManager.PlaySoundEffect(kickSound);
		_soundManager.PlaySoundEffect(rockslamSound);
	}

	private void rollAttackRoar() {
		_attackDelayer.Cancel();
		playAnimation("Idle");
		_soundManager.PlaySoundEffect(roarSound);
		_gameCam.shakeChannels[GameCam.SHAKECHANNEL_CINEMATIC].FadeOut(.25f, 2);
		// With the belly destroyed the next step is laser eyes; without a target the boss rolls
		// even if the belly is gone.
		if (_bellyDestroyed && _target != null) {
			_attackDelayer.DelayCall(rollAttackEyesStart, 2);
			_isInLaserEyesAttack = true;
		} else {
			_attackDelayer.DelayCall(rollAttackStart, 2);
		}
	}

	private void rollAttackStart() {
		playAnimation("Roll");
		// The handler removes itself on its first call, so the Roll clip's end triggers
		// rollAttackStarted only once.
		_animator.AnimationCompleted += rollAttackStarted;
	}

	private void rollAttackStarted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip) {
		rockRubble.Play();
		_animator.AnimationCompleted -= rollAttackStarted;
		playAnimation("Rolling");
		_soundManager.PlaySoundEffect(drillSound);
		_attackDelayer.DelayCall(rollAttackMove, 0.5f);
	}

	private void rollAttackMove() {
		HOTween.Kill(transform);
		Vector3 position;
		if (_startRight) {
			position = getPosition(PlatformLeft);
			setPosition(PlatformRight);
		} else {
			position = getPosition(PlatformRight);
			setPosition(PlatformLeft);
		}
		HOTween.To(transform, 0.5f, new TweenParms().Prop("position", position).Ease(EaseType.EaseInQuad).OnComplete(rollAttackJump));
	}

	private void rollAttackJump() {
		rockRubble.Stop();
		HOTween.Kill(transform);
		Vector3 position;
		float angle;
		if (_startRight) {
			position = getPosition(WallLeft);
			setPosition(PlatformLeft);
			// The tilt leans the body toward the wall it jumps to, and rollAttackDone sets it back
			// to zero.
			angle = 45;
		} else {
			position = getPosition(WallRight);
			setPosition(PlatformRight);
			angle = -45;
		}
		playAnimation("Jump");
		HOTween.To(transform, 0.5f, new TweenParms().Prop("localEulerAngles", new Vector3(0, 0, angle)).Ease(EaseType.EaseOutQuad));
		HOTween.To(transform, 0.5f, new TweenParms().Prop("position", position).Ease(EaseType.EaseOutQuad).OnComplete(rollAttackDone));
	}

	private void rollAttackDone() {
		rockRubble.Emit(50);
		HOTween.Kill(transform);
		transform.localEulerAngles = new Vector3(0, 0, 0);
		// After the flip, the next roll enters from the wall this one just jumped to.
		toggleDirection();
		attack();
	}

	private void rollAttackEyesStart() {
		// Checked because a retry can end the laser attack during the 2 s before this runs.
		if (_isInLaserEyesAttack) {
			playAnimation("LaserEyes");
			_animator.AnimationCompleted += rollAttackEyesBeamStart;
		}
	}
	
	private void rollAttackEyesBeamStart(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip) {
		_animator.AnimationCompleted -= rollAttackEyesBeamStart;
		if (_isInLaserEyesAttack) {
			playAnimation("LaserEyesBeam");
			_soundManager.PlaySoundEffect(laserSound);
			_soundManager.PlaySoundEffect(beamSound);
			beamStart();
			// The beam lasts 10 s unless the eye loses its duel first and torchOnKilled stops it.
			_attackDelayer.DelayCall(rollAttackEyesBeamStop, 10);
		}
	}

	private void rollAttackEyesBeamStop() {
		// The flag makes this run once per attack, though the timeout, torchOnKilled and retries
		// can each call it.
		if (_isInLaserEyesAttack) {
			_isInLaserEyesAttack = false;
			_attackDelayer.Cancel();
			beamStop();
			if (_torchDestroyed) {
				_hitCount++;
				// The first lost duel only stuns the boss and raises onLava once; the second sets
				// _isKilled, which stops Update and retry handling, and starts the death sequence:
				// inflate after 2.9 s, explode, then show the exit 0.5 s later.
				if (_hitCount < 2) {
					playAnimation("LaserEyesHit");
					_level.gameCam.shakeChannels[GameCam.SHAKECHANNEL_EXPLOSION].FadeOut(2, 1);
					_soundManager.PlaySoundEffect(explosionSound);
					_animator.AnimationCompleted += rollAttackEyesHit;
					if (!_lavaEnabled && onLava != null) {
						_lavaEnabled = true;
						onLava();
					}
				} else {
					_isKilled = true;
					_level.gameCam.shakeChannels[GameCam.SHAKECHANNEL_EXPLOSION].FadeOut(2, 1);
					playAnimation("Death");
					_soundManager.PlaySoundEffect(explosionSound);
					_attackDelayer.DelayCall(rollAttackEyesInflate, 2.9f);
					if (onKilled != null) {
						onKilled();
					}
				}
			} else {
				_attackDelayer.DelayCall(rollAttackEyesDone);
			}
		}
	}
	
	private void rollAttackEyesHit(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip) {
		_animator.AnimationCompleted -= rollAttackEyesHit;
		// After a hit the boss restarts from the left wall with its direction flipped and a fresh
		// belly.
		setPosition(WallLeft);
		toggleDirection();
		bellyReset();
		attack();
	}
	
	private void rollAttackEyesDone() {
		setOrientation();
		bellyReset();
		rollAttackRoar();
	}

	private void rollAttackEyesInflate() {
		_soundManager.PlaySoundEffect(wooshSound);
		_soundManager.PlaySoundEffect(wooshSound);
		_attackDelayer.DelayCall(rollAttackEyesExplode);
	}

	private void rollAttackEyesExplode() {
		_soundManager.PlaySoundEffect(explosionSound);
		explosion.SetActive(true);
		_attackDelayer.DelayCall(showExit, 0.5f);
	}

	private void jumpAttack() {
		if (_target != null) {
			_startRight = _target.position.x > PlatformCenter.position.x;
		} else {
			// With no target the side is random; integer Random.Range(0, 2) returns 0 or 1.
			_startRight = new bool[]{true, false}[UnityEngine.Random.Range(0, 2)];
		}
		HOTween.Kill(transform);
		Vector3 position;
		if (_startRight) {
			position = getPosition(PitRight, PlatformRight);
			setPosition(PitRight);
		} else {
			position = getPosition(PitLeft, PlatformLeft);
			setPosition(PitLeft);
		}
		// Moves the jump peak one unit toward the target.
		if (_target != null) {
			if (_target.position.x > transform.position.x) {
				position.x++;
			} else {
				position.x--;
			}
		}
		playAnimation("SpikeJump");
		HOTween.To(transform, 0.5f, new TweenParms().Prop("position", position).Ease(EaseType.EaseOutQuad).OnComplete(jumpAttackDown));
	}

	private void jumpAttackDown() {
		HOTween.Kill(transform);
		Vector3 position;
		if (_startRight) {
			position = getPosition(PitRight);
			setPosition(PitRight, PlatformRight);
		} else {
			position = getPosition(PitLeft);
			setPosition(PitLeft, PlatformLeft);
		}
		HOTween.To(transform, 0.5f, new TweenParms().Prop("position", position).Ease(EaseType.EaseInQuad).OnComplete(jumpAttackDone));
	}

	private void jumpAttackDone() {
		attack();
	}

	private void rockAttack() {
		// Spawns one rock every 0.5 s until _rockCount, set to 8 by attack, runs out, then waits 2
		// s before the next attack.
		if (_rockCount > 0) {
			WeaselRock rock = Instantiate(weaselRockPrefab, Ceiling.position, Quaternion.identity) as WeaselRock;
			// Rocks share the boss's parent and start at the ceiling; PitLeft gives their landing
			// height and PitLeft and PitRight their sideways limits.
			rock.transform.parent = transform.parent;
			rock.highPoint = Ceiling;
			rock.lowPoint = PitLeft;
			rock.leftPoint = PitLeft;
			rock.rightPoint = PitRight;
			_attackDelayer.DelayCall(rockAttack, 0.5f);
			_rockCount--;
		} else {
			_attackDelayer.DelayCall(attack, 2);
		}
	}

	private void showExit() {
		exit.gameObject.SetActive(true);
	}

}
