/*
 * Drives a player character on a Unity 2D rigidbody. Awake collects the attached HeroMover
 * components, sorts them by moveIndex and listens for their land and take-off events. Each physics
 * step, fixedUpdate decides whether the hero is grounded and hands velocity work to updateOnGround
 * or updateInAir. Those let every mover adjust a shared ground speed, or the split in-air and
 * air-control velocities, before the result is written to rigidbody2D.velocity. update runs
 * per-frame timers for fire, acid, invincibility, beam health and idle time, and kills the hero
 * when it is inside no safe-area bound or its danger trigger fires. die chooses between losing the
 * cake, respawning at a safe spot, retrying, restarting or exiting the level, each after a
 * CallDelayer delay.
 */
using UnityEngine;
using System;
using Holoville.HOTween;

/// <summary>
/// The four required movers are fetched with GetComponent in Awake and used without null checks, so
/// these attributes keep them present.
/// </summary>
[RequireComponent(typeof(AirControlMover))]
[RequireComponent(typeof(GravityMover))]
[RequireComponent(typeof(WalkMover))]
[RequireComponent(typeof(JumpMover))]
public class Hero : Character
{			
	public delegate void KilledDelegate();
	public event KilledDelegate onKilled;

	public delegate void GetUpDelegate();
	public event GetUpDelegate onGetUp;

	public delegate void GetInWaterDelegate(Vector2 velocity, Hero hero);
	public delegate void GetOutWaterDelegate(Vector2 velocity, Hero hero);
	/// <summary>
	/// Raised by enterWater and exitWater with the rigidbody velocity at the step the water trigger
	/// changes state.
	/// </summary>
	public event GetInWaterDelegate onGetInWater;
	public event GetInWaterDelegate onGetOutWater;

	public delegate void TouchAcidDelegate(Vector2 velocity, Hero hero);
	/// <summary>
	/// Raised by enterAcid with the current rigidbody velocity, whether or not invincibility
	/// stopped the hero from becoming acid-covered.
	/// </summary>
	public event TouchAcidDelegate onTouchAcid;

	public delegate void HeroDestroyedDelegate(Hero hero);
	public event HeroDestroyedDelegate onHeroDestroyed;

	public delegate void HeroOutsideSafeBoundsDelegate(Hero hero);
	/// <summary>
	/// Raised in update just before die(true), which kills even an invincible hero.
	/// </summary>
	public event HeroOutsideSafeBoundsDelegate onHeroOutsideSafeBounds;

	/// <summary>
	/// Chosen in updateOnGround while fat, from the sideways lean of the ground normal in the
	/// hero's frame.
	/// </summary>
	public enum RollDirection
	{
		Left,
		Right,
		None
	}

	public enum HeroType
	{
		RegularGuy,
		RichGuy,
		RussianGuy,
		WorkerGuy,
		OfficeWorkerGuy,
		ShotGuy,
		WhipGuy,
		FrogHero,
		ArtHero,
		FusionHero,
		World6JetHero,
		RunnerHero
	}

	/// <summary>
	/// Seconds without any button press, in demo mode, before the player leaves or the game returns
	/// to the first level.
	/// </summary>
	private const float DEMO_IDLE_TIMEOUT = 45.0f;

	/// <summary>
	/// Per-axis amount per second by which MathLap.MoveTowards pulls _inAirVelocity toward zero in
	/// ordinary air; x loses up to 3 and y up to 1 per second.
	/// </summary>
	private readonly Vector2 AIRDRAG = new Vector2(3f, 1f);
	/// <summary>
	/// Per-axis pull per second used only inside a gravity field, and only while in-air speed is
	/// above 10.
	/// </summary>
	private readonly Vector2 GRAVITYFIELDAIRDRAG = new Vector2(40f, 40f);

	/// <summary>
	/// Returned by aimDirection only while the controls are disabled; otherwise the controls' own
	/// aim is used.
	/// </summary>
	private Vector2 _aimDirection = Vector2.zero;

	protected readonly float BEINGHITWITHBEAMHEALTHRECOVERSPEED = 0.2f;
	/// <summary>
	/// Ranges 0 to 1. It recovers 0.2 per second in update and drains in BeingHitWithBeam; at 0 the
	/// hero is set on fire. If both run every frame, the net drain is 1.0 per second outside a duel
	/// (about one second from full) and 0.33 per second in a duel (about three seconds).
	/// </summary>
	protected float _beingHitWithBeamHealth = 1.0f;

	public LayerMask groundLayerMask;

	/// <summary>
	/// In air, a local speed above 40 on x or 20 on y marks the hero as flailing.
	/// </summary>
	private readonly Vector2 VELOCITYBEFOREFLAIL = new Vector2(40f, 20f);
	/// <summary>
	/// Landing while flailing, flying or falling off a ledge calls getUp when speed exceeds these
	/// limits. Ledge falls double the velocity first, so a y of 16 counts as 32, which is above 30.
	/// </summary>
	private readonly Vector2 VELOCITYBEFOREGETUP = new Vector2(60f, 30f);

	/// <summary>
	/// Normal of the last ground hit; it turns the scalar ground speed into a velocity along the
	/// surface.
	/// </summary>
	protected Vector2 _groundNormal = Vector2.up;
	/// <summary>
	/// Shared by Boost and Kick; the next fixedUpdate consumes it through takeOff.
	/// </summary>
	private Vector2 _boostVelocity = Vector2.zero;
	private Vector2 _freezeVelocity = Vector2.zero;
	/// <summary>
	/// Position at the end of the previous updateOnGround, used to measure the real speed while
	/// rolling.
	/// </summary>
	private Vector2 _lastPosition = Vector2.zero;
	/// <summary>
	/// +1 or -1 from the last non-zero horizontal input; it is kept when the input returns to zero.
	/// </summary>
	private float _shootDirection = 1f;
	private Vector2 _acidVelocity = new Vector2(0f, 20f);
	private Vector2 _fireVelocity = new Vector2(0f, 10f);
	/// <summary>
	/// While false, fixedUpdate forces _isGrounded off and land returns at once.
	/// </summary>
	protected bool _canLand = true;

	private float _isGettingUpTime = 0f;
	private float _onFireTime = 0.0f;
	private float _onFire2ndTime = 0.0f;
	private readonly float ONFIRE2NDTIMEOUT = 10.0f;
	/// <summary>
	/// Counts fire jumps taken while already burning; checkIfDieOfFire kills once it reaches
	/// ONFIREJUMPS.
	/// </summary>
	private int _onFireJumps = 0;
	private readonly int ONFIREJUMPS = 3;
	private float _onAcidTime = 0.0f;
	private float _onAcid2ndTime = 0.0f;
	private readonly float ONACIDTIMEOUT = 3.5f;
	private readonly float ONACID2NDTIMEOUT = 6f;
	/// <summary>
	/// Counts down in update; any positive value means invincible. beInvincible overwrites it
	/// rather than adding to it.
	/// </summary>
	private float _invincibleTime = 0.0f;
	private float _idleTime = 0.0f;
	private bool _hasMoved = false;
	protected bool _isInBeamDuel = false;
	protected bool _isInBeamDuelDefending = false;
	protected Hero _beamDuelOtherHero;
	protected BeamDuel _beamDuel;

	/// <summary>
	/// Seconds of burning after which the next grounded check kills the hero; subclasses may
	/// override.
	/// </summary>
	protected virtual float ONFIRETIMEOUT
	{
		get { return 3.5f; }
	}

	public bool canDie = true;

	public DangerColliderTrigger dangerColliderTrigger;
	public ColliderTrigger waterColliderTrigger;
	public ColliderTrigger gravityFieldColliderTrigger;
	public ColliderTrigger fatColliderTrigger;
	public ColliderTrigger fatBounceColliderTrigger;
	public ColliderTrigger acidColliderTrigger;

	public Collider2D fire;

	public AudioClip cakePowerUpSound;
	public AudioClip cakePowerDownSound;
	public AudioClip splashSound;
	public AudioClip landHardSound;
	public AudioClip dieSound;

	public GameObject virtualJoystick;
	public HeroExplosion heroExplosion;

	/// <summary>
	/// Set when Remove is called on an inactive object; update performs the removal once the object
	/// runs again.
	/// </summary>
	private bool _wantsToBeRemoved = false;

	public ControlsIndicators.ControlAction[] controlActions;

	protected SoundManager _soundManager;
	private SceneManager _sceneManager;
	private GameManager _gameManager;
	/// <summary>
	/// A single reusable delayer, so EnableColliders and DisableColliders can cancel a pending
	/// re-enable started by BeCarried.
	/// </summary>
	private CallDelayer _enableCollidersDelayedCall;

	public delegate void ChangedIsHighDefHero(bool isHighDefHero);
	public event ChangedIsHighDefHero onChangedIsHighDefHero;

	public delegate void ChangedShowGroundParticles(bool showParticles);
	public event ChangedShowGroundParticles onChangedShowGroundParticles;

