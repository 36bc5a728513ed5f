// Stand-in for 2D Toolkit's tk2dSpriteAnimator: plays clips of its library frame by frame in LateUpdate, shows each frame on the sprite and raises the clip events.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's tk2d was modified with Play(bool) and Play(string, bool). Reading of the flag, from
/// its ~30 callers: false sits wherever stock code calls Play() / Play(name) (looping clips such as
/// a run cycle and one-shot explosions alike, so it is neither "loop" nor "once"). True is passed
/// twice: for the level browser's loading spinner, which "loops all the time" in a menu that
/// pauses the game at timeScale 0 while it shows (GameMenu.Show), and for the hero's spawn burst
/// (TimeBurst.Spawn). So the flag makes the clip advance on unscaled time, the way the menus'
/// tweens use TimeScaleIndependentUpdate; false, and every other Play, advances it on game time.
/// Playing the clip that is already playing lets it go on (GutsBossHead calls Play(clip, 0, fps)
/// every frame to only change the rate); PlayFrom and PlayFromFrame always jump.
/// </summary>
public class tk2dSpriteAnimator : MonoBehaviour
{
	private const float PLACEHOLDER_FPS = 30f;

	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> AnimationEventTriggered;
	// Raised for every frame shown while playing.
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> FrameEventTriggered;

	private tk2dSpriteAnimation _library;
	private int _defaultClipId;
	private tk2dSpriteAnimationClip _clip;
	private float _fps;
	// Clip time counted in frames since the clip's first frame; it runs on past the end for loops.
	private float _clipTime;
	// The last whole step of _clipTime whose frame was shown.
	private int _lastTick;
	private int _shownFrame = -1;
	private bool _playing;
	private bool _ignoreTimeScale;
	// Changes whenever what plays changes, so a callback that plays or stops ends the stepping.
	private int _generation;
	private readonly Dictionary<string, tk2dSpriteAnimationClip> _placeholders = new Dictionary<string, tk2dSpriteAnimationClip>();
	private tk2dBaseSprite _sprite;

	public tk2dSpriteAnimation Library
	{
		get { return _library; }
		set { _library = value; }
	}

	public int DefaultClipId
	{
		get { return _defaultClipId; }
		set { _defaultClipId = value; }
	}

	public tk2dSpriteAnimationClip DefaultClip
	{
		get
		{
			if (_library == null || _library.clips == null || _defaultClipId < 0 || _defaultClipId >= _library.clips.Length)
			{
				return null;
			}
			return _library.clips[_defaultClipId];
		}
	}

	public tk2dSpriteAnimationClip CurrentClip { get { return _clip; } }

	public bool Playing { get { return _playing; } }

	public tk2dBaseSprite Sprite
	{
		get
		{
			if (_sprite == null)
			{
				_sprite = GetComponent<tk2dBaseSprite>();
			}
			return _sprite;
		}
	}

	/// <summary>The library's clip of that name, or null.</summary>
	public tk2dSpriteAnimationClip GetClipByName(string name)
	{
		return _library != null ? _library.GetClipByName(name) : null;
	}

	/// <summary>Plays the current clip, else the default clip.</summary>
	public void Play()
	{
		Play(false);
	}

	/// <summary>Plays the current clip, else the default clip; true: on unscaled time.</summary>
	public void Play(bool ignoreTimeScale)
	{
		startClip(_clip ?? DefaultClip, 0f, 0f, ignoreTimeScale, false);
	}

	public void Play(string name)
	{
		Play(name, false);
	}

	/// <summary>Plays the named clip; true: on unscaled time.</summary>
	public void Play(string name, bool ignoreTimeScale)
	{
		startClip(GetClipByName(name) ?? placeholder(name), 0f, 0f, ignoreTimeScale, false);
	}

	/// <summary>Plays the clip from clipStartTime seconds, at overrideFps frames a second when that is above 0.</summary>
	public void Play(tk2dSpriteAnimationClip clip, float clipStartTime, float overrideFps)
	{
		clip = playable(clip);
		float fps = overrideFps > 0f ? overrideFps : clip.fps;
		startClip(clip, clipStartTime * fps, fps, false, false);
	}

	/// <summary>Plays the current clip, else the default clip, from clipStartTime seconds.</summary>
	public void PlayFrom(float clipStartTime)
	{
		tk2dSpriteAnimationClip clip = playable(_clip ?? DefaultClip);
		startClip(clip, clipStartTime * clip.fps, 0f, false, true);
	}

	/// <summary>Plays the current clip, else the default clip, from that frame.</summary>
	public void PlayFromFrame(int frame)
	{
		startClip(_clip ?? DefaultClip, frame, 0f, false, true);
	}

	/// <summary>Shows that frame of the current (else default) clip and raises its event when it has one and was not already shown; playing goes on from there.</summary>
	public void SetFrame(int currFrame)
	{
		tk2dSpriteAnimationClip clip = playable(_clip ?? DefaultClip);
		if (clip != _clip)
		{
			_clip = clip;
			_fps = clip.fps;
			_shownFrame = -1;
		}
		int frame = Mathf.Clamp(currFrame, 0, clip.frames.Length - 1);
		bool isNew = frame != _shownFrame;
		_generation++;
		_clipTime = frame;
		_lastTick = frame;
		showFrame(frame);
		if (isNew && clip.frames[frame].triggerEvent && AnimationEventTriggered != null)
		{
			AnimationEventTriggered(this, clip, frame);
		}
	}

