/*
 * Runs an enemy that removes itself 10 seconds after Awake and, if killed first, leaves a detached
 * explosion and plays an explosion sound.
 */
using UnityEngine;

public class Croco : MonoBehaviour {
	
	public Health health;
	
	public RotateAroundPoint rotateAroundPoint;
	
	public GameObject explosion;
	
	public AudioClip explode;
	
	SoundManager _soundManager;
	
	void Awake()
	{
		_soundManager = ObjectPool.soundManager;
	
		health.onKilled += handleOnKilled;
		
		(new CallDelayer()).DelayCall(destroy, 10.0f);
	}
	
	void destroy()
	{
		Destroy(gameObject);
	}

	void OnDestroy()
	{
		Destroy(explosion.gameObject);
		
		health.onKilled -= handleOnKilled;
	}
	
	void handleOnKilled(Health health) 
	{
		_soundManager.PlaySoundEffect(explode);
	
		// Reparented so the explosion survives deactivating this object; OnDestroy deletes it
		// explicitly.
		explosion.transform.parent = transform.parent;
		explosion.SetActive(true);
		gameObject.SetActive(false);	
	}
}
