using UnityEngine;
using Holoville.HOTween;

public class ConsistantClaw : MonoBehaviour 
{
	public AudioClip[] randomClips;
	public AudioClip audioClip;
	public ParticleSystem[] particleSystems;

	private SoundManager _soundManager;
	private SoundManager.SoundHandle _soundHandle;
    private CallDelayer _callDelayer;
	
	private void Awake()
	{
		_soundManager = ObjectPool.soundManager;
        _callDelayer = new CallDelayer();
	}
	
	private void OnDestroy()
	{
        // Pending delayed calls are cancelled so they do not run on a destroyed object.
        _callDelayer.Cancel();
	}
	
	private void Start()
	{
        _callDelayer.DelayCall(show, 1.0f, UpdateType.Update);
	}
	
	private void show()
	{
		// The final false argument makes the target absolute, sliding the claw to x = 0.
		HOTween.To(transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(0, transform.localPosition.y, transform.localPosition.z), false));
		
		if (audioClip == null)
		{
			// Without a fixed clip, a random clip from randomClips is played.
			_soundHandle = _soundManager.PlayRandomSoundEffect("ConsistantClaw", true, randomClips);
		}
		else
		{
			_soundHandle = _soundManager.PlaySoundEffect(audioClip);
		}
		
        // The claw stays out for two seconds before it retracts.
        _callDelayer.DelayCall(hide, 2, UpdateType.Update);
	}
	
	private void hide()
	{
		HOTween.To(transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(10, transform.localPosition.y, transform.localPosition.z)).Ease(EaseType.EaseInBack).OnComplete(disable));
	}
	
	private void disable()
	{
		foreach (ParticleSystem emitter in particleSystems)
		{
			emitter.Stop();
		}
		
        // Particles are stopped first, and the object is deactivated five seconds later so emitted
        // particles can fade out.
        _callDelayer.DelayCall(setInactive, 5, UpdateType.Update);
	}
	
	private void setInactive()
	{
		gameObject.SetActive(false);
	}
	
	public void Stop()
	{
		// Only the sound is stopped; the slide and delayed calls keep running.
		_soundManager.StopSoundEffect(ref _soundHandle);
	}
}
