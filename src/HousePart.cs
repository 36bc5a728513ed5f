using UnityEngine;
using System;
using Holoville.HOTween;

[RequireComponent(typeof(tk2dSprite))]
[RequireComponent(typeof(Blink))]
public class HousePart : MonoBehaviour 
{
	private tk2dSprite _sprite;
	private Blink _blink;
	
	private void Awake()
	{
		_sprite = GetComponent<tk2dSprite>();
		// Picks one of the first five sprites in the collection at random.
		_sprite.SetSprite(UnityEngine.Random.Range(0, 5));
		_blink = GetComponent<Blink>();
		_blink.enabled = false;
	}
	
	// Use this for initialization
	private void Start () 
	{
		transform.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0f, 360));
		// Each part flies left and up at a random speed.
		rigidbody2D.velocity = new Vector2(UnityEngine.Random.Range(-5f, -1f), UnityEngine.Random.Range(0.5f, 5f));
		
		// The part blinks for one second after a random 1.5 to 2.5 seconds, then deactivates.
		new CallDelayer().DelayCall(startBlink, UnityEngine.Random.Range(1.5f, 2.5f));;
	}
	
	private void startBlink()
	{
		_blink.enabled = true;
		new CallDelayer().DelayCall(destroy, 1);
	}
	
	private void destroy()
	{
		gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	private void Update () 
	{
	}
}
