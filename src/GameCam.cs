/*
 * Drives this camera as a weighted blend of several FollowCam targets. On each fixed step,
 * updateCam sums their positions and orthographic sizes scaled by followPercentage, adds a random
 * offset from every ShakeChannel, and writes the result here. Switching targets works by tweening
 * those weights (TweenToCam) or setting them outright (CutToCam). Zoom and rotation are applied to
 * the follow cams so the blend picks them up. Four BoxCollider2D walls are resized every frame to
 * sit just outside the visible area.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using System.Collections.Generic;

[RequireComponent(typeof(Camera))]
public class GameCam : MonoBehaviour {
	/// <summary>
	/// These are indexes into shakeChannels: Awake creates exactly five channels, so list positions
	/// 0 to 4 match these constants.
	/// </summary>
	public static int SHAKECHANNEL_BEAM = 0;
	public static int SHAKECHANNEL_EXPLOSION = 1;
	public static int SHAKECHANNEL_CINEMATIC = 2;
	public static int SHAKECHANNEL_DIE = 3;
	public static int SHAKECHANNEL_PORTAL = 4;

	private Camera _camera;
	private Level.ScreenRotation _screenRotation;
	private BoxCollider2D[] _colliders;

	public float zoom {
		get { return getZoom(); }
		set { setZoom(value); }
	}
	public FollowCam defaultFollowCam;
	[SerializeField]
	public FollowCam[] followCams;
	public Vector2 offset {
		set {
			foreach (FollowCam followCam in followCams) {
				followCam.offset = value;
			}
		}
	}
	private GameManager _gameManager;
	private Controls _controls;
	public float screenSizeWidth;
	public float screenSizeHeight;
	private List<ShakeChannel> _shakeChannels;
	public List<ShakeChannel> shakeChannels { get { return _shakeChannels; } }

	private void Awake() {
		_camera = GetComponent<Camera>();

		_gameManager = ObjectPool.gameManager;
		_controls = _gameManager.controls;
		
		_controls.onButtonDown[(int)Controls.Button.ZoomIn] += handleButtonZoomIn;
		_controls.onButtonDown[(int)Controls.Button.ZoomOut] += handleButtonZoomOut;

		// Puts the camera 50 units back on z; updateCam later keeps this z and changes only x and
		// y.
		transform.position = new Vector3(transform.position.x, transform.position.y, -50);


		// Only the default cam starts with weight 1 and the rest with 0, so the blend begins on a
		// single target. An unset default falls back to the first entry.
		if (defaultFollowCam == null) {
			defaultFollowCam = followCams[0];
		}
		for (int i = 0; i < followCams.Length; i++) {
			if (followCams[i] == defaultFollowCam)
				followCams[i].followPercentage = 1;
			else
				followCams[i].followPercentage = 0;
		}

		_shakeChannels = new List<ShakeChannel>();
		_shakeChannels.Add(new ShakeChannel(this));
		_shakeChannels.Add(new ShakeChannel(this));
		_shakeChannels.Add(new ShakeChannel(this));
		_shakeChannels.Add(new ShakeChannel(this));
		_shakeChannels.Add(new ShakeChannel(this));

		// Update addresses indexes 0 to 3 as the top, bottom, left and right walls.
		_colliders = GetComponents<BoxCollider2D>();
		if (_colliders.Length != 4) {
			Debug.LogError("GameCam needs exactly 4 BoxCollider2Ds!", this);
		}
	}
	private void OnDestroy() {
		_controls.onButtonDown[(int)Controls.Button.ZoomIn] -= handleButtonZoomIn;
		_controls.onButtonDown[(int)Controls.Button.ZoomOut] -= handleButtonZoomOut;
	}
	private void Start() {
		updateCam();
	}

	private void Update() {
		// Example: orthographicSize 5 on a 1920x1080 screen gives a height of 10 and a width of
		// about 17.78. The top wall is then centred 5.5 above the camera with a size of about
		// 18.78 by 1, so its inner edge lies on the screen's top edge.
		float height = _camera.orthographicSize * 2f;
		float width = height * ((float)Screen.width / (float)Screen.height);
		Vector2 screenSize = new Vector2(width, height);

		_colliders[0].center = new Vector2(0f, screenSize.y / 2f + 0.5f);
		_colliders[0].size = new Vector2(screenSize.x + 1f, 1f);
		
		_colliders[1].center = new Vector2(0f, -screenSize.y / 2f - 0.5f);
		_colliders[1].size = new Vector2(screenSize.x + 1f, 1f);
		
		_colliders[2].center = new Vector2(-screenSize.x / 2f - 0.5f, 0f);
		_colliders[2].size = new Vector2(1f, screenSize.y + 1f);

		_colliders[3].center = new Vector2(screenSize.x / 2f + 0.5f, 0f);
		_colliders[3].size = new Vector2(1f, screenSize.y + 1f);
	}

	private void FixedUpdate() {
		updateCam();
	}
	
	private void handleButtonZoomIn(Controller controller) {
		// Only the follow cams' sizes change here; updateCam blends them into this camera on the
		// next fixed step.
		foreach (FollowCam followCam in followCams) {
			followCam.camera.orthographicSize += 0.25f;
		}
	}
	
	private void handleButtonZoomOut(Controller controller) {
		foreach (FollowCam followCam in followCams) {
			followCam.camera.orthographicSize -= 0.25f;
		}
	}

	public void SetZoom(float orthographicSize, float tweenTime = 0) {
		setZoom(orthographicSize, tweenTime);
	}

	private void setZoom(float orthographicSize, float tweenTime = 0) {
		foreach (FollowCam followCam in followCams) {
			// A tween time of zero sets the size at once. Otherwise earlier tweens on that camera
			// are killed first, so they don't fight the new one over orthographicSize.
			if (tweenTime == 0) {
				followCam.camera.orthographicSize = orthographicSize;
			} else {
				HOTween.Kill(followCam.camera);
				HOTween.To(followCam.camera, tweenTime, new TweenParms().Prop("orthographicSize", orthographicSize).Ease(EaseType.EaseInOutQuad));
			}
		}
	}

	private float getZoom() {
		float o = 0f;
		int i = 0;
		
		foreach (FollowCam followCam in followCams) {
			o += followCam.camera.orthographicSize;
			i++;
		}
		
		// This is a plain mean that ignores followPercentage, so it can differ from the blended
		// size.
		return o / i;
	}

	/// <summary>
	/// The extra channel is removed from the list when its fade completes, so it adds shake only
	/// while fading.
	/// </summary>
	public void AddFadeOutShakeChannel(float a, float duration) {
		ShakeChannel o = new ShakeChannel(this);
		_shakeChannels.Add(o);

		o.onFadeOutComplete += handleOnShakeShannelFadeOutComplete;
		o.FadeOut(a, duration);
	}

	private void handleOnShakeShannelFadeOutComplete(ShakeChannel shakeChannel) {
		_shakeChannels.Remove(shakeChannel);
	}
	
	public void Rotate(Level.ScreenRotation screenRotation) {
		Quaternion newRotation = Quaternion.identity;
		switch (screenRotation) {
		case Level.ScreenRotation.Rotate90:
			newRotation = Quaternion.Euler(0, 0, 90);
			break;
		case Level.ScreenRotation.Rotate180:
			newRotation = Quaternion.Euler(0, 0, 180);
			break;
		case Level.ScreenRotation.Rotate270:
			newRotation = Quaternion.Euler(0, 0, 270);
			break;
		default:
			newRotation = Quaternion.Euler(0, 0, 0);
			break;
		}
		_screenRotation = screenRotation;

		HOTween.To(transform, 0.25f, new TweenParms().Prop("localRotation", newRotation).Ease(EaseType.EaseInOutQuad));
		foreach (FollowCam followCam in followCams) {
			HOTween.To(followCam, 0.25f, new TweenParms().Prop("rotation", newRotation.eulerAngles.z).Ease(EaseType.EaseInQuad));
		}
	}

	/// <summary>
	/// Weights are used as given, so the result is a true average only when they sum to 1. Example:
	/// cam A at (0,0) with size 5 and weight 0.25, and cam B at (8,4) with size 7 and weight 0.75,
	/// give position (6,3) and size 6.5.
	/// </summary>
	private void updateCam() {
		Vector2 pos = Vector2.zero;
		float zoom = 0;
		foreach (FollowCam followCam in followCams) {
			pos += followCam.followPercentage * (Vector2)followCam.transform.position;
			zoom += followCam.followPercentage * followCam.camera.orthographicSize;
		}

		float shake = 0;
		foreach (ShakeChannel shakeChannel in _shakeChannels) {
			shake += shakeChannel.amount;
		}
		
		// Shake goes along world y for 0 and 180 degree rotations and along world x otherwise, so
		// it stays on the screen's vertical axis as the camera rotates.
		if (_screenRotation == Level.ScreenRotation.Rotate0 || _screenRotation == Level.ScreenRotation.Rotate180) {
			pos += new Vector2(0, UnityEngine.Random.Range(-shake, shake));
		}
		else {
			pos += new Vector2(UnityEngine.Random.Range(-shake, shake), 0);
		}

		transform.position = new Vector3(pos.x, pos.y, transform.position.z);
		camera.orthographicSize = zoom;
	}

	/// <summary>
	/// Switches with no blend: every other cam's weight drops to 0 and the new one's is set to 1 at
	/// once.
	/// </summary>
	public void CutToCam(FollowCam newFollowCam) {
		foreach (FollowCam followCam in followCams) {
			if (followCam != newFollowCam) {
				followCam.followPercentage = 0;
			}
		}

		defaultFollowCam = newFollowCam;
		defaultFollowCam.SnapToGoalPosition();
		newFollowCam.followPercentage = 1;
	}

	public void TweenToCam(FollowCam newFollowCam) {
		TweenToCam(newFollowCam, 2);
	}

	public void TweenToCam(FollowCam newFollowCam, float duration) {
		TweenToCam(newFollowCam, duration, EaseType.EaseInOutQuad);
	}

	public void TweenToCam(FollowCam newFollowCam, float duration, EaseType easeType) {
		TweenToCam(newFollowCam, duration, easeType, 0);
	}

	/// <summary>
	/// All weights tween with the same duration, easing and delay, so a blend that starts from
	/// weights 1 and 0 keeps them summing to 1. defaultFollowCam changes at once, before any delay
	/// passes.
	/// </summary>
	public void TweenToCam(FollowCam newFollowCam, float duration, EaseType easeType, float delay) {
		foreach (FollowCam followCam in followCams) {
			if (followCam != newFollowCam) {
				HOTween.To(followCam, duration, new TweenParms().Prop("followPercentage", 0.0f).Delay(delay).Ease(easeType));
			}
		}
		HOTween.To(newFollowCam, duration, new TweenParms().Prop("followPercentage", 1f).Delay(delay).Ease(easeType));

		defaultFollowCam = newFollowCam;
	}
}
