/*
 * Blinks whichever of a tk2d sprite and text mesh sit on this object. Each one fades to opaque
 * white over half a second, holds for one second, then fades to transparent over half a second.
 * The completion callbacks of the fade-in and fade-out methods hand off to each other without end,
 * giving a two-second cycle.
 */
using UnityEngine;
using Holoville.HOTween;

public class BlinkFade : MonoBehaviour {
	private tk2dSprite _sprite;
	private tk2dTextMesh _textMesh;

	private void Awake() {
		_sprite = GetComponent<tk2dSprite>();
		_textMesh = GetComponent<tk2dTextMesh>();
	}
	
	private void Start() {
		if (_sprite != null) {
			fadeInSprite();
		}
		if (_textMesh != null) {
			fadeInTextMesh();
		}
	}
	
	private void fadeInSprite() {
		HOTween.To(_sprite, 0.5f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 1f)).Ease(EaseType.EaseOutQuad).OnComplete(fadeOutSprite));
	}
	
	private void fadeInTextMesh() {
		// Commit runs on every tween step so the changing color is applied to the text mesh.
		HOTween.To(_textMesh, 0.5f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 1f)).Ease(EaseType.EaseOutQuad).OnComplete(fadeOutTextMesh).OnUpdate(_textMesh.Commit));
	}
	
	private void fadeOutSprite() {
		HOTween.To(_sprite, 0.5f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)).Delay(1f).Ease(EaseType.EaseInQuad).OnComplete(fadeInSprite));
	}
	
	private void fadeOutTextMesh() {
		HOTween.To(_textMesh, 0.5f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)).Delay(1f).Ease(EaseType.EaseInQuad).OnComplete(fadeInTextMesh).OnUpdate(_textMesh.Commit));
	}
	
	private void Update() {
	}
}
