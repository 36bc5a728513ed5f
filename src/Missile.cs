/*
 * A projectile that flies on a ballistic arc with its sprite turned along its velocity, and that
 * swaps itself for an explosion object when it is hit or killed.
 */
using UnityEngine;

public class Missile : MonoBehaviour {
	public Transform level;
	private Vector2 _velocity;
	public GameObject explosion;
	public Health health;
	public Danger danger;
	
	void Awake()
	{
		danger.onHit += handleonHit;
		health.onKilled += handleonKilled;
	}
	
	void handleonKilled (Health health)
	{
		// The explosion is moved under the level so that it stays active after this object is
		// deactivated.
		explosion.transform.parent = level.transform;
		explosion.gameObject.SetActive(true);
		gameObject.SetActive(false);
	}

	void handleonHit ()
	{
		explosion.transform.parent = level.transform;
		
		explosion.gameObject.SetActive(true);
		gameObject.SetActive(false);
	}
	
	// Use this for initialization
	void Start () {
		// Launch speed is 20 along the sprite's local up, which is why 90 is added to the z angle.
		_velocity = 20 * MathLap.AngleInDegreesToRotationVec2(transform.eulerAngles.z + 90);
	}
	
	// Update is called once per frame
	void Update () {
		_velocity.y -= 20 * Time.deltaTime;
		transform.localPosition += new Vector3(_velocity.x, _velocity.y, 0) * Time.deltaTime;
		// Subtracting 90 points the sprite's local up along the velocity.
		transform.eulerAngles = new Vector3(0, 0, MathLap.RotationVec2ToAngleInDegrees(_velocity)) - new Vector3(0, 0, 90);
	}
}
