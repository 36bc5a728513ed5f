using UnityEngine;

[RequireComponent(typeof(Level))]
public class HubIntro : MonoBehaviour
{
	public ColliderTrigger outsideTrigger;
	private SceneManager _sceneManager;
	private VideoPlayer _videoPlayer;
	public AudioClip videoAudio;
	private SoundManager _soundManager;
	private Level _level;
	private bool _isPlaying;
	
	private void Awake()
	{
		_sceneManager = ObjectPool.sceneManager;
		_soundManager = ObjectPool.soundManager;
		_level = GetComponent<Level>();
	}
	
	private void Start()
	{
		_videoPlayer = FindObjectOfType<VideoPlayer>();
		// Prepares the next level early so the exit trigger can move there straight away.
		_sceneManager.InitializeLevel(_sceneManager.GetNextLevelIndex());
		outsideTrigger.onFirstTrigger += handleOnFirstTrigger;
	}
	
	private void Update()
	{
		if (!_isPlaying)
		{
			_videoPlayer.Play();
			_soundManager.PlaySoundEffect(videoAudio);
			// Heroes appear 840/63, about 13.3 seconds, into the video.
			_level.SpawnHeroes(840f/63);
			_isPlaying = true;
		}
	}
	
	private void handleOnFirstTrigger(Collider2D otherCollider)
	{
		// Touching the outside trigger once leaves the hub for the next level with a fade.
		_sceneManager.TransitionToLevel(_sceneManager.GetNextLevelIndex(), SceneManager.TransitionEffect.FadeToBlack);
	}
}
