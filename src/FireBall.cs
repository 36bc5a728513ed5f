/*
 * Arms a fireball's collider and danger zone 0.5 s after Start, then explodes it at a random time
 * between 1.5 and 2.5 s, freezing its body, and destroys it one second later.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
[RequireComponent(typeof(Collider2D))]
public class FireBall : MonoBehaviour 
{
	public Danger danger;
	
	public GameObject explosion;

	void Awake()
	{
		danger.gameObject.SetActive(false);
	}
	
	void Start()
	{
		(new CallDelayer()).DelayCall(arm, 0.5f);
		
		(new CallDelayer()).DelayCall(explode, Random.Range(1.5f, 2.5f));
	}
	
	void arm()
	{
		GetComponent<Collider2D>().enabled = true;
		danger.gameObject.SetActive(true);
	}
	
	void explode()
	{
		GetComponent<ParticleSystem>().Stop();	
		
		explosion.SetActive(true);
		
		// Velocity and spin are zeroed so the explosion stays in place.
		rigidbody2D.velocity = new Vector2(0.0f, 0.0f);
		rigidbody2D.angularVelocity = 0.0f;
		
		(new CallDelayer()).DelayCall(destroy, 1.0f);
	}
	
	void destroy()
	{
		GetComponent<Collider2D>().enabled = false;
		Destroy(gameObject);
	}
}
