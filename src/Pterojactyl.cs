/*
 * Flies a sprite 40 units right over 3 s using its background object, swaps to the foreground
 * object, then accelerates 50 units left over 1.5 s and removes itself.
 */
using UnityEngine;
using Holoville.HOTween;

public class Pterojactyl : MonoBehaviour 
{
	// Use this for initialization
	void Start () {
	
		// The true argument makes the target relative to the start position.
		HOTween.To(transform, 3.0f, new TweenParms().Prop("position", new Vector3(40.0f, 0.0f, 0.0f), true).Ease(EaseType.Linear).OnComplete(moveBack));
	}
	
	public GameObject background;
	public GameObject foreground;
	
	void moveBack()
	{
		background.gameObject.SetActive(false);
		foreground.gameObject.SetActive(true);
		
		HOTween.To(transform, 1.5f, new TweenParms().Prop("position", new Vector3(-50.0f, 0.0f, 0.0f), true).Ease(EaseType.EaseInQuad).OnComplete(destroy));
	}
	
	void destroy()
	{
		Destroy(gameObject);
	}
}
