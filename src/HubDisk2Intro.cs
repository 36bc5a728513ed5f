using UnityEngine;

[RequireComponent(typeof(Level))]
public class HubDisk2Intro : MonoBehaviour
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
		outsideTrigger.onFirstTrigger += handleOnFirstTrigger;
	}
	
	/// <summary>
	/// Done on the first Update so the video, sound and hero spawn start together after every Start
	/// has run.
	/// </summary>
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
		// Only listens for the scene load, and drops the handler when it fires.
		_sceneManager.onStartLoadScene += handleOnStartLoadScene;
	}
	
	private void handleOnStartLoadScene()
	{
		_sceneManager.onStartLoadScene -= handleOnStartLoadScene;
	}
}
