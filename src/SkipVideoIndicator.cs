/*
 * Shows a prompt that fades in after a delay and fades out on request. It uses the escape key
 * sprite when a keyboard is present, and otherwise a controller button sprite chosen by platform.
 * HOTween animates the color property, whose setter pushes each value into every child text mesh
 * and the chosen sprite.
 */
using UnityEngine;
using Holoville.HOTween;
using tinyAPI;

public class SkipVideoIndicator : MonoBehaviour
{
	private tk2dTextMesh[] _textMeshes;
	private tk2dSprite _sprite;
	public tk2dSprite escKey;
	public tk2dSprite menuButton;
	public tk2dSprite startButton;
	private ControllerManager _controllerManager;

	private Color _color;

	public Camera camera
	{
		set
		{
			tk2dCameraAnchor[] anchors = GetComponentsInChildren<tk2dCameraAnchor>();
			foreach (var anchor in anchors)
			{
				anchor.AnchorCamera = value;
			}
		}
	}

	public Color color
	{
		get
		{
			return _color;
		}
		set
		{
			setColor(value);
		}
	}

	private void Awake()
	{
		_controllerManager = ObjectPool.controllerManager;

		_textMeshes = GetComponentsInChildren<tk2dTextMesh>();

		Reset();
	}

	void setColor(Color color)
	{
		_color = color;
		foreach (var textMesh in _textMeshes)
		{
			textMesh.color = _color;
			textMesh.Commit();
		}
		if (_sprite != null) _sprite.color = _color;
	}

	public void Show()
	{
		if (_controllerManager.hasKeyboard)
		{
			_sprite = escKey;
		}
		else
		{
			_sprite = Platform.host == Platform.XboxOne ? menuButton : startButton;
		}

		Reset();

		// Reset runs first so every fade starts from transparent; the tween waits 5 seconds, then
		// moves to opaque white over 1 second.
		HOTween.To(this, 1.0f, new TweenParms().Prop("color", new Color(1,1,1,1)).Delay(5).Ease(EaseType.EaseOutQuad));
	}

	public void Hide()
	{
		HOTween.Kill(this);

		HOTween.To(this, 1.0f, new TweenParms().Prop("color", new Color(1,1,1,0)).Ease(EaseType.EaseInQuad));
	}

	public void Reset()
	{
		// Sets all three sprites to transparent so that only the one Show picks is faded in.
		HOTween.Kill(this);

		setColor(new Color(1,1,1,0));
		startButton.color = new Color(1,1,1,0);
		menuButton.color = new Color(1,1,1,0);
		escKey.color = new Color(1,1,1,0);
	}
}