	private bool _isHighDefHero = false;

	/// <summary>
	/// Setter only; the event fires only when the value actually changes.
	/// </summary>
	public bool isHighDefHero
	{
		set
		{
			if (value != _isHighDefHero)
			{
				_isHighDefHero = value;
				if (onChangedIsHighDefHero != null)
				{
					onChangedIsHighDefHero(_isHighDefHero);
				}
			}
		}
	}

	/// <summary>
	/// Forwards every assignment to listeners, even a repeated value, since nothing is stored.
	/// </summary>
	public bool showGroundParticles
	{
		set
		{
			if (onChangedShowGroundParticles != null)
			{
				onChangedShowGroundParticles(value);
			}
		}
	}

	protected Controls _controls;
	private Collider2D[] _colliders;
	private HeroMover[] _heroMovers;
	protected WalkMover _walkMover;
	protected JumpMover _jumpMover;
	protected GravityMover _gravityMover;
	protected AirControlMover _airControlMover;
	/// <summary>
	/// Momentum part of the air velocity, in the hero's rotated frame; its sum with
	/// _airControlVelocity is rotated to world space in updateInAir.
	/// </summary>
	private Vector2 _inAirVelocity;
	/// <summary>
	/// Steering part of the air velocity added by movers; updateInAir zeroes an axis of it when
	/// physics has changed that axis.
	/// </summary>
	private Vector2 _airControlVelocity;
	/// <summary>
	/// Signed speed along the ground; movers add to it by ref in updateOnGround, and land or getUp
	/// seed or clear it.
	/// </summary>
	private float _onGroundVelocity;
	/// <summary>
	/// Set by takeOff so the next updateInAir keeps the velocity just written, instead of
	/// reconciling it against the rigidbody.
	/// </summary>
	private bool _takeOff;
	/// <summary>
	/// Seconds during which fixedUpdate skips the ground raycasts, so a take-off is not undone by
	/// the floor it started from.
	/// </summary>
	protected float _preventLandTimeOut;
	private bool _inactiveTime = false;
	/// <summary>
	/// Latest safe spot touched; it becomes the respawn spot (_safeSpot) only on a grounded step.
	/// </summary>
	private SafeSpot _tempSafeSpot;
	private SafeSpot _safeSpot;
	private SafeArea _safeArea;

	protected bool _isDying;
	protected bool _isDyingOfFire;
	protected bool _isDyingOfAcid;
	protected bool _isOnFire;
	private bool _isOnAcid;
	protected bool _isGrounded;
	protected bool _isGettingUp;
	protected bool _isFlailing;
	private bool _isFalling;
	protected bool _isFallingOutLevel;
	private bool _isCloseToLedge;
	private bool _wasCloseToLedge;
	private Vector2 _lastLedgePosition;
	private bool _isFallingOffLedge;
	private bool _isBoosting;
	private bool _justBoosted;   
	protected bool _isKicked;
	protected bool _justKicked;
	protected bool _isFlying;
	private bool _isInWater;
	protected bool _isInGravityField;
	private bool _isFrozen;
	private bool _isFat;
	private bool _isRolling;
	private float _maxRollingSpeed;
	private RollDirection _rollDirection;
	private bool _isTransformingToFat;
	private bool _isTransformingToNormal;
	private bool _isPunched;
	private bool _isDancing;
	private bool _canShoot;
	private bool _isShooting;
	private bool _wasShooting;
	protected bool _isEnteringPortal;
	/// <summary>
	/// Public so HOTween can tween it by name in enterPortal, from 1 to 100 over 0.25 s.
	/// </summary>
	[HideInInspector]
	public float _enteringPortalForce;
	private Portal _portalEntering;
	/// <summary>
	/// Set by the acid trigger callback and handled on the next fixedUpdate, so the acid response
	/// runs inside the physics step.
	/// </summary>
	private bool _acidCollided;

	public bool isInvincible
	{
		get { return _invincibleTime > 0f; }
	}

	public float idleTime
	{
		get { return _idleTime; }
	}

	public bool hasMoved
	{
		get { return _hasMoved; }
	}

	public BeamDuel beamDuel
	{
		get { return _beamDuel; }
	}

	public Controls controls
	{
		get { return _controls; } 
	}

	#region Public propterties
	/// <summary>
	/// Reads the controls' aim while they are enabled, else the value last set here.
	/// </summary>
	public Vector2 aimDirection
	{
		get
		{
			if(_controls.isEnabled)
			{
				return _controls.aimDirection;
			}
			else
			{
				return _aimDirection;
			}
		}
		set
		{
			_aimDirection = value;
		}
	}

	public Vector2 moveDirection
	{
		get
		{
			return _controls.moveDirection;
		}
	}

	public float horMoveDirection
	{
		get
		{
			return _controls.horMoveDirection;
		}
	}

	/// <summary>
	/// World-space rigidbody velocity, not the rotated local frame used by the air and ground
	/// logic.
	/// </summary>
	public Vector2 totalVelocity
	{
		get { return rigidbody2D.velocity; }
	}

	/// <summary>
	/// Setting the player recomputes canShoot, since shooting depends on the player's hat and
	/// progress.
	/// </summary>
	public Player player
	{
		get
		{
			return _controls.player; 
		}
		set
		{
			_controls.player = value;
			checkCanShoot();
		}
	}

	public bool isDying
	{
		get
		{
			return _isDying;
		}
	}
	public bool isDyingOfFire
	{
		get
		{
			return _isDyingOfFire;
		}
	}
	public bool isDyingOfAcid
	{
		get
		{
			return _isDyingOfAcid;
		}
	}
	public bool isOnFire
	{
		get
		{
			return _isOnFire;
		}
	}
	public bool isOnAcid
	{
		get
		{
			return _isOnAcid;
		}
	}
	public bool isGrounded
	{
		get
		{
			return _isGrounded;
		}
	}
	public bool isGettingUp
	{
		get
		{
			return _isGettingUp;
		}
	}

	public bool isWalking
	{
		get
		{
			return _walkMover.isWalking;
		}
	}

	public bool isFlailing
	{
		get
		{
			return _isFlailing;
		}
		set
		{
			_isFlailing = value;
		}
	}
	public bool isFalling
	{
		get
		{
			return _isFalling;
		}
	}
	public bool isFallingOutLevel
	{
		get
		{
			return _isFallingOutLevel;
		}
	}
	public bool isFallingOffLedge
	{
		get
		{
			return _isFallingOffLedge;
		}
	}
	public bool isBoosting
	{
		get
		{
			return _isBoosting;
		}
	}
	public bool isKicked
	{
		get
		{
			return _isKicked;
		}
	}
	public bool isFlying
	{
		get
		{
			return _isFlying;
		}
	}
	public bool isInWater
	{
		get
		{
			return _isInWater;
		}
	}
	public bool isInGravityField
	{
		get
		{
			return _isInGravityField;
		}
	}
	public bool isFrozen
	{
		get
		{
			return _isFrozen;
		}
	}
	public bool isFat
	{
		get
		{
			return _isFat;
		}
	}
	public bool isRolling
	{
		get { return _isRolling; }
	}
	public RollDirection rollDirection
	{
		get { return _rollDirection; }
	}
	public bool isTransformingToFat
	{
		get { return _isTransformingToFat; }
	}
	public bool isTransformingToNormal
	{
		get { return _isTransformingToNormal; }
	}
	public bool isPunched
	{
		get { return _isPunched; }
	}
	public bool isDancing
	{
		get { return _isDancing; }
	}
	public bool canShoot
	{
		get { return _canShoot; }
	}
	public bool isShooting
	{
		get { return _isShooting; }
	}
	public bool isEnteringPortal
	{
		get
		{
			return _isEnteringPortal; 
		}
	}
	#endregion

	/// <summary>
	/// Order matters: movers must be sorted and subscribed, and triggers wired, before reset calls
	/// their Reset methods; SnapToGround then sets _isGrounded so the first physics step starts on
	/// the ground.
	/// </summary>
	private void Awake()
	{	
		_controls = GetComponent<Controls>();
		_colliders = GetComponents<Collider2D>();
		_heroMovers = GetComponents<HeroMover>();
		// Ascending moveIndex. A mover with index 1 runs before one with 3 in every update loop,
		// so later movers see the earlier ones' changes to the shared velocities.
		Array.Sort(_heroMovers, delegate(HeroMover x, HeroMover y) { return x.moveIndex - y.moveIndex; });
		foreach(HeroMover heroMover in _heroMovers)
		{
			heroMover.onLand += handleOnHeroMoverLand;
			heroMover.onTakeOff += handleOnHeroMoverTakeOff;
		}
		_walkMover = GetComponent<WalkMover>();
		_jumpMover = GetComponent<JumpMover>();
		_gravityMover = GetComponent<GravityMover>();
		_airControlMover = GetComponent<AirControlMover>();

		_soundManager = ObjectPool.soundManager;
		_sceneManager = ObjectPool.sceneManager;
		_gameManager = ObjectPool.gameManager;

		_enableCollidersDelayedCall = new CallDelayer();

		fatColliderTrigger.onTrigger += handleFatColliderTrigger;
		fatBounceColliderTrigger.onFirstTrigger += handleFatBounceColliderTrigger;
		acidColliderTrigger.onFirstTrigger += handleAcidColliderTrigger;

		_controls.onButtonDown[(int)Controls.Button.AnyButton] += handleAnyButton;
		_controls.onButtonDown[Controls.SUICIDE] += handleSuicide;
		_controls.onButtonDown[Controls.KILLOTHERS] += handleKillEverythingElse;
		_controls.onButtonDown[Controls.UNLOCKALL] += handleProgressUnlockAll;
		_controls.onButtonDown[Controls.WIPEPROGRESS] += handleProgressWipe;

		if (heroExplosion != null)
		{
			heroExplosion.hero = this;
		}

		SnapToGround();
		reset();
		awake();
	}

