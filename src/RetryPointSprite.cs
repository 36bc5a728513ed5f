/*
 * Moves a sprite around its parent on a circle of radius, at (_phase + phaseOffset) turns; speed
 * adds that many turns per second. For example, at phase 0, offset 0.25 and radius 0.5, the sprite
 * sits at (0.5, 0). It starts at zero scale. Appear and Disappear tween the scale with an elastic
 * ease, or set it at once when immidiate is true.
 */
using UnityEngine;
using Holoville.HOTween;

public class RetryPointSprite : MonoBehaviour {
	public float phaseOffset = 0;
	private float _phase;
	
	public float radius = 0.5f;
	public float speed = 1;
	
	void Awake() {
		setPosition();
		transform.localScale = new Vector3(0, 0, transform.localScale.z);
	}
	
	void Update() {
		_phase += speed * Time.deltaTime;
		setPosition();
	}
	
	void setPosition() {
		transform.localPosition = new Vector3(radius * Mathf.Sin((_phase + phaseOffset) * 2f * Mathf.PI), radius * Mathf.Cos((_phase + phaseOffset) * 2f * Mathf.PI), transform.localPosition.z);
	}
	
	public void Appear(bool immidiate=false) {
		if(immidiate) {
			transform.localScale = Vector3.one;	
		} else {
			HOTween.To(transform, 1f, new TweenParms().Prop("localScale", new Vector3(1f, 1f, transform.localScale.z)).Ease(EaseType.EaseOutElastic));
		}
	}
	
	public void Disappear(bool immidiate=false) {
		if(immidiate) {
			transform.localScale = Vector3.zero;	
		} else {
			HOTween.To(transform, 0.5f, new TweenParms().Prop("localScale", new Vector3(0, 0, transform.localScale.z)).Ease(EaseType.EaseInElastic));
		}
	}
}
