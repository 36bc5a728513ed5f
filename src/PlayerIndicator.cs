using UnityEngine;

/// <summary>
/// Marker for one player's hero, drawn on the GUI camera above the hero's on-screen position. When
/// the hero is off screen the marker stays at the nearest screen edge.
/// </summary>
public class PlayerIndicator : MonoBehaviour
{
	/// <summary>
	/// Keeps the marker this far inside the screen edges, in viewport units.
	/// </summary>
	private const float SCREEN_MARGIN = 0.05f;
	private PlayerManager _playerManager;
	private PauseManager _pauseManager;

	public tk2dSprite indicator;

	/// <summary>
	/// World units above the hero's pivot, on the level camera.
	/// </summary>
	public Vector2 offset = new Vector2(0.0f, 1.5f);

	public Camera GUICam;
	public Camera levelCam;

	[HideInInspector]
	public int playerId;

	private Player _player;
	public Player player { get { return _player; } set { _player = value; } }

	private Hero _hero;
	public float visiblePerc = 0.0F;
	/// <summary>
	/// Assigning a hero, including null, hides the indicator until the next Update shows it.
	/// </summary>
	public Hero hero { set { _hero = value; reset(); } }


	private void Awake()
	{
		_playerManager = ObjectPool.playerManager;
		_pauseManager = ObjectPool.pauseManager;

		if(playerId < 0)
		{
			_player = null;
		}
		else
		{
			// playerId is an index into players; a negative id means this indicator follows no
			// player.
			_player = _playerManager.players[playerId];
		}

		reset();
	}


	private void Update()
	{
		// Hidden while paused, and when the hero is gone, inactive or entering a portal.
		if(_hero == null || _pauseManager.isPaused() || !_hero.gameObject.activeSelf || _hero.isEnteringPortal || GUICam == null || levelCam == null)
		{
			reset();
			return;
		}

		visiblePerc = 1.0F;
		// The offset is turned against the level camera's roll so the marker stays above the hero.
		Vector2 worldPos = (Vector2)_hero.transform.position + MathLap.RotateVec2(offset, -levelCam.transform.localEulerAngles.z);
		Vector3 viewportPos = levelCam.WorldToViewportPoint(worldPos);
		viewportPos.x = Mathf.Clamp(viewportPos.x, SCREEN_MARGIN, 1.0F - SCREEN_MARGIN);
		viewportPos.y = Mathf.Clamp(viewportPos.y, SCREEN_MARGIN, 1.0F - SCREEN_MARGIN);
		// Viewport to GUI world space, so the overlay lines up across cameras.
		Vector3 guiPos = GUICam.ViewportToWorldPoint(new Vector3(viewportPos.x, viewportPos.y, 0.0F));
		gameObject.transform.position = new Vector3(guiPos.x, guiPos.y, gameObject.transform.position.z);
		setColor();
	}


	private void setColor()
	{
		if(indicator != null)
		{
			indicator.color = new Color(1.0F, 1.0F, 1.0F, visiblePerc);
		}
	}

	private void reset()
	{
		visiblePerc = 0.0F;
		setColor();
	}

	public void Reset()
	{
		hero = null;
	}
}
