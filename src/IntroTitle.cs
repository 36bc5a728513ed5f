/*
 * Plays an intro title once. The sprite starts transparent at 95% scale. Two seconds after Start,
 * it slides from 0.4 left of its resting position to 0.4 right over eight seconds. Meanwhile it
 * fades in for one second, holds for six and fades out for one, so the fade ends when the slide
 * does.
 */
using UnityEngine;
using Holoville.HOTween;

[RequireComponent(typeof(tk2dSprite))]
public class IntroTitle : MonoBehaviour {
	private tk2dSprite _sprite;
	private Vector3 _basePosition;
	
	private void Awake() {
		_sprite = GetComponent<tk2dSprite>();
		// This is set in Awake so the title stays hidden during the two-second wait.
		_sprite.color = new Color(1f, 1f, 1f, 0f);
		_sprite.scale = Vector3.one * 0.95f;
		_basePosition = transform.localPosition;
	}
	
	private void Start() {
		new CallDelayer().DelayCall(tween, 2f);
	}

	private void tween() {
		transform.localPosition = _basePosition + new Vector3(-0.4f, 0, 0);
		HOTween.To(transform, 8f, new TweenParms().Prop("localPosition", _basePosition + new Vector3(0.4f, 0, 0)).Ease(EaseType.Linear));
		
		Sequence mySequence = new Sequence();
		mySequence.Append(HOTween.To(_sprite, 1f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 1f)).Ease(EaseType.EaseOutQuad)));
		mySequence.AppendInterval(6);
		mySequence.Append(HOTween.To(_sprite, 1f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)).Ease(EaseType.EaseInQuad)));
		mySequence.Play();
		
		Sequence scaleSequence = new Sequence();
		scaleSequence.Append(HOTween.To(_sprite, 4f, new TweenParms().Prop("scale", Vector3.one).Ease(EaseType.EaseOutQuad)));
		scaleSequence.Append(HOTween.To(_sprite, 4f, new TweenParms().Prop("scale", Vector3.one * 0.95f).Ease(EaseType.EaseInQuad)));
	}
	
	private void Update() {
	}
}
