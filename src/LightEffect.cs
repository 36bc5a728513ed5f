/*
 * Animates a list of colors for the light system. Update moves a fractional color position forward
 * by deltaTime divided by duration, so each color lasts duration seconds. When looping the
 * position wraps to the start; otherwise it stops on the last color and sets isCompleted.
 * Depending on the animation mode, currentColors is rebuilt as one color per slot, a blend between
 * neighbouring colors, a random color, or ten random colors. LightManager reads currentColors
 * every frame and drops the effect once isCompleted is true. The caller's colors list is kept and
 * shared, and it must hold at least one color because slot zero is always read.
 */
using UnityEngine;
using System.Collections.Generic;

// A light effect is created and applied to the lights in the LightManager
public class LightEffect
{
	public enum LightAnimation
	{
		StaticColor,
		CycleThroughColors,
		FadeThroughColors,
		RandomColors,
		RandomColorsRandomPosition
	}

	private List<Color> _colors;
	private LightAnimation _lightAnimation;
	private float _duration;
	private bool _loop;

	private float _time;
	/// <summary>
	/// The integer part picks the color slot and the fraction is progress toward the next slot; the
	/// previous value lets slot changes be detected.
	/// </summary>
	private float _previousColorIndex;
	private float _currentColorIndex;

	private bool _isUpdated;
	private List<Color> _currentColors;
	private bool _isCompleted;

	// light colors is not copied so the user must make sure that the passed in colors list doesn't change
	public LightEffect(List<Color> colors, LightAnimation lightAnimation, float duration, bool loop)
	{
		_colors = colors;
		_isUpdated = false;

		_lightAnimation = lightAnimation;
		_duration = duration;
		_loop = loop;

		_previousColorIndex = 0f;
		_currentColorIndex = 0f;

		_time = 0f;

		// A separate list, so replacing currentColors never touches the caller's colors; in
		// StaticColor mode it holds every color for the lights to spread out.
		_currentColors = new List<Color>();
		_currentColors.AddRange(_colors);
	}

	public List<Color> currentColors
	{
		get { return _currentColors; }
	}

	public bool isCompleted
	{
		get { return _isCompleted; }
	}

	public bool Update(float deltaTime)
	{
		_isUpdated = false;

		if (_lightAnimation == LightAnimation.StaticColor)
		{
			return _isUpdated;
		}

		_time += deltaTime;
		_currentColorIndex += deltaTime / _duration;

		// Example with 3 colors, duration 2 and deltaTime 0.5: the position grows by 0.25 per
		// frame, reaches 3.0 after twelve frames and wraps back to 0.0.
		while (_loop && _currentColorIndex >= _colors.Count)
			_currentColorIndex -= _colors.Count;
		if (!_loop && _currentColorIndex >= _colors.Count)
		{
			_currentColorIndex = _colors.Count - 1;
			_isCompleted = true;
		}

		if (_lightAnimation == LightAnimation.CycleThroughColors)
		{
			// A change in the whole part marks entry into a new slot. Because the previous
			// position starts at 0, the first change happens at 1.0, and a wrap from 2.9 to 0.1
			// also counts.
			if (Mathf.Floor(_previousColorIndex) != Mathf.Floor(_currentColorIndex))
			{
				_isUpdated = true;
				_currentColors = new List<Color>() { _colors[Mathf.FloorToInt(_currentColorIndex)] };
			}
		}
		else if (_lightAnimation == LightAnimation.FadeThroughColors)
		{
			Color startingColor = _colors[Mathf.FloorToInt(_currentColorIndex)];
			Color endingColor = _colors[Mathf.FloorToInt(_currentColorIndex)];

			if (_loop)
			{
				// While looping, the last slot fades back toward the first color, so the cycle has
				// no jump.
				if (_currentColorIndex >= _colors.Count - 1)
				{
					endingColor = _colors[0];
				}
				else
				{
					endingColor = _colors[Mathf.FloorToInt(_currentColorIndex)+1];
				}
			}
			else
			{
				// Without looping, the last slot is both start and end, so the light holds the
				// final color.
				if (_currentColorIndex >= _colors.Count - 1)
				{
					endingColor = _colors[_colors.Count - 1];
					_isCompleted = true;
				}
				else
				{
					endingColor = _colors[Mathf.FloorToInt(_currentColorIndex)+1];
				}
			}

			// The fraction is the blend amount: position 1.25 gives a color 25% of the way from
			// color 1 to color 2.
			Color colorLerp = Color.Lerp(startingColor, endingColor, _currentColorIndex - Mathf.FloorToInt(_currentColorIndex));
			_isUpdated = true;
			_currentColors = new List<Color>() { colorLerp };
		}
		else if (_lightAnimation == LightAnimation.RandomColors)
		{
			if (Mathf.Floor(_previousColorIndex) != Mathf.Floor(_currentColorIndex))
			{
				_isUpdated = true;
				_currentColors = new List<Color>() { _colors[Random.Range(0, _colors.Count)] };
			}
		}
		else if (_lightAnimation == LightAnimation.RandomColorsRandomPosition)
		{
			if (Mathf.Floor(_previousColorIndex) != Mathf.Floor(_currentColorIndex))
			{
				_isUpdated = true;
				_currentColors = new List<Color>();

				// Ten entries, so LightManager can hand lights different colors by their position.
				for (int i = 0; i < 10; i++)
				{
					_currentColors.Add(_colors[Random.Range(0, _colors.Count)]);
				}
			}
		}
		_previousColorIndex = _currentColorIndex;

		return _isUpdated;
	}

	public void SetColor(Color color)
	{
		// In StaticColor mode this stays until replaced, because Update returns before rebuilding
		// the list.
		_currentColors = new List<Color>() { color };
	}

	public void Play(bool loop)
	{
		_loop = loop;
		// Shows the first color right away, but the position is not reset.
		_currentColors = new List<Color>() { _colors[0] };
	}

	public void Stop()
	{

	}

	public void Pause()
	{

	}

	public void Resume()
	{

	}
}