	/// <summary>
	/// Cancels any pending delayed collider re-enable and detaches the control handlers added in
	/// Awake.
	/// </summary>
	private void OnDestroy()
	{
		_enableCollidersDelayedCall.Cancel();

		_controls.onButtonDown[(int)Controls.Button.AnyButton] -= handleAnyButton;
		_controls.onButtonDown[Controls.SUICIDE] -= handleSuicide;
		_controls.onButtonDown[Controls.KILLOTHERS] -= handleKillEverythingElse;
		_controls.onButtonDown[Controls.UNLOCKALL] -= handleProgressUnlockAll;
		_controls.onButtonDown[Controls.WIPEPROGRESS] -= handleProgressWipe;
	}

	protected override void awake()
	{
		base.awake();
	}

	/// <summary>
	/// Caches the level's safe area, which update scans every frame for the out-of-bounds death.
	/// </summary>
	protected override void lateAwake(Level level)
	{
		base.lateAwake(level);

		_safeArea = _level.safeArea;

		checkCanShoot();
	}

	protected override void start()
	{		
		_lastPosition = transform.position;
		
		base.start();
	}

	private void checkCanShoot()
	{
		// True only with a player, the keys hat and game progress of at least 1. It is recomputed
		// every fixedUpdate, so hat changes take effect on the next step.
		_canShoot = _controls.player != null && _controls.player.currentHat == Hat.HAT_KEYS && _controls.player.user.progress.gameProgress >= 1f;
	}

	private void handleOnHeroMoverLand()
	{
		land();
	}

	/// <summary>
	/// Casts along the hero's local down and, on a hit, places the hero 0.5 above the hit point
	/// along the local up axis. _isGrounded is set even when nothing is hit.
	/// </summary>
	public void SnapToGround()
	{
		float hrz = - transform.localEulerAngles.z;

		Ray2D ray = new Ray2D(transform.position, MathLap.RotateVec2(new Vector2(0, -1.5f), hrz));
		RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction, 1.0f, groundLayerMask);
		
		Debug.DrawRay(ray.origin, ray.direction, Color.red, 1.0f);

		if(hit.collider != null)
		{
			_groundNormal = hit.normal;
			transform.position = new Vector3( hit.point.x, hit.point.y, transform.position.z ) + (Vector3)MathLap.RotateVec2(new Vector2(0, 0.5f), hrz);
			// Ground pieces belonging to a Rainbow are found through the hit collider's parent;
			// standing on one calls its Fall.
			Rainbow rainbow = hit.collider.transform.parent.GetComponent<Rainbow>();
			if(rainbow != null)
			{
				rainbow.Fall();
			}
		}

