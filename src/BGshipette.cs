using UnityEngine;
using System;

public class BGshipette : MonoBehaviour 
{
	public float xSpeed = 30f;
	public float sinAmplitude = 0.05f;
	public float sinFrequency = 3f;
	
	private float randomizer;
	private float startDelay = 1;
	private float countDownToDestruction = 10;
	
	
	// Use this for initialization
	void Start () 
	{
		randomizer = UnityEngine.Random.Range(0f,10f);
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Movement waits for the one-second start delay, but the self-destruct countdown runs from
		// the first frame.
		if( startDelay <= 0 )
		{
			// The random phase keeps several shipettes from bobbing and tilting in step.
			transform.position += new Vector3( xSpeed, Mathf.Sin( randomizer + Time.time * sinFrequency ) 
									* sinAmplitude, 0 ) * Time.deltaTime;
			transform.eulerAngles = new Vector3( 0, 0, Mathf.Sin( randomizer + Time.time * sinFrequency ) 
									* 10 ) ;
		}
		startDelay -= Time.deltaTime;

		// The object is destroyed about ten seconds after it first updates, whether or not it has
		// left the screen.
		countDownToDestruction -= Time.deltaTime;
		if( countDownToDestruction < 0 )
			Destroy( gameObject );
	}
}
