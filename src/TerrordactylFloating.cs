/*
 * Slides to x 26 over 0.5 s on Start, then plays its scream at 0.75 s, after the slide ends.
 */
using UnityEngine;
using Holoville.HOTween;

public class TerrordactylFloating : MonoBehaviour 
{
	private SoundManager _soundManager;
	public AudioClip terrordactylClip;

	// Use this for initialization
	public void Awake () 
	{
		// The sound manager is fetched here, before the delayed scream call can fire.
		_soundManager = ObjectPool.soundManager;
	}

	public void Start () 
	{
		HOTween.To(transform, 0.5f, new TweenParms().Prop("position", new Vector3(26, transform.position.y, transform.position.z)));
		new CallDelayer().DelayCall(playScream, 0.75f);
	}

	private void playScream()
	{
		_soundManager.PlaySoundEffect(terrordactylClip);
	}
}