		_isGrounded = true;
	}

	/// <summary>
	/// Landing checks for fire or acid death, then decides on a get-up from the combined air
	/// velocity. It then converts that velocity into a speed along the ground and hands it to the
	/// walk mover, so momentum carries over from air to ground.
	/// </summary>
	protected void land()
	{
		if (!_canLand)
		{
			return;
		}
		checkIfDieOfFire();

		Vector2 velocity = _airControlVelocity + _inAirVelocity;

		if (!_isOnFire && !_isOnAcid)
		{
			if(_isFlailing || _isFlying || _isFallingOffLedge)
			{
				// Ledge falls use a factor of 2, so a fall at y = -16 compares as 32 against the
				// limit of 30 and triggers getUp.
				float step = _isFallingOffLedge ? 2.0f : 1.0f;
				if(Mathf.Abs(velocity.x * step) > VELOCITYBEFOREGETUP.x 
				   || Mathf.Abs(velocity.y * step) > VELOCITYBEFOREGETUP.y
				   || _isFlying)
				{
					getUp();
				}
				_isFlailing = _isFallingOffLedge = false;
			}
		}

		_onGroundVelocity = 0.0f;

		// The angle includes the camera's rotation; rotating the velocity back by it leaves the x
		// part as the speed along the ground.
		float hrz = -transform.localEulerAngles.z + _level.gameCam.transform.localEulerAngles.z;
		float againstGroundVelocity = MathLap.RotateVec2(velocity, -hrz).x;	

		SnapToGround();

		if(_isFat)
		{
			_walkMover.ResetOnGroundVelocity();
			// A fat hero keeps no momentum on landing; a vertical speed above 3 adds a camera
			// shake and the hard-landing sound.
			if(Mathf.Abs(velocity.y) > 3f)
			{
				_level.gameCam.shakeChannels[GameCam.SHAKECHANNEL_DIE].FadeOut(0.25f, 0.25f);
				_soundManager.PlaySoundEffect(landHardSound);
			}
		}
		else
		{
			_walkMover.SetGroundVelocity(againstGroundVelocity);
		}
	}

	/// <summary>
	/// Runs four independent checks; die returns early once _isDying is set, so several true checks
	/// in one call do no extra work.
	/// </summary>
	private void checkIfDieOfFire()
	{
		if (_onFireTime >= ONFIRETIMEOUT && _isGrounded)
		{
			_isDyingOfFire = true;
			die();
		}
		
		if (_isOnFire && _onFireJumps >= ONFIREJUMPS)
		{
			_isDyingOfFire = true;
			die();
		}

		// Acid kills after 3.5 s on the ground, or after 6 s when still airborne, through the
		// second acid timer.
		if(_onAcidTime >= ONACIDTIMEOUT && _isGrounded)
		{
			_isDyingOfAcid = true;
			die();
		}

		if(_onAcid2ndTime >= ONACID2NDTIMEOUT && !_isGrounded)
		{
			_isDyingOfAcid = true;
			die();
		}
	}

	private void handleOnHeroMoverTakeOff(Vector2 takeOffVelocity, bool resetVelocity, float preventLandTimeOut)
	{
		takeOff(takeOffVelocity, resetVelocity, preventLandTimeOut);
	}

	/// <summary>
	/// Merges the take-off velocity into the air velocity and hands the body to the in-air update.
	/// With resetVelocity, each axis keeps whichever value goes further in the take-off's
	/// direction, and a grounded hero takes the take-off velocity outright. Without it, ground
	/// speed is turned into air velocity and the take-off is added.
	/// </summary>
	protected virtual void takeOff(Vector2 takeOffVelocity, bool resetVelocity, float preventLandTimeOut)
	{
		if (_isDying)
		{
			return;
		}

		if (resetVelocity)
		{
			Vector2 t = new Vector2(_inAirVelocity.x, _inAirVelocity.y);

			// Example: with in-air x at 5, a take-off x of 8 wins, 3 leaves 5, and -2 wins because
			// it is negative and below 5.
			if(takeOffVelocity.x >= 0 && takeOffVelocity.x > _inAirVelocity.x)
			{
				t.x = takeOffVelocity.x;
			}
			if(takeOffVelocity.x <= 0 && takeOffVelocity.x < _inAirVelocity.x)
			{
				t.x = takeOffVelocity.x;
			}

			if(takeOffVelocity.y >= 0 && takeOffVelocity.y > _inAirVelocity.y)
			{
				t.y = takeOffVelocity.y;
			}
			if(takeOffVelocity.y <= 0 && takeOffVelocity.y < _inAirVelocity.y)
			{
				t.y = takeOffVelocity.y;
			}

			_inAirVelocity = t;
			
			if (_isGrounded)
			{
				_inAirVelocity = takeOffVelocity;
			}
		}
		else
		{
			if (!_isEnteringPortal && _isGrounded)
			{
				// Converts the ground speed into a vector with the ground normal in the same way
				// updateOnGround does, so walking speed carries into the jump.
				_inAirVelocity = MathLap.RotateVec2(_onGroundVelocity * MathLap.RotateVec2(_groundNormal, Vector2.up), transform.localEulerAngles.z);
			}
			_inAirVelocity += takeOffVelocity;
		}

		rigidbody2D.velocity = _inAirVelocity;
		_preventLandTimeOut = preventLandTimeOut;
		_isGrounded = false;
		_takeOff = true;
	}

	/// <summary>
	/// Per-frame logic; most of it stops while frozen, but idle time, removal, the fire collider
	/// and beam health keep running.
	/// </summary>
	protected override void update()
	{
		base.update();

		_idleTime += Time.deltaTime;

		// In demo mode an idle joined player leaves; if it is the last joined player, the game
		// goes back to the first level instead.
		if (_gameManager.inDemoMode && _controls.player.isJoined && _idleTime > DEMO_IDLE_TIMEOUT)
		{
			if(_controls.player.manager.joinedPlayers.Count <= 1)
			{
				_sceneManager.GoToFirstLevel(SceneManager.TransitionEffect.FadeToBlack);
			}
			else
			{
				_controls.player.Leave();
			}
		}

		if (_wantsToBeRemoved)
		{
			remove();
		}

		if(virtualJoystick != null)
		{
			virtualJoystick.transform.localPosition = 3f * _controls.virtualJoystickPosition;
		}

		// The fire collider exists only while burning.
		fire.enabled = _isOnFire;

		_beingHitWithBeamHealth = Mathf.MoveTowards(_beingHitWithBeamHealth, 1f, BEINGHITWITHBEAMHEALTHRECOVERSPEED * Time.deltaTime);

		if (_isFrozen)
		{
			return;
		}

		// While invincible, the danger trigger's first hit is reset every frame.
		if (_invincibleTime > 0f)
		{
			_invincibleTime -= Time.deltaTime;
			dangerColliderTrigger.ResetFirst();
		}
		
		if (!_isDying)
		{
			bool isInSafeBounds = false;
			// Every bound is tested; being inside any one of them is enough.
			foreach(SafeAreaBounds bounds in _safeArea.safeAreaBounds)
			{
				if(bounds.bounds.Contains(_position))
				{
					isInSafeBounds = true;
				}
			}

			// A cheat move force keeps renewing a one-second invincibility.
			if(_controls.cheatMoveForce > 0f)
			{
				beInvincible(1f);
			}

			if(!isInSafeBounds)
			{
				if(onHeroOutsideSafeBounds != null)
				{
					onHeroOutsideSafeBounds(this);
				}
				die(true);
			}
			else if(dangerColliderTrigger.isTriggered)
			{
				die();
			}

			if(_isOnFire)
			{
				_onFireTime += Time.deltaTime;
				_onFire2ndTime += Time.deltaTime;

				// Water puts out fire and clears its timers at once; acid is cleared here and its
				// timers reset on the next frame through the else branch.
				if(_isInWater)
				{
					_isOnFire = false;
					_onFireTime = 0.0f;
					_onFire2ndTime = 0.0f;
				}
			}
			else
			{			
				_onFireTime = 0.0f;
				_onFire2ndTime = 0.0f;
			}

			if(_isOnAcid)
			{
				_onAcidTime += Time.deltaTime;
				_onAcid2ndTime += Time.deltaTime;

				if(_isInWater)
				{
					_isOnAcid = false;
				}
			}
			else
			{			
				_onAcidTime = 0.0f;
				_onAcid2ndTime = 0.0f;
			}
		}
	}

	/// <summary>
	/// Any button press counts as activity for the demo idle timeout and for hasMoved.
	/// </summary>
	private void handleAnyButton(Controller controller)
	{
		_idleTime = 0f;
		_hasMoved = true;
	}

	/// <summary>
	/// Per physics step, in order: fat triggers, freeze, death checks, queued acid, kick and boost,
	/// ground detection, dance and shoot, the ground or air update, then water entry and exit.
	/// </summary>
	protected override void fixedUpdate()
	{
		if (!_canLand)
		{
			_isGrounded = false;
		}	

		if(_isFat)
		{
			Vector2 relativeVelocity = MathLap.RotateVec2(rigidbody2D.velocity, transform.localEulerAngles.z);
			if(relativeVelocity.magnitude > 0f)
			{
				// Triggers sit ahead of the motion in the local frame. Grounded and moving left
				// gives (-1,1) normalised times 0.5, about (-0.35, 0.35).
				fatColliderTrigger.transform.localPosition = _isGrounded ? new Vector2(Mathf.Sign(relativeVelocity.x), 1f).normalized * 0.5f : 
					relativeVelocity.normalized * 0.5f;
				fatBounceColliderTrigger.transform.localPosition = new Vector2(Mathf.Sign(relativeVelocity.x), 1f).normalized * 1f;
			}

			fatColliderTrigger.gameObject.SetActive(true);
			fatBounceColliderTrigger.gameObject.SetActive(true);
		}
		else
		{
			fatColliderTrigger.gameObject.SetActive(false);
			fatBounceColliderTrigger.gameObject.SetActive(false);
		}
		
		if (_isFrozen)
		{
			// A frozen hero is held still every step, and everything below is skipped.
			rigidbody2D.velocity = Vector2.zero;
			return;
		}

		checkIfDieOfFire();

		// Captured before the ground rays, so land runs only on the step where the hero goes from
		// air to ground.
		bool wasGrounded = _isGrounded;

		// The acid bounce is applied before enterAcid, so an invincible hero still bounces but is
		// not marked as covered in acid.
		if(_acidCollided)
		{
			acidColliderTrigger.ResetFirst();
			_acidCollided = false;
			acidBounce();
			enterAcid();
		}

		// Kick and Boost only queue their velocity; the take-off happens here so it uses the
		// physics step.
		if (_justKicked)
		{
			_justKicked = false;
			_isKicked = true;
			takeOff(_boostVelocity, true, 0.25f);
		}
		if (_justBoosted)
		{
			_justBoosted = false;
			_isBoosting = true;
			takeOff(_boostVelocity, true, 0.25f);
		}

		if (_preventLandTimeOut > 0 )
		{
			_preventLandTimeOut -= Time.deltaTime;	
		}
		else if(!_isGrounded)
		{		
			// Two short rays 0.05 either side of centre, each reaching 0.55 down, report ground if
			// either hits.
			float hrz = -transform.localEulerAngles.z;

			Ray2D ray1 = new Ray2D((Vector2)transform.position + MathLap.RotateVec2(new Vector2(-0.05f, 0f), hrz), 
			                       MathLap.RotateVec2(new Vector2(0f, -0.55f), hrz));
			Ray2D ray2 = new Ray2D((Vector2)transform.position + MathLap.RotateVec2(new Vector2(0.05f, 0f), hrz), 
			                       MathLap.RotateVec2(new Vector2(0f, -0.55f), hrz));
			
			RaycastHit2D hit1 = Physics2D.Raycast(ray1.origin, ray1.direction, 0.55f, groundLayerMask);
			RaycastHit2D hit2 = Physics2D.Raycast(ray2.origin, ray2.direction, 0.55f, groundLayerMask);
			
			if(hit1.collider != null || hit2.collider != null)
			{
				_isGrounded = true;
			}
			
			Debug.DrawRay(ray1.origin, ray1.direction * 0.55f);
			Debug.DrawRay(ray2.origin, ray2.direction * 0.55f);
		}

		// Dancing needs the dance button and no get-up, death, acid, fire or fat state.
		_isDancing = _controls.isPressed[Controls.DANCE]
			&& !_isGettingUp && !_isDying && !_isOnAcid && !_isOnFire && !_isTransformingToFat && !_isTransformingToNormal && !_isFat;

		checkCanShoot();
		if (_canShoot)
		{
			_isShooting = _controls.isPressed[Controls.SHOOT];
			if (_controls.horMoveDirection > 0)
			{
				_shootDirection = 1f;
			}
			else if (_controls.horMoveDirection < 0)
			{
				_shootDirection = -1f;
			}
			// A rainbow is fired only on the step the shoot button goes down, not while it is
			// held.
			if (_isShooting && !_wasShooting)
			{
				Rainbow rainbow = ObjectPool.GetResource("Rainbow").GetComponent<Rainbow>();
				rainbow.transform.parent = _level.transform;
				rainbow.Shoot(transform.position, new Vector2(_shootDirection, 0f), transform.localEulerAngles.z);
			}
			_wasShooting = _isShooting;
		}
		else
		{
			_isShooting = false;
		}

		// Grounded is set for the whole step, so land runs at most once per touchdown.
		if (_isGrounded && _canLand)
		{
			if (!wasGrounded)
			{				
				land();
			}

			updateOnGround();
		}
		else
		{
			updateInAir();
		}

		// The water trigger is compared with the stored flag so the enter and exit events fire
		// only on changes.
		if (!_isInWater && waterColliderTrigger.isTriggered)
		{
			enterWater(rigidbody2D.velocity);
		}
		else if(_isInWater && !waterColliderTrigger.isTriggered)
		{
			exitWater(rigidbody2D.velocity);
		}
	}

	/// <summary>
	/// Clears the air states and keeps the safe spot, detects ledges and the get-up delay, and
	/// re-snaps to the ground or takes off when nothing is below. It then lets movers build the
	/// ground speed, runs the fat rolling state, and writes the velocity along the ground normal.
	/// </summary>
	private void updateOnGround()
	{
		float hrz = -transform.localEulerAngles.z;

		_isBoosting = false;
		_isKicked = false;
		_isInGravityField = false;

		_safeSpot = _tempSafeSpot;

		Ray2D ray1 = new Ray2D((Vector2)transform.position - MathLap.RotateVec2(new Vector2(0.5f, 0), hrz), 
		                       MathLap.RotateVec2(new Vector2(0, -1), hrz));
		Ray2D ray2 = new Ray2D((Vector2)transform.position + MathLap.RotateVec2(new Vector2(0.5f, 0), hrz), 
		                       MathLap.RotateVec2(new Vector2(0, -1), hrz));

		RaycastHit2D hit1 = Physics2D.Raycast(ray1.origin, ray1.direction, 1.5f, groundLayerMask);
		RaycastHit2D hit2 = Physics2D.Raycast(ray2.origin, ray2.direction, 1.5f, groundLayerMask);

		// Exactly one side ray hitting means an edge is near; the hit collider's transform
		// position, not the hit point, is stored for the ledge-fall test in updateInAir.
		if(hit1.collider == null && hit2.collider != null)
		{
			_isCloseToLedge = true;
			_lastLedgePosition = hit2.collider.transform.position;
		}
		else if(hit1.collider != null && hit2.collider == null)
		{
			_isCloseToLedge = true;
			_lastLedgePosition = hit1.collider.transform.position;
		}
		else
		{
			_isCloseToLedge = false;
		}
		_wasCloseToLedge = _isCloseToLedge;

		// During a get-up, jumping is blocked and movers are skipped, so the hero stands still for
		// GETUPTIME.
		if (_isGettingUp)
		{
			_onGroundVelocity = 0f;
			_jumpMover.allowJumping = false;
			_isGettingUpTime += Time.deltaTime;
			if (_isGettingUpTime >= GETUPTIME)
			{
				_isGettingUpTime = 0.0f;
				_isGettingUp = false;
				_onGroundVelocity = 0f;
				_walkMover.ResetOnGroundVelocity();
			}
		}
		else
		{
			_jumpMover.allowJumping = true;
		}
		
		Ray2D ray = new Ray2D(transform.position, MathLap.RotateVec2(new Vector2(0f, -1.5f), hrz));
		RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction, 1f, groundLayerMask);
		
		if(hit.collider != null)
		{
			_groundNormal = hit.normal;
			transform.position = new Vector3( hit.point.x, hit.point.y, transform.position.z ) + (Vector3)MathLap.RotateVec2(new Vector2(0, 0.5f), hrz);
		}
		else
		{
			Ray2D ray3 = new Ray2D((Vector2)transform.position - MathLap.RotateVec2(new Vector2(0.1f, 0), hrz), 
			                       MathLap.RotateVec2(new Vector2(0, -1), hrz));
			Ray2D ray4 = new Ray2D((Vector2)transform.position + MathLap.RotateVec2(new Vector2(0.1f, 0), hrz), 
			                       MathLap.RotateVec2(new Vector2(0, -1), hrz));
			
			RaycastHit2D hit3 = Physics2D.Raycast(ray3.origin, ray1.direction, 1.0f, groundLayerMask);
			RaycastHit2D hit4 = Physics2D.Raycast(ray4.origin, ray2.direction, 1.0f, groundLayerMask);

			// Only when the centre ray and both inner rays 0.1 to the sides all miss does the hero
			// leave the ground, with zero take-off and 0.1 s of landing blocked.
			if(hit3.collider == null && hit4.collider == null)
			{
				takeOff(Vector2.zero, false, 0.1f);
			}
		}

		_airControlVelocity = Vector2.zero;
		_onGroundVelocity = 0.0f;

		foreach (HeroMover mover in _heroMovers)
		{
			if (!_isGettingUp)
			{
				mover.UpdateOnGround(ref _onGroundVelocity);
			}
		}

		if(_isFat)
		{
			if(!_isRolling)
			{
				// Rolling starts on a slope whose normal leans past 0.5 sideways, while moving
				// down it faster than 1 in that direction.
				if(MathLap.RotateVec2(_groundNormal, -hrz).x < -0.5f && _onGroundVelocity < -1f)
				{
					_rollDirection = RollDirection.Left;
				}
				else if(MathLap.RotateVec2(_groundNormal, -hrz).x > 0.5f && _onGroundVelocity > 1f)
				{
					_rollDirection = RollDirection.Right;
				}
				else
				{
					_rollDirection = RollDirection.None;
				}

				if(_rollDirection != RollDirection.None)
				{
					// The sign of the starting speed is kept. A roll begun at 3 ends when speed
					// drops below 1, and one begun at -3 ends when it rises above -1.
					_maxRollingSpeed = _onGroundVelocity;
					fatColliderTrigger.ResetAll();
					fatBounceColliderTrigger.ResetAll();
					_isRolling = true;
				}
			}
			else
			{
				if(MathLap.RotateVec2(_groundNormal, -hrz).x < -0.5f)
				{
					_rollDirection = RollDirection.Left;
				}
				else if(MathLap.RotateVec2(_groundNormal, -hrz).x > 0.5f)
				{
					_rollDirection = RollDirection.Right;
				}
				else
				{
					_rollDirection = RollDirection.None;
				}

				if(_isRolling && _maxRollingSpeed < 0f && _onGroundVelocity > -1f)
				{
					_isRolling = false;
					_walkMover.Reset();
					_onGroundVelocity = 0f;
					land();
				}
				if(_isRolling && _maxRollingSpeed > 0f && _onGroundVelocity < 1f)
				{
					_isRolling = false;
					_walkMover.Reset();
					_onGroundVelocity = 0f;
					land();
				}
			}

			// Fast ground speed but a real velocity under 1 means the roll is blocked, so the hero
			// pops up with 5 upward.
			if(_isRolling && Math.Abs(_onGroundVelocity) > 4f)
			{
				if(Math.Abs(rigidbody2D.velocity.magnitude) < 1f)
				{
					_isRolling = false;
					takeOff(Vector2.up * 5f, true, 0.25f);
					_walkMover.Reset();
					_onGroundVelocity = 0f;
				}
			}
			
			// Real movement since the last ground step; zero while rolling means the body is
			// stuck.
			Vector2 velocity = ((Vector2)transform.position - _lastPosition) / Time.deltaTime;
			if(_isRolling && velocity == Vector2.zero)
			{
				_isRolling = false;
				takeOff(Vector2.up * 5f, false, 0.25f);
				_walkMover.Reset();
				_onGroundVelocity = 0f;
				land();
			}
		}
		else
		{
			_isRolling = false;
		}

		rigidbody2D.velocity = MathLap.RotateVec2(_onGroundVelocity * MathLap.RotateVec2(_groundNormal, Vector2.up), 0);
		_lastPosition = transform.position;
	}

	/// <summary>
	/// On the frame after takeOff the written velocity is kept as is. Otherwise it reads back the
	/// local velocity, updates the air flags, and reconciles the stored split with what physics
	/// did. It then applies portal pull or the movers and the medium's drag, and writes the sum
	/// back.
	/// </summary>
	private void updateInAir()
	{
		if (_takeOff)
		{
			_takeOff = false;
		}
		else
		{
			Vector2 totalVelocity = MathLap.RotateVec2(rigidbody2D.velocity, transform.localEulerAngles.z);

			if(_isRolling && Mathf.Abs(totalVelocity.x) < 1f)
			{
				_isRolling = false;
				_walkMover.ResetOnGroundVelocity();
			}

			_isInGravityField = !_isShooting && gravityFieldColliderTrigger.isTriggered;
			
			_isFalling = (totalVelocity.y < 0);
			if(_isFalling && !_isFlying && _wasCloseToLedge)
			{
				if(_lastLedgePosition.y > transform.position.y)
				{
					_isFallingOffLedge = true;
				}
			}

			if (_isInWater || _isBoosting || _isInGravityField)
			{
				_isFlailing = _isInGravityField;
				_isKicked = false;
			}
			else if (Mathf.Abs(totalVelocity.x) > VELOCITYBEFOREFLAIL.x || Mathf.Abs(totalVelocity.y) > VELOCITYBEFOREFLAIL.y)
			{
				_isFlailing = true;
			}

			// If physics left the velocity unchanged, the split stays. Otherwise, per axis, a
			// change means a collision or external force, and that axis goes fully to
			// _inAirVelocity while air control is zeroed.
			if(_inAirVelocity + _airControlVelocity == totalVelocity)
			{
				_inAirVelocity = totalVelocity - _airControlVelocity;
			}
			else if(!_isEnteringPortal)
			{
				// Rounding to 5 decimals tolerates float noise from the rotations.
				if(Math.Round(_inAirVelocity.x + _airControlVelocity.x, 5) == Math.Round(totalVelocity.x, 5))
				{
					_inAirVelocity.x = totalVelocity.x - _airControlVelocity.x;
				}
				else
				{
					_inAirVelocity.x = totalVelocity.x;
					_airControlVelocity.x = 0f;
				}
				
				if(Math.Round(_inAirVelocity.y + _airControlVelocity.y, 5) == Math.Round(totalVelocity.y, 5))
				{
					_inAirVelocity.y = totalVelocity.y - _airControlVelocity.y;
				}
				else
				{
					_inAirVelocity.y = totalVelocity.y;
					_airControlVelocity.y = 0f;
				}
			}

			if (_isEnteringPortal)
			{
				// Pull is 25 times the local offset to the portal, capped at 15. An offset of 0.4
				// gives 10, and an offset of 1 gives 25, clipped to 15.
				Vector2 desiredVelocity = 25 * MathLap.RotateVec2((Vector2)_portalEntering.transform.position - (Vector2)transform.position, transform.localEulerAngles.z);
				if(desiredVelocity.magnitude > 15f)
				{
					desiredVelocity = 15f * desiredVelocity.normalized;
				}
				_inAirVelocity = Vector2.MoveTowards(_inAirVelocity, desiredVelocity, _enteringPortalForce * Time.deltaTime);
				_airControlVelocity = Vector2.MoveTowards(_airControlVelocity, Vector2.zero, 1f * Time.deltaTime);
				foreach (HeroMover heroMover in _heroMovers)
				{
					heroMover.UpdateEnteringPortal();
				}
			}
			else
			{
				// Falling out of the level uses gravity alone, so no other mover can steer.
				if (_isFallingOutLevel)
				{
					_gravityMover.UpdateInAir(ref _inAirVelocity, ref _airControlVelocity);
				}
				else
				{
					foreach (HeroMover heroMover in _heroMovers)
					{
						heroMover.UpdateInAir(ref _inAirVelocity, ref _airControlVelocity);
					}
				}	

				if (_isInGravityField)
				{
					if(_inAirVelocity.magnitude > 1f)
					{
						// Retains 1% of the speed per second. At a 0.02 s step the factor is about
						// 0.912. Dropping below 1 restores length 1, so the hero never stops
						// entirely.
						_inAirVelocity *= Mathf.Pow(0.01f, Time.deltaTime);
						if(_inAirVelocity.magnitude < 1f)
						{
							_inAirVelocity = _inAirVelocity.normalized;
						}
					}

					if(_inAirVelocity.magnitude > 10f)
					{
						_inAirVelocity = MathLap.MoveTowards(_inAirVelocity, _inAirVelocity.normalized * 10f, GRAVITYFIELDAIRDRAG * Time.deltaTime);
					}
				}
				else if (_isInWater)
				{
					// Water keeps 5% of the momentum per second, applied frame by frame.
					_inAirVelocity *= Mathf.Pow(0.05f, Time.deltaTime);
				}
				else if(!_isFat || (_isFat && !_isRolling))
				{
					_inAirVelocity = MathLap.MoveTowards(_inAirVelocity, Vector2.zero, AIRDRAG * Time.deltaTime);
				}
			}

			// A fat hero's momentum is capped at length 25.
			if(_isFat && _inAirVelocity.magnitude > 25f)
			{
				_inAirVelocity = _inAirVelocity.normalized * 25f;
			}
		}
		// Rotated back by the hero's angle into world space.
		rigidbody2D.velocity = MathLap.RotateVec2(_inAirVelocity + _airControlVelocity, -transform.localEulerAngles.z);
	}

	private void handleFatColliderTrigger(Collider2D otherCollider)
	{
		if(_isFat)
		{
			// Gingerbread concrete breaks while rolling, or when not rolling above a world speed
			// of 20.
			if(_isRolling || (!_isRolling && totalVelocity.magnitude > 20f))
			{		
				GingerbreadConcrete gingerbreadConcrete = otherCollider.gameObject.GetComponent<GingerbreadConcrete>();
				if(gingerbreadConcrete !=  null)
				{
					_level.gameCam.shakeChannels[GameCam.SHAKECHANNEL_DIE].FadeOut(0.25f, 0.25f);
					gingerbreadConcrete.Explode();
				}
			}
		}
	}

	private void handleFatBounceColliderTrigger(Collider2D otherCollider)
	{
		if(_isFat && _isRolling && !_isGrounded && otherCollider.GetComponent<GingerbreadConcrete>() == null && !_isEnteringPortal)
		{
			_soundManager.PlaySoundEffect(landHardSound);
			// Reverses the horizontal speed at half strength; hitting something on the Danger
			// layer also kills.
			rigidbody2D.velocity = new Vector3(rigidbody2D.velocity.x * -0.5f, rigidbody2D.velocity.y, 0f);
			_level.gameCam.shakeChannels[GameCam.SHAKECHANNEL_DIE].FadeOut(0.5f, 0.5f);
			if(otherCollider.gameObject.layer == LayerMask.NameToLayer( "Danger" ))
			{
				die();
			}
		}
	}

	protected virtual void enterWater(Vector2 totalVelocity)
	{
		_isInWater = true;
		// Entering water puts out fire and clears acid immediately.
		_isOnFire = false;
		_isOnAcid = false;
		_soundManager.PlaySoundEffect(splashSound);
		if(onGetInWater != null)
		{
			onGetInWater(totalVelocity, this);
		}
	}

	protected virtual void exitWater(Vector2 totalVelocity)
	{
		_isInWater = false;
		if(onGetOutWater != null)
		{
			onGetOutWater(totalVelocity, this);
		}
	}

	private void handleAcidColliderTrigger( Collider2D otherCollider )
	{
		// Only flags the hit; fixedUpdate bounces and applies acid.
		_acidCollided = true;
	}

	public void Rotate(float rotation, float duration = 0.25f)
	{
		// The tween eases the local rotation over the given duration; onRotateDone does nothing.
		Quaternion newLocalRotation = Quaternion.Euler(0, 0, rotation);	
		HOTween.To(transform, duration, new TweenParms()
		           .Prop("localRotation", newLocalRotation)
		           .Ease( EaseType.EaseInOutQuad )
		           .OnComplete( onRotateDone ) 
		           );
	}

	public void EnableColliders()
	{
		// Cancels a pending delayed re-enable so it cannot override this explicit call.
		_enableCollidersDelayedCall.Cancel();
		for (int i = 0; i < _colliders.Length; i++)
		{
			_colliders[i].enabled = true;
		}
	}

	public void DisableColliders()
	{
		_enableCollidersDelayedCall.Cancel();
		for (int i = 0; i < _colliders.Length; i++)
		{
			_colliders[i].enabled = false;
		}
	}

	public void Rotate(Level.ScreenRotation screenRotation)
	{
		Quaternion newLocalRotation = Quaternion.identity;	

		// Unknown values fall back to 0 degrees.
		switch (screenRotation)
		{
			case Level.ScreenRotation.Rotate90:
				newLocalRotation = Quaternion.Euler(0, 0, 90);
				break;
			case Level.ScreenRotation.Rotate180:
				newLocalRotation = Quaternion.Euler(0, 0, 180);
				break;
			case Level.ScreenRotation.Rotate270:
				newLocalRotation = Quaternion.Euler(0, 0, 270);
				break;
			default:
				newLocalRotation = Quaternion.Euler(0, 0, 0);
				break;
		}

		HOTween.To(transform, 0.25f, new TweenParms()
		           .Prop("localRotation", newLocalRotation)
		           .Ease( EaseType.EaseInOutQuad )
		           .OnComplete( onRotateDone ) 
		           );

	}

	private void onRotateDone()
	{
	}

	protected void beInvincible(float time)
	{
		_invincibleTime = time;
	}

	public void Boost(Vector2 direction, Vector2 boostForce)
	{
		_justBoosted = true;
		// Force is scaled per axis by the direction, then rotated by the world z angle; the next
		// fixedUpdate applies it with 0.25 s of landing blocked. Air jumps are disabled
		// afterwards.
		_boostVelocity = MathLap.RotateVec2(Vector2.Scale(boostForce, direction), transform.eulerAngles.z);
		_jumpMover.AllowAirJump(false);
	}

	/// <summary>
	/// Like Boost, but also three seconds of invincibility, and it releases the hero from any
	/// carrier.
	/// </summary>
	public void Kick(Vector2 direction, Vector2 kickForce)
	{
		_justKicked = true;
		_boostVelocity = MathLap.RotateVec2(Vector2.Scale(kickForce, direction), transform.eulerAngles.z);
		_jumpMover.AllowAirJump(false);
		beInvincible (3f); 
		BeCarried(null, false);
	}

	#region Cake
	/// <summary>
	/// Becomes fat at once but stays frozen for a 1.5 s transformation.
	/// </summary>
	public void EatCake()
	{
		_isFat = true;
		_isFlailing = false;
		_isTransformingToFat = true;
		Freeze();
		new CallDelayer().DelayCall(ateCake, 1.5f);
		_soundManager.PlaySoundEffect(cakePowerUpSound);
	}

	private void ateCake()
	{
		UnFreeze();
		_isTransformingToFat = false;
	}

	public void LoseCake()
	{
		loseCake();
	}

	/// <summary>
	/// Frozen for 1.5 s while shrinking; lostCake then grants two seconds of invincibility and
	/// restores air jumps.
	/// </summary>
	private void loseCake()
	{
		_isDying = false;
		_isRolling = false;
		_isTransformingToNormal = true;
		Freeze();
		new CallDelayer().DelayCall(lostCake, 1.5f);
		_soundManager.PlaySoundEffect(cakePowerDownSound);
	}

	private void lostCake()
	{
		beInvincible(2f);
		_isFat = false;
		UnFreeze();
		_isTransformingToNormal = false;
		resetVelocity();
		_jumpMover.AllowAirJump(true);
	
	}
	#endregion
	/// <summary>
	/// Sets z to 10 and makes the closest safe spot to the new position both the current and the
	/// pending respawn spot.
	/// </summary>
	public void SetPosition(Vector2 position)
	{
		setPosition(position);		
		_tempSafeSpot = _safeSpot = findClosestSafeSpot(position);
	}

	private void setPosition(Vector2 position)
	{
		transform.position = new Vector3(position.x, position.y, 10f);
	}

	private void removeCamFollowPoint()
	{
		CamFollowPoint camFollowPoint = gameObject.GetComponentInChildren<CamFollowPoint>();
		if(camFollowPoint != null)
		{
			Destroy(camFollowPoint.gameObject);
		}
	}

	/// <summary>
	/// Only spots matching the level's current screen rotation are remembered.
	/// </summary>
	public void OnSafeSpotColliderTrigger(SafeSpot safeSpot)
	{
		if(safeSpot.screenRotation == _level.screenRotation)
		{
			_tempSafeSpot = safeSpot;
		}
	}

	/// <summary>
	/// Returns the given spot if it can respawn under the current rotation and group. Otherwise it
	/// searches from the hero's position when the spot is null, or from the spot's coordinates.
	/// </summary>
	private SafeSpot findClosestSafeSpot(SafeSpot safeSpot)
	{
		if(safeSpot != null && safeSpot.canRespawn( _level.screenRotation, _level.safeSpotGroup))
		{
			DebugDraw2D.Circle(safeSpot.transform.position, Vector2.one * 1.5f, Color.yellow, 1f);
			return safeSpot;
		}
		else
		{
			Debug.LogWarning("Safe spot not available; searching closest safe spot");
			if(safeSpot == null)
			{
				DebugDraw2D.Cross(transform.position, Vector2.one * 1.5f, Color.yellow, 1f);
				return findClosestSafeSpot(new Vector2(transform.position.x, transform.position.y));
			}
			else
			{
				DebugDraw2D.Cross(safeSpot.transform.position, Vector2.one * 1.5f, Color.yellow, 1f);
				return findClosestSafeSpot(new Vector2(safeSpot.x, safeSpot.y));
			}
		}
	}

	public SafeSpot FindClosestSafeSpot(Vector2 position)
	{
		return findClosestSafeSpot(position);
	}

	private SafeSpot findClosestSafeSpot(Vector2 position)
	{
		return _level.safeSpotsGenerator.FindClosestSafeSpot(position, _level.screenRotation, _level.safeSpotGroup);
	}

	public void EnterPortal(Portal portal)
	{
		enterPortal(portal);
	}

	/// <summary>
	/// Blocks landing for 10 s; updateInAir then pulls the hero toward the portal with a force
	/// tweened from 1 to 100 in 0.25 s, and die is ignored meanwhile.
	/// </summary>
	protected void enterPortal(Portal portal)
	{
		_isEnteringPortal = true;
		_enteringPortalForce = 1f;
		HOTween.To(this, 0.25f, 
		           new TweenParms()
		           .Prop("_enteringPortalForce", 100f)
		           .Ease(EaseType.Linear));
		_portalEntering = portal;
		takeOff(Vector2.zero, false, 10f);
	}

	public virtual void EnterFire(bool jumpWhenTouch = false)
	{
		// Jumps with the fire y speed of 10, keeping the current x. Jumps are counted only if
		// already burning, and passing ONFIREJUMPS checks for death at once.
		if (jumpWhenTouch)
		{
			takeOff(new Vector2(rigidbody2D.velocity.x, _fireVelocity.y), true, 0.25f);
			if(_isOnFire)
			{
				_onFireJumps++;
				if(_onFireJumps > ONFIREJUMPS)
				{
					checkIfDieOfFire();
				}
			}
			else
			{
				_onFireJumps = 0;
			}
		}
		else
		{
			_onFireJumps = 0;
		}
		// An invincible hero still jumps but does not catch fire.
		if (_invincibleTime <= 0)
		{
			_isOnFire = true;			
		}
	}

	private void enterAcid()
	{
		if (_invincibleTime <= 0)
		{
			_isOnAcid = true;
		}
		_soundManager.PlaySoundEffect(splashSound);
		if(onTouchAcid != null)
		{
			onTouchAcid(rigidbody2D.velocity, this);
		}
	}

	/// <summary>
	/// Launches the hero, stops all colliders and the camera follow; die then destroys it after 2 s
	/// instead of respawning.
	/// </summary>
	public void FallOutLevel(Vector2 fallOutLevelForce)
	{
		takeOff(fallOutLevelForce, true, 10f);
		_isFallingOutLevel = true;
		_isFlying = true;
		DisableColliders();
		removeCamFollowPoint();
	}

	protected virtual float GETUPTIME
	{
		// Two thirds of a second.
		get { return 2f / 3f; }
	}

	protected virtual void getUp()
	{
		_isGettingUp = true;
		_isGettingUpTime = 0.0f;
		_onGroundVelocity = 0;
		_walkMover.ResetOnGroundVelocity();
		if(onGetUp != null)
		{
			onGetUp();
		}
	}

	public void Freeze()
	{
		// Velocity is saved only on the first freeze, so nested freezes restore the original
		// motion.
		if(!_isFrozen)
		{
			_freezeVelocity = rigidbody2D.velocity;
		}
		_isFrozen = true;
	}
	
	public void UnFreeze()
	{
		if(_isFrozen)
		{
			rigidbody2D.velocity = _freezeVelocity;
		}
		_isFrozen = false;
	}

	public void GetPunched()
	{
		_isPunched = true;
		// Controls are switched off here, and the hero is snapped straight to the ground with no
		// velocity.
		_controls.isEnabled = false;
		resetVelocity();
		land();
		_walkMover.ResetOnGroundVelocity();
	}

	public virtual void BeingHitWithBeam(BeamTarget otherBeamTarget, HeroBeamAnimator otherBeamAnimator)
	{
		// Exact type checks: subclasses of EvilHero or HeroBeamTarget do not match. Drain happens
		// only when this hero or the other is evil, or the other is a boss.
		bool isEvilHero = this.GetType() == typeof(EvilHero);
		bool isOtherEvilHero = false;
		if(otherBeamTarget.GetType() == typeof(HeroBeamTarget))
		{
			HeroBeamTarget heroBeamTarget = otherBeamTarget as HeroBeamTarget;
			isOtherEvilHero = heroBeamTarget.hero.GetType() == typeof(EvilHero);
		}
		bool isOtherBoss = false;
		if(otherBeamTarget.GetType() == typeof(BossBeamTarget))
		{
			isOtherBoss = true;
		}
		if(isEvilHero || isOtherEvilHero || isOtherBoss)
		{	
			if(_isInBeamDuel)
			{
				_beingHitWithBeamHealth = Mathf.MoveTowards(_beingHitWithBeamHealth, 0f, (BEINGHITWITHBEAMHEALTHRECOVERSPEED + 0.33f) * Time.deltaTime);
			}
			else
			{
				_beingHitWithBeamHealth = Mathf.MoveTowards(_beingHitWithBeamHealth, 0f, (BEINGHITWITHBEAMHEALTHRECOVERSPEED + 1f) * Time.deltaTime);
			}
			if(_beingHitWithBeamHealth <= 0f)
			{
				EnterFire();
			}
		}
	}

	public virtual void BeamIsDefended(Hero otherHero)
	{
		_isInBeamDuel = true;
		_isInBeamDuelDefending = true;
		_beamDuelOtherHero = otherHero;
	}

	public virtual void BeCarried(GameObject carrier, bool beCarried = true)
	{
		if(_isGrounded)
		{
			takeOff(new Vector2(0, 1), true, 0.25f);
		}
		// While carried, the air-control and gravity movers are off and the body is kinematic with
		// colliders disabled. Release waits 0.5 s before physics and colliders return.
		_airControlMover.isEnabled = _gravityMover.isEnabled = !beCarried;
		if(beCarried)
		{
			rigidbody2D.isKinematic = beCarried;
			DisableColliders();
			_isFlailing = false;
			_isFlying = false;
			_isFalling = false;
			_isKicked = false;
		}
		else
		{
			_enableCollidersDelayedCall.DelayCall( delayedEnableColliders, 0.5f);
		}
	}

	private void delayedEnableColliders()
	{
		rigidbody2D.isKinematic = false;
		EnableColliders();
	}

	public virtual void ActivateShield()
	{

	}

	private void handleSuicide(Controller controller)
	{
		die();
	}

	/// <summary>
	/// Unsubscribes for one second, so repeated presses in that time do nothing.
	/// </summary>
	private void handleKillEverythingElse(Controller controller)
	{
		_controls.onButtonDown[Controls.KILLOTHERS] -= handleKillEverythingElse;
		Hero[] heroes = FindObjectsOfType<Hero>();
		for(int i = 0; i < heroes.Length; i++)
		{
			if(heroes[i] != this)
			{
				heroes[i].Die();
			}
		}
		new CallDelayer().DelayCall(enableKillEverythingElse, 1f);
	}

	private void enableKillEverythingElse()
	{
		_controls.onButtonDown[Controls.KILLOTHERS] += handleKillEverythingElse;
	}

	private void handleProgressUnlockAll(Controller controller)
	{
		_controls.player.user.progress.UnlockAllLevelsAndHats(_controls.player);
	}

	private void handleProgressWipe(Controller controller)
	{
		_controls.player.user.progress.Wipe(_controls.player);

		// Achievement reset runs only on the Steam target once SteamManager is initialised.
		if(tinyAPI.Platform.target == tinyAPI.Platform.Steam && SteamManager.Initialized)
		{
			PlatformTools.SteamResetAllAchievements();
		}
	}

	public void Die()
	{
		die();
	}

	/// <summary>
	/// Ignored when death is disabled, already dying or entering a portal, and while invincible
	/// unless forced. Branch order matters: fire or acid deaths retry after 1 s even when fat;
	/// falling out of the level destroys after 2 s; fat loses the cake; else the level's die action
	/// runs after 0.5 s and a life is counted.
	/// </summary>
	protected virtual void die(bool evenIfInvincible)
	{
		if (canDie && !_isDying && !_isEnteringPortal)
		{
			if (evenIfInvincible || _invincibleTime <= 0)
			{
				// A fat hero is neither frozen nor marked dying, so it keeps moving while it
				// shrinks.
				if (!_isFat)
				{
					_isDying = true;
					_isFrozen = true;
					resetVelocity();
					_soundManager.PlaySoundEffect(dieSound);
				}

				if (_isDyingOfFire || _isDyingOfAcid)
				{
					_isOnAcid = false;
					_isOnFire = false;
					_invincibleTime = 0f;
					new CallDelayer().DelayCall(retry, 1f);
				}
				else if(_isFallingOutLevel)
				{
					Destroy(gameObject, 2f);
				}
				else if (_isFat)
				{
					loseCake();
				}
				else
				{
					if(_level.dieAction == Level.DieAction.Respawn)
					{
						new CallDelayer().DelayCall(respawn, 0.5f);
					}
					else if(_level.dieAction == Level.DieAction.Restart)
					{
						new CallDelayer().DelayCall(retry, 0.5f);
					} 
					else if(_level.dieAction == Level.DieAction.Exit)
					{
						new CallDelayer().DelayCall(exitLevel, 0.5f);
					}

					if(_controls.player != null)
					{
						_controls.player.user.progress.totalLivesUsed++;
					}

					_level.HeroDied(this);
				}
			}
		}
	}

	protected virtual void die()
	{
		die(false);
	}

	/// <summary>
	/// reset(true) keeps fire and acid state. The hero is placed 0.5 up and right of the closest
	/// valid safe spot to the last grounded one, with one second of invincibility.
	/// </summary>
	protected virtual void respawn()
	{
		reset(true);
		
		dangerColliderTrigger.ResetAll();

		SafeSpot safeSpot = findClosestSafeSpot(_safeSpot);
		transform.position = new Vector3(safeSpot.x + 0.5f, safeSpot.y + 0.5f, transform.position.z);
		beInvincible(1f);
	}
	
	// A level without enough safe spots is left on death: back to the editor while play-testing,
	// else to level select.
	protected virtual void exitLevel()
	{
		LevelData levelData = _sceneManager.GetCurrentLevelData();
		if (levelData != null && levelData.playTesting)
		{
			_sceneManager.GoToLevelCreator(levelData, SceneManager.TransitionEffect.FadeToBlack);
		}
		else
		{
			_sceneManager.GoToLevelSelect(SceneManager.TransitionEffect.FadeToBlack);
		}
	}

	/// <summary>
	/// A retry point that accepts the hero resets it, hops it up 10 and grants three seconds of
	/// invincibility; otherwise the level restarts.
	/// </summary>
	protected virtual void retry()
	{
		if (_level.retryPoint != null && _level.retryPoint.Retry(this))
		{
			reset();
			takeOff(new Vector2(0f, 10f), true, 0.25f);
			dangerColliderTrigger.ResetAll();
			beInvincible(3f);
		}
		else
		{
			restart();
		}
	}

	protected virtual void restart()
	{
		// With other heroes present only this one is removed; a lone hero restarts the level.
		if(_level.heroes.Count > 1)
		{
			_level.DestroyHero(this);
		}
		else
		{
			_level.Restart();
		}
	}

	private void resetVelocity()
	{
		rigidbody2D.velocity = Vector2.zero;
		_inAirVelocity = Vector2.zero;
		_airControlVelocity = Vector2.zero;
		_onGroundVelocity = 0.0f;
	}

	/// <summary>
	/// Resets movers and all state flags and triggers. A respawn keeps fire and acid timers and
	/// flags, so burning continues after respawning.
	/// </summary>
	protected virtual void reset(bool respawn = false)
	{
		foreach(HeroMover mover in _heroMovers)
		{
			mover.Reset();
		}
		
		_controls.ClampVirtualJoystick(Controls.clampType.NORMALIZED);

		if (!respawn)
		{
			_onFireTime = 0f;
			_onFire2ndTime = 0f;
			_onAcidTime = 0f;
			_onAcid2ndTime = 0f;
			_isOnFire = false;
			_isOnAcid = false;
		}

		_isDying = false;
		_isDyingOfFire = false;
		_isDyingOfAcid = false;
		_isGettingUp = false;
		_isFlailing = false;
		_isFalling = false;
		_isFallingOutLevel = false;
		_isFallingOffLedge = false;
		_isBoosting = false;
		_justBoosted = false;
		_isKicked = false;
		_justKicked = false;
		_isFlying = false;
		_isInWater = false;
		_isInGravityField = false;
		_isFrozen = false;
		_isFat = false;
		_isRolling = false;
		_isTransformingToFat = false;
		_isTransformingToNormal = false;
		_isPunched = false;
		_isDancing = false;
		_canShoot = false;
		_isShooting = false;
		_wasShooting = false;
		_isEnteringPortal = false;

		waterColliderTrigger.ResetAll();
		gravityFieldColliderTrigger.ResetAll();
		fatColliderTrigger.ResetAll();
		fatBounceColliderTrigger.ResetFirst();
		acidColliderTrigger.ResetFirst();
	}

	/// <summary>
	/// An active hero is removed with no delay.
	/// </summary>
	public void Remove()
	{
		if(gameObject.activeSelf)
		{
			remove(0f);
		}
		else
		{
			_wantsToBeRemoved = true;
		}
	}

	private void remove(float delay = 1f)
	{
		_wantsToBeRemoved = false;

		if (heroExplosion != null)
		{
			// The explosion is moved under the level so it outlives the hero; both delays ignore
			// the time scale.
			heroExplosion.transform.parent = _level.transform;
			new CallDelayer().DelayCall(heroExplosion.Play, delay, UpdateType.TimeScaleIndependentUpdate);
		}

		new CallDelayer().DelayCall(Destroy, delay, UpdateType.TimeScaleIndependentUpdate);
	}

	/// <summary>
	/// The object is hidden and listeners are told before Unity destroys it.
	/// </summary>
	public void Destroy()
	{
		removeCamFollowPoint();
		gameObject.SetActive(false);
		if(onHeroDestroyed != null)
		{
			onHeroDestroyed(this);
		}
		Destroy( gameObject );
	}

	#region hero mover methods
	public void acidBounce()
	{
		// Acid bounces use y 10 of upward speed, keeping the current horizontal speed.
		takeOff(new Vector2(rigidbody2D.velocity.x, _acidVelocity.y), true, 0.25f);
	}
	#endregion
}
