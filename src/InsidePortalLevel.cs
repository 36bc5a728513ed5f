using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class InsidePortalLevel : MonoBehaviour
{
	public AudioClip timeRewindSound;
	private SoundManager _soundManager;
	
	private SceneManager _sceneManager;
	public GameObject clockGameObject;
	public PortalClock[] clockGameObjects;
	public Queue queue;
	private int _clockNum;
	
	private List<CallDelayer> _callDelayers = new List<CallDelayer>();
	
	private void Awake()
	{
		_sceneManager = ObjectPool.sceneManager;
		_soundManager = ObjectPool.soundManager;
	}
	
	private void Start()
	{
		_clockNum = 0;
		_soundManager.PlaySoundEffect(timeRewindSound);
		// Prepares the next level now, since the portal transition follows 3 seconds later.
		_sceneManager.InitializeLevel(_sceneManager.GetNextLevelIndex());
		
		CallDelayer nextLevelCallDelayer = new CallDelayer();
		nextLevelCallDelayer.DelayCall(nextLevel, 3f);
		_callDelayers.Add(nextLevelCallDelayer);
		
		// Clocks appear one after another, 0.25 to 1 second apart, so the last may come after the
		// level change starts.
		float timeTil = Random.Range(0.25f, 1f);
		for (int i = 0; i < clockGameObjects.Length; i++)
		{
			CallDelayer gameObjectCallDelayer = new CallDelayer();
			gameObjectCallDelayer.DelayCall(spawnClock, timeTil);
			_callDelayers.Add(gameObjectCallDelayer);
			
			timeTil += Random.Range(0.25f, 1f);
		}
	}
	
	private void spawnClock()
	{
		// Clocks are used in array order; each delayed call takes the next one.
		GameObject go = clockGameObjects[_clockNum].gameObject;
		go.gameObject.SetActive(true);
		
		// Range(100,100) is always 100, so clocks start on a circle of radius 100.
		Vector2 pos = Random.Range(100f, 100f) * Random.insideUnitCircle.normalized;
		go.transform.position = new Vector3(pos.x, pos.y, go.transform.position.z);
		go.transform.localEulerAngles = new Vector3(0, 0, Random.Range(0f, 360f));
		go.transform.parent = clockGameObject.transform.parent;
		
		// Each clock drifts at 10 units in a random direction, keeping its z translation.
		Vector2 transl = 10f * MathLap.AngleInDegreesToRotationVec2(Random.Range(0f, 360f));
		go.GetComponent<Translator3D>().translation = new Vector3(transl.x, transl.y, go.GetComponent<Translator3D>().translation.z);
		
		_clockNum++;
	}
	
	private void nextLevel()
	{
		_sceneManager.TransitionToLevel(_sceneManager.GetNextLevelIndex(), SceneManager.TransitionEffect.Portal);
	}
	
	public void OnDestroy()
	{
		// Pending calls are cancelled so none fire on this destroyed object.
		foreach (CallDelayer cd in _callDelayers)
		{
			cd.Cancel();
		}
	}
}
