/*
 * Draws one player's spinning crosshair over the GUI camera at the point their virtual joystick
 * aims, offset from their hero. Each frame, holding any button drives the spin speed and animation
 * frame toward a goal, and releasing eases them back. The crosshair is shown only when the game is
 * not paused, the hero uses the virtual joystick, is active, is not entering a portal and is not a
 * WhipHero or FrogHero. Setting hero resets visibility, and a null hero keeps the crosshair
 * hidden.
 */
using tk2dRuntime.TileMap;
using UnityEngine;

public class PlayerCrossHair : MonoBehaviour
{
	/// <summary>
	/// World units the crosshair moves per unit of joystick offset.
	/// </summary>
	public const float JOYSTICK_WORLDPOS_RATIO = 2.5f;
	private const float MAX_SCALE = 1.5f;
	private PlayerManager _playerManager;
	private PauseManager _pauseManager;

	public tk2dSpriteAnimator playerCrossHair;

	public Vector2 offset = Vector2.zero;

	public Camera GUICam;
	public Camera levelCam;

	[HideInInspector]
	public int playerId;

	private Player _player;
	public Player player { get { return _player; } set { _player = value; } }

	private float _rotationSpeed;
	private float _goalRotationSpeed;
	private float _frame;
	private int _goalFrame;

	private Hero _hero;
	public float visiblePerc = 0.0F;
	public Hero hero { set { _hero = value; reset(); } }

	private float _standStillTime;
	private Vector2 _prevVirtualJoystickPosition = Vector2.zero;
	public readonly static Vector2 HEROCENTEROFFSET = new Vector2(0.0f, 0.5f);

	private Color _color;
	public Color color
	{
		get
		{
			return _color;
		}
		set
		{
			_color = value;
			playerCrossHair.Sprite.color = _color;
		}
	}


	private void Awake()
	{
		_playerManager = ObjectPool.playerManager;
		_pauseManager = ObjectPool.pauseManager;

		// A negative playerId leaves the crosshair without a player, so no overlay hero ever
		// matches it.
		if(playerId < 0)
		{
			_player = null;
		}
		else
		{
			_player = _playerManager.players[playerId];
		}

		visiblePerc = 0.0F;
		// Starts fully transparent; alpha follows visiblePerc from then on.
		color = new Color(1.0F, 1.0F, 1.0F, 0.0F);
	}


	private void Update()
	{
		if(_hero == null)
		{
			reset();
		}
		else
		{
			if(_hero.controls.isPressed[(int)Device.AnyButton])
			{
				_goalRotationSpeed = 1440.0F;
				_goalFrame = 16;
			}
			else
			{
				_goalRotationSpeed = 0.0F;
				_goalFrame = 0;
			}

			if(_goalRotationSpeed > _rotationSpeed)
			{
				// Spin speeds up at 2880 degrees per second squared and slows at 2160, clamped to
				// 0..1440, so reaching full spin from rest takes 0.5 s.
				_rotationSpeed += 1440.0F * 2.0F * Time.deltaTime;
			}
			else
			{
				_rotationSpeed -= 1440.0F * 1.5F * Time.deltaTime;
			}

			_rotationSpeed = Mathf.Clamp(_rotationSpeed, 0.0F, 1440.0F);

			if(_goalFrame > _frame)
			{
				// The frame rises at 45 frames per second and falls at 20, so frame 16 is reached
				// in about 0.36 s and left in 0.8 s.
				_frame += Time.deltaTime * 45.0F;
			}
			else if(_goalFrame < _frame)
			{
				_frame -= Time.deltaTime * 20.0F;
			}
			_frame = Mathf.Clamp(_frame, 0.0F, 16.0F);

			playerCrossHair.SetFrame(Mathf.FloorToInt(_frame));

			if(_pauseManager.isPaused() || !_hero.controls.useVirtualJoystick || _hero.GetType() == typeof(WhipHero) || _hero.GetType() == typeof(FrogHero) || !_hero.gameObject.activeSelf || _hero.isEnteringPortal)
			{
				visiblePerc = 0.0F;
			}
			else
			{
				visiblePerc = 1.0F;
				Vector2 screenPos = _hero.transform.position;

				if(_prevVirtualJoystickPosition == _hero.controls.virtualJoystickPosition)
				{
					// Counts how long the joystick position has stayed the same; the previous
					// position is updated only after this comparison.
					_standStillTime += Time.deltaTime;
				}
				else
				{
					_standStillTime = 0.0F;
				}

				// The hero-centre offset is rotated against the level camera's roll so it stays
				// above the hero on screen.
				screenPos += MathLap.RotateVec2(HEROCENTEROFFSET, -levelCam.transform.localEulerAngles.z);
				_prevVirtualJoystickPosition = _hero.controls.virtualJoystickPosition;
					// Converts the hero point from the level camera to screen space, then into
					// GUI-camera world space, and adds the joystick offset scaled by 2.5.
					gameObject.transform.position = GUICam.ScreenToWorldPoint(levelCam.WorldToScreenPoint(screenPos)) + JOYSTICK_WORLDPOS_RATIO * (Vector3)_hero.controls.virtualJoystickPosition;
					// Scale is 10 / orthographicSize, capped at 1.5; size 10 gives 1, and size 5
					// would give 2 and is capped.
					gameObject.transform.localScale = Vector3.one * Mathf.Min(MAX_SCALE, 10.0F / levelCam.orthographicSize);
			}
		}
		color = new Color(1.0F, 1.0F, 1.0F, visiblePerc);
		// Rotation is applied even while hidden, so the spin keeps slowing down.
		playerCrossHair.transform.localEulerAngles += new Vector3(0.0F, 0.0F, -_rotationSpeed) * Time.deltaTime;
	}


	private void reset()
	{
		visiblePerc = 0.0F;
	}

	public void Reset()
	{
		hero = null;
		reset();
	}
}
