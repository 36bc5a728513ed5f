using UnityEngine;
using Holoville.HOTween;

public class BackgroundWalkScroller : MonoBehaviour
{
	[HideInInspector]
	public float _halfCircleProgress;
	[HideInInspector]
	public Vector2 _pos;
	private GameCam _gameCam;
	private Vector2 _halfCircleStartPos;
	private SceneManager _sceneManager;
	
	void Awake()
	{
		_sceneManager = ObjectPool.sceneManager;
	}
	
	// Use this for initialization
	private void Start()
	{
		_gameCam = _sceneManager.currentLevelLoader.level.gameCam;
		_pos = transform.localPosition;
		halfCircle();
	}
	
	private void halfCircle()
	{
		_halfCircleStartPos = _pos;
		_halfCircleProgress = 0;
		
		// HOTween drives the public field by name, so renaming _halfCircleProgress breaks the
		// tween.
		HOTween.To(this, 1f, new TweenParms().Prop( "_halfCircleProgress", 1f ).OnUpdate(updateHalfCircle).OnComplete(halfCircle2).Ease(EaseType.Linear));
	}
	
	private void updateHalfCircle()
	{
		// This sweeps a half ellipse of radius 3 by 1, moving the position 6 units back in x.
		_pos = _halfCircleStartPos + -new Vector2(3, 0) + Vector2.Scale(new Vector2(3, 1), MathLap.RotateVec2(new Vector2(1, 0), -180 * _halfCircleProgress));
	}
	
	/// <summary>
	/// The two halves call each other on completion, so the motion loops for as long as the object
	/// exists.
	/// </summary>
	private void halfCircle2()
	{
		_gameCam.shakeChannels[GameCam.SHAKECHANNEL_CINEMATIC].FadeOut(1f, 0.5f, 0f, false);
		_halfCircleStartPos = _pos;
		_halfCircleProgress = 0;
		
		HOTween.To(this, 1f, new TweenParms().Prop( "_halfCircleProgress", 1f ).OnUpdate(updateHalfCircle2).OnComplete(halfCircle).Ease(EaseType.Linear));
	}
	
	private void updateHalfCircle2()
	{
		// This sweeps a half ellipse of radius 10 by 1, moving the position 20 units forward in x,
		// a net gain of 14 per loop.
		_pos = _halfCircleStartPos + new Vector2(10, 0) + -Vector2.Scale(new Vector2(10, 1), MathLap.RotateVec2(new Vector2(1, 0), -180 * _halfCircleProgress));
	}
	
	void Update()
	{
        // Wrapping x at 63 keeps the layer within one span while the total walk keeps growing.
        transform.localPosition = new Vector3(_pos.x % 63f, _pos.y, transform.localPosition.z);
	}
}
