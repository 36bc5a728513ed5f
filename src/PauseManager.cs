/*
 * Coordinates pausing from several independent sources, one per PauseType, each with its own
 * pause, background and delayed-resume flag held in parallel arrays indexed by the enum value.
 * Pause and Resume change one source's flags. Only when the overall paused state flips do they
 * tween the time scale between 1 and 0 and raise onPause or onResume; the matching complete event
 * fires when the tween ends. On Steam, the overlay callback moves the execution state to
 * Constrained and back, and Update turns that state into a Constrained pause.
 */
using UnityEngine;
using System;
using Steamworks;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class PauseManager : MonoBehaviour
{
	/// <summary>
	/// Length in seconds of both the time-scale fade and the background fade.
	/// </summary>
	public const float TWEEN_DURATION = 0.5f;
	
	public delegate void PauseManagerEventDelegate();
	public event PauseManagerEventDelegate onPause;
	public event PauseManagerEventDelegate onPauseComplete;
	public event PauseManagerEventDelegate onResume;
	public event PauseManagerEventDelegate onResumeComplete;
	
	public enum PauseType
	{
		User = 0,
		Level,
		Dialog,
		Constrained
	}
	
	public enum ResumeType
	{
		Immediate = 0,
		Delayed
	}
	
	public enum ExecutionState
	{
		Running = 0,
		Constrained,
		Suspending,
		Suspended,
		Resuming
	}
	
	private bool _isInitialized;
	/// <summary>
	/// Count of PauseType values, 4 here; each flag array has this length.
	/// </summary>
	private int _numPauseStates;
	private bool[] _pauseFlags;
	private bool[] _backgroundFlags;
	/// <summary>
	/// Set by a Delayed resume: the source stays paused until the next Update calls Resume with
	/// Immediate for it.
	/// </summary>
	private bool[] _delayedResumeFlags;

	private ExecutionState _executionState;
	private GameManager _gameManager;
	private Callback<GameOverlayActivated_t> steamGameOverlayActivated;

	public FullScreenQuad background;

	/// <summary>
	/// Animated by HOTween through its name, so this field name and the string in setTimeScale must
	/// match.
	/// </summary>
	public float _timeScale = 1.0f;

	private CallDelayer _callDelayer;

	// Use this for initialization
	void Awake ()
	{
		_isInitialized = true;
		
		_numPauseStates = Enum.GetNames(typeof(PauseType)).Length;
		_pauseFlags = new bool[_numPauseStates];
		_backgroundFlags = new bool[_numPauseStates];
		_delayedResumeFlags = new bool[_numPauseStates];
		
		_executionState = ExecutionState.Running;
		
		_gameManager = ObjectPool.gameManager;
		_callDelayer = new CallDelayer();

		if (tinyAPI.Platform.host == tinyAPI.Platform.XboxOne)
		{
		}
		else if (tinyAPI.Platform.target == tinyAPI.Platform.Steam)
		{
			if (SteamManager.Initialized)
			{
				steamGameOverlayActivated = Callback<GameOverlayActivated_t>.Create(handleGameOverlayActivated);
			}
		}
	}
	
	void OnDestroy()
	{
		_isInitialized = false;
		_callDelayer.Cancel();

		if (tinyAPI.Platform.host == tinyAPI.Platform.XboxOne)
		{
		}
		else if (tinyAPI.Platform.target == tinyAPI.Platform.Steam)
		{
			if (steamGameOverlayActivated != null)
			{
				steamGameOverlayActivated.Unregister();
			}
		}
	}

	// Update is called once per frame
	void Update ()
	{
		if (_isInitialized && _executionState != ExecutionState.Suspending && _executionState != ExecutionState.Suspended)
		{
			// delayedResume runs after this in the same call, so a Constrained pause released here
			// by a Delayed resume is completed in this same frame.
			constrainedPause();
			
			delayedResume();
		}
	}

	void delayedResume()
	{
		for (int i = 0; i < _delayedResumeFlags.Length; i++)
		{
			if (_delayedResumeFlags[i])
			{
				Resume((PauseType)i, ResumeType.Immediate);
			}
		}
	}

	void constrainedPause()
	{
		// Keeps the Constrained pause flag in step with the execution state: it pauses on entering
		// Constrained and makes a delayed resume on leaving it.
		if (_executionState == ExecutionState.Constrained && !_pauseFlags[(int)PauseType.Constrained])
		{
			Pause(PauseType.Constrained);
		}
		else if (_executionState != ExecutionState.Constrained && _pauseFlags[(int)PauseType.Constrained])
		{
			Resume(PauseType.Constrained, ResumeType.Delayed);
		}
	}

	void handleGameOverlayActivated(GameOverlayActivated_t pCallback)
	{
		Debug.Log("handleGameOverlayActivated: " + pCallback.m_bActive + ", " + _executionState);

		if (pCallback.m_bActive > 0)
		{
			_executionState = ExecutionState.Constrained;
		}
		else
		{
			_executionState = ExecutionState.Running;
		}

		constrainedPause();
	}

	void setTimeScale(float timeScale, float tweenDuration, TweenDelegate.TweenCallback tweenCallback)
	{
		// Stops any running time-scale fade and pending delayed call, so a new target never races
		// an older fade.
		HOTween.Kill(this);
		
		_callDelayer.Cancel();

		if (tweenDuration > 0.0f)
		{
			// The tween uses time-scale-independent updates, so it keeps advancing while the time
			// scale heads to 0; updateTimeScale copies each step to the game manager.
			HOTween.To(this, TWEEN_DURATION, new TweenParms().Prop("_timeScale", timeScale).Ease(EaseType.Linear).UpdateType(UpdateType.TimeScaleIndependentUpdate).OnUpdate(updateTimeScale).OnComplete(tweenCallback));
		}
		else
		{
			_timeScale = timeScale;

			updateTimeScale();

			tweenCallback();
		}
	}

	void updateTimeScale()
	{
		_gameManager.pauseTimeScale = _timeScale;
	}

	void setBackground(float tweenDuration)
	{
		bool showColor = false;
		for (int i = 0; i < _backgroundFlags.Length; i++)
		{
			if (_backgroundFlags[i])
			{
				showColor = true;
				break;
			}
		}
		
		// Only the alpha changes: opaque white if any source asked for a background, transparent
		// otherwise.
		Color color = showColor ? new Color(1.0f, 1.0f, 1.0f, 1.0f) : new Color(1.0f, 1.0f, 1.0f, 0.0f);
		
		Material material = background.renderer.sharedMaterial;
		HOTween.Kill(material);
		
		if (tweenDuration > 0.0f)
		{
			HOTween.To(material, TWEEN_DURATION, new TweenParms().Prop("color", color).UpdateType(UpdateType.TimeScaleIndependentUpdate));
		}
		else
		{
			material.color = color;
		}
	}
	
	void handlePauseComplete()
	{
		if (onPauseComplete != null)
		{
			onPauseComplete();
		}
	}
	
	void handleResumeComplete()
	{
		if (onResumeComplete != null)
		{
			onResumeComplete();
		}
	}
	
	public void Pause(PauseType pauseType, bool showBackground = true)
	{
		if (!_isInitialized || _pauseFlags == null)
		{
			return;
		}

		// Captured before the flag is set, so the fade and onPause happen only for the first
		// source to pause. For example, Pause(User) then Pause(Dialog) fades once.
		bool wasPaused = isPaused();
		
		_pauseFlags[(int)pauseType] = true;
		
		_backgroundFlags[(int)pauseType] = showBackground;
		
		// A new pause cancels a pending delayed resume of the same source.
		_delayedResumeFlags[(int)pauseType] = false;
		
		if (!wasPaused && isPaused())
		{
			setTimeScale(0.0f, TWEEN_DURATION, handlePauseComplete);
			
			if (onPause != null)
			{
				onPause();
			}
		}
		
		setBackground(TWEEN_DURATION);
	}
	
	public void Resume(PauseType pauseType, ResumeType resumeType = ResumeType.Delayed)
	{
		if (!_isInitialized || _pauseFlags == null)
		{
			return;
		}

		bool wasPaused = isPaused();
		
		// Delayed leaves the flag as it was, so the game stays paused until Update finishes the
		// resume; Immediate clears it.
		_pauseFlags[(int)pauseType] = (resumeType == ResumeType.Delayed) ? _pauseFlags[(int)pauseType] : false;
		
		_backgroundFlags[(int)pauseType] = false;
		
		_delayedResumeFlags[(int)pauseType] = (resumeType == ResumeType.Delayed);
		
		// Time resumes only when the last source clears. For example, with User and Dialog paused,
		// Resume(Dialog, Immediate) leaves the scale at 0.
		if (wasPaused && !isPaused())
		{
			setTimeScale(1.0f, TWEEN_DURATION, handleResumeComplete);
			
			if (onResume != null)
			{
				onResume();
			}
		}
		
		setBackground(TWEEN_DURATION);
	}
	
	public bool isPaused(PauseType pauseType)
	{
		return _pauseFlags[(int)pauseType];
	}
	
	public bool isPaused()
	{
		for (int i = 0; i < _numPauseStates; i++)
		{
			if (_pauseFlags[i])
			{
				return true;
			}
		}
		return false;
	}

	public ExecutionState executionState
	{
		get { return _executionState; }
	}
}
