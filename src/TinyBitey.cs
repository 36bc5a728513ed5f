/*
 * A homing enemy that chases a target with a wandering offset, latches on when its trigger meets
 * the target's collider, and draws a wavy tail through a LineRenderer. Awake wires the kill and
 * trigger handlers and starts a self-rescheduling offset timer. Update either steers toward the
 * target plus the offset or, once latched, pins the body next to the target. On death it leaves
 * its explosion in the parent, deactivates, and destroys itself after 10 s.
 */
using UnityEngine;

public class TinyBitey : MonoBehaviour 
{
	public ParticleSystem blood;
	public Danger danger;
	public tk2dSpriteAnimator animator;
	public Health health;
	public Transform target;
	public TrailRenderer trail;
	public GameObject explosion;
	public AudioClip explodeSound;
	public ColliderTrigger colliderTrigger;
	public LineRenderer lineRenderer;

	private float _timeLatchedOn;
	private SoundManager _soundManager;
	private Vector2 _direction;
	private bool _latchedOn;
	/// <summary>
	/// These hold the tail state, 100 points and the unit heading at each, with the head at index
	/// 0.
	/// </summary>
	private Vector2[] lineRenderPositions = new Vector2[100];
	private Vector2[] lineRenderAngles = new Vector2[100];
	/// <summary>
	/// This limits how much the heading vector can change per second, so turns are gradual.
	/// </summary>
	private float _maxDistanceDelta = 1;
	private Vector2 randomOffset = Vector2.zero;

	private void Awake()
	{
		_soundManager = ObjectPool.soundManager;
		health.onKilled += handleOnKilled;
		setRandomOffset();
		colliderTrigger.onFirstTrigger += handleOnFirstTrigger;
		for(int a = 0; a < lineRenderPositions.Length; a++)
		{
			// Every point starts at the origin heading +x, and Update rebuilds the tail from the
			// head each frame.
			lineRenderPositions[a] = new Vector2(0, 0);
			lineRenderAngles[a] = new Vector2(1, 0);
		}
	}

	private void handleOnFirstTrigger(Collider2D collider)
	{
		if(!_latchedOn)
		{
			if(target.gameObject.collider2D == collider)
			{
				blood.Play();
				animator.Play();
				_latchedOn = true;
			}
			else
			{
				// Any other collider re-arms the trigger, so a later touch on the target still
				// registers.
				colliderTrigger.ResetFirst();
			}
		}
	}

	private void destroy()
	{
		Destroy(gameObject);
	}

	private void OnDestroy()
	{
		Destroy(explosion.gameObject);
		health.onKilled -= handleOnKilled;
		colliderTrigger.onFirstTrigger -= handleOnFirstTrigger;
	}

	private void handleOnKilled(Health health)
	{
		_soundManager.PlaySoundEffect(explodeSound);
		// The explosion moves to the parent before this object deactivates so that it stays
		// visible. OnDestroy removes it later.
		explosion.transform.parent = transform.parent;
		explosion.gameObject.SetActive(true);
		gameObject.SetActive(false);
		new CallDelayer().DelayCall(destroy, 10);
	}

	private void setRandomOffset()
	{
		// A new offset inside radius 2 is picked every 2 s, so the chase wanders around the
		// target.
		randomOffset = 2 * UnityEngine.Random.insideUnitCircle;
		new CallDelayer().DelayCall(setRandomOffset, 2);
	}

	public void Update()
	{
		if(_latchedOn)
		{
			// The latched position is the target plus the vector MathLap derives from the body's z
			// angle.
			Vector2 targetPos = target.position + (Vector3)MathLap.AngleInDegreesToRotationVec2(transform.localEulerAngles.z);
			Vector2 currentPos = transform.position;
			Vector2 newDirection = (targetPos - currentPos).normalized;
			_direction = newDirection;
			Vector2.MoveTowards(_direction, newDirection, _maxDistanceDelta  * Time.deltaTime);
			transform.position = new Vector3(targetPos.x, targetPos.y, transform.position.z);
			trail.time = 0.1f;
			_timeLatchedOn += Time.deltaTime;
			// After more than 2 s latched, the danger object is switched on.
			if(_timeLatchedOn > 2)
			{
				danger.gameObject.SetActive(true);
			}
		}
		else
		{
			Vector2 targetPos = (Vector2)target.position + randomOffset;
			Vector2 currentPos = transform.position;
			Vector2 newDirection = (targetPos - currentPos).normalized;
			_direction = Vector2.MoveTowards(_direction, newDirection, _maxDistanceDelta  * Time.deltaTime);
			// Speed is 20 times the heading's length. The heading starts at zero and grows toward
			// length 1 through MoveTowards.
			transform.position += (Vector3)_direction * Time.deltaTime * 20;
			transform.localEulerAngles = new Vector3(0, 0, MathLap.RotationVec2ToAngleInDegrees(-_direction));
		}
		// A longer heading gives a shorter trail; length 1 gives 0.5 s.
		trail.time = 0.5f / _direction.magnitude;
		lineRenderPositions[0] = this.transform.position;
		lineRenderAngles[0] = MathLap.AngleInDegreesToRotationVec2(this.transform.eulerAngles.z);
		lineRenderer.SetPosition(0, new Vector3(lineRenderPositions[0].x, lineRenderPositions[0].y, lineRenderer.transform.position.z));
		for(int a = 1; a < lineRenderPositions.Length; a++)
		{
			Vector2 currentPos = lineRenderPositions[a];
			Vector2 prevPos = lineRenderPositions[a - 1];
			Vector2 newDirection = (currentPos - prevPos).normalized;
			Vector2 oldDirection = lineRenderAngles[a - 1];
			// The turn is wrapped into −180 to 180, so 350° minus 10° becomes −20° rather than
			// 340°.
			float angle = (MathLap.RotationVec2ToAngleInDegrees(newDirection) - MathLap.RotationVec2ToAngleInDegrees(oldDirection));
			while(angle < -180)
			{
				angle += 360;
			}
			while(angle > 180)
			{
				angle -= 360;
			}
			// Each segment turns by the wrapped difference, clamped to ±4°, plus a ±4° sine wiggle
			// whose phase shifts by 0.2 rad per point.
			lineRenderAngles[a] = MathLap.RotateVec2(lineRenderAngles[a - 1], Mathf.Clamp(-angle, -4, 4) + 4 * Mathf.Sin(10 * Time.time + a / 5f));
			// Spacing is a fixed 0.1, so the 99 segments span about 9.9 units.
			lineRenderPositions[a] = prevPos + 0.1f * lineRenderAngles[a];
			lineRenderer.SetPosition(a, new Vector3(lineRenderPositions[a].x, lineRenderPositions[a].y, lineRenderer.transform.position.z));
		}
	}
}