	public void Stop()
	{
		_playing = false;
		_generation++;
	}

	private void startClip(tk2dSpriteAnimationClip clip, float startFrame, float fps, bool ignoreTimeScale, bool restart)
	{
		clip = playable(clip);
		_ignoreTimeScale = ignoreTimeScale;
		_fps = fps > 0f ? fps : clip.fps;
		if (!restart && _playing && clip == _clip)
		{
			return;
		}
		_generation++;
		if (clip != _clip)
		{
			_shownFrame = -1;
		}
		_clip = clip;
		_clipTime = Mathf.Max(0f, startFrame);
		int tick = Mathf.FloorToInt(_clipTime);
		if (clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once && tick >= clip.frames.Length)
		{
			tick = clip.frames.Length - 1;
			_clipTime = tick;
		}
		// The start frame shows at once; its events come with the next LateUpdate.
		_lastTick = tick - 1;
		_playing = true;
		showFrame(frameAt(tick));
	}

	private void LateUpdate()
	{
		if (!_playing)
		{
			return;
		}
		_clipTime += (_ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime) * _fps;
		int tick = Mathf.FloorToInt(_clipTime);
		bool ends = false;
		if (_clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once && tick >= _clip.frames.Length)
		{
			tick = _clip.frames.Length - 1;
			ends = true;
		}
		else if (_clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Single)
		{
			tick = Mathf.Max(tick, _lastTick + 1);
			_playing = false;
		}
		int generation = _generation;
		tk2dSpriteAnimationClip clip = _clip;
		while (_lastTick < tick)
		{
			_lastTick++;
			int frame = frameAt(_lastTick);
			showFrame(frame);
			if (clip.frames[frame].triggerEvent && AnimationEventTriggered != null)
			{
				AnimationEventTriggered(this, clip, frame);
				if (generation != _generation)
				{
					return;
				}
			}
			if (FrameEventTriggered != null)
			{
				FrameEventTriggered(this, clip);
				if (generation != _generation)
				{
					return;
				}
			}
		}
		if (ends)
		{
			_playing = false;
			_generation++;
			if (AnimationCompleted != null)
			{
				AnimationCompleted(this, clip);
			}
		}
	}

	/// <summary>The frame index shown at a whole step of clip time, by the clip's wrap mode.</summary>
	private int frameAt(int tick)
	{
		int count = _clip.frames.Length;
		switch (_clip.wrapMode)
		{
			case tk2dSpriteAnimationClip.WrapMode.Loop:
				return tick % count;
			case tk2dSpriteAnimationClip.WrapMode.LoopSection:
			{
				int loopStart = Mathf.Clamp(_clip.loopStart, 0, count - 1);
				return tick < loopStart ? tick : loopStart + (tick - loopStart) % (count - loopStart);
			}
			case tk2dSpriteAnimationClip.WrapMode.PingPong:
			{
				if (count == 1)
				{
					return 0;
				}
				int step = tick % (2 * count - 2);
				return step < count ? step : 2 * count - 2 - step;
			}
			case tk2dSpriteAnimationClip.WrapMode.Single:
				return 0;
			default:
				return Mathf.Min(tick, count - 1);
		}
	}

	private void showFrame(int frame)
	{
		_shownFrame = frame;
		tk2dBaseSprite sprite = Sprite;
		if (_clip.isPlaceholder || sprite == null)
		{
			return;
		}
		tk2dSpriteAnimationFrame shown = _clip.frames[frame];
		if (shown.spriteCollection != null)
		{
			sprite.Collection = shown.spriteCollection;
		}
		sprite.SetSprite(shown.spriteId);
	}

	/// <summary>The clip itself, or the blank placeholder when there is no clip or it has no frames.</summary>
	private tk2dSpriteAnimationClip playable(tk2dSpriteAnimationClip clip)
	{
		if (clip != null && clip.frames != null && clip.frames.Length > 0)
		{
			return clip;
		}
		return placeholder(clip != null ? clip.name : "");
	}

	/// <summary>A blank clip of one frame and no events that ends like a Once clip (the art is not here).</summary>
	private tk2dSpriteAnimationClip placeholder(string name)
	{
		if (!_placeholders.TryGetValue(name, out tk2dSpriteAnimationClip clip))
		{
			clip = new tk2dSpriteAnimationClip();
			clip.name = name;
			clip.fps = PLACEHOLDER_FPS;
			clip.wrapMode = tk2dSpriteAnimationClip.WrapMode.Once;
			clip.frames = new tk2dSpriteAnimationFrame[] { new tk2dSpriteAnimationFrame() };
			clip.isPlaceholder = true;
			_placeholders[name] = clip;
		}
		return clip;
	}
}
