using Holoville.HOTween;
using UnityEngine;

[RequireComponent(typeof(Danger))]
[RequireComponent(typeof(ColliderTrigger))]
public class Shipette : Boss
{
	public GameObject explosion;
	public Health health;
	public AudioClip hitSound;

	public float moveSpeed = 15;
    public float rotationSpeed = 25;
    public float targetDistance = 10;

    private Vector2 _velocity;
    private bool _followPlayer;

    private bool _isKilled;
    private Vector2 _rotation;

	private Danger _danger;
	private TrailRenderer _trailRenderer;

	private ColliderTrigger _colliderTrigger;

	private Transform _target;
    protected override void Awake()
    {
		base.Awake();
		_danger = GetComponent<Danger>();
		_trailRenderer = GetComponent<TrailRenderer>();
		_colliderTrigger = GetComponent<ColliderTrigger>();

        _danger.onHit += handleOnHit;
		_colliderTrigger.onFirstTrigger += handleOnColliderTrigger;
		health.onKilled += handleOnKilled;

        // Harmless while it drops out of the ship; enabled in moveOutComplete.
        collider2D.enabled = false;
    }

    protected override void OnDestroy()
    {
		base.OnDestroy();

		_danger.onHit -= handleOnHit;
		_colliderTrigger.onFirstTrigger -= handleOnColliderTrigger;
		health.onKilled -= handleOnKilled;
    }

	protected override void Start()
	{
        base.Start();

        // Starts facing down (270 degrees), matching the direction of the drop.
        transform.localEulerAngles = new Vector3(0, 0, 270);

		HOTween.To(transform, 0.75f, new TweenParms().Prop("localPosition", new Vector3(0, -4, 0), true).Ease(EaseType.EaseInQuad).OnComplete(moveOutComplete));
	}

	protected override void Update()
    {
		base.Update();

        if (!_isKilled)
        {
			if (_followPlayer && _target != null)
			{
                Vector2 dir = _target.position - transform.position;
                // Turns the facing toward the target by a fraction each frame, so it curves
                // instead of snapping.
                _rotation = Vector3.Slerp(_rotation, dir, rotationSpeed * Time.deltaTime);
                transform.localEulerAngles = new Vector3(0, 0, MathLap.RotationVec2ToAngleInDegrees(_rotation));

                Vector3 targetRotation = MathLap.AngleInDegreesToRotationVec2(transform.eulerAngles.z);
                // Velocity turns toward the facing at 5 units per second, giving the drone some
                // drift.
                _velocity = Vector2.MoveTowards(_velocity, targetRotation, 5 * Time.deltaTime);

                // Within targetDistance it stops steering and keeps its last velocity, so it can
                // be dodged.
                if(dir.magnitude < targetDistance)
                {
                    _followPlayer = false;
                }
			}

            transform.position += moveSpeed * (Vector3)_velocity * Time.deltaTime;
        }
    }

    private void destroy()
    {
        Destroy(gameObject);
    }

	/// <summary>
	/// Several kill paths can fire; a second call replays the sound and schedules a second destroy.
	/// </summary>
	private void kill()
    {
        _isKilled = true;

		_soundManager.PlaySoundEffect(hitSound);

        explosion.SetActive(true);
        renderer.enabled = false;
        _followPlayer = false;
		// Stops the drop tween in case the drone dies during it.
		HOTween.Kill(transform);
		collider2D.enabled = false;
		health.gameObject.SetActive(false);
		_trailRenderer.enabled = false;
		new CallDelayer().DelayCall(destroy, 2, UpdateType.Update);
	}

	private void handleOnKilled(Health health)
    {
        kill();
	}

	private void handleOnColliderTrigger(Collider2D collider)
	{
		kill();
	}

    private void handleOnHit()
    {
        kill();
    }

	private void moveOutComplete()
	{
		// Leaves the ship's transform so it no longer moves with the ship.
		transform.parent = _level.transform;
		_target = findRandomTarget();
		_rotation = MathLap.AngleInDegreesToRotationVec2(transform.eulerAngles.z);
		_velocity = MathLap.AngleInDegreesToRotationVec2(transform.eulerAngles.z);
		_followPlayer = true;
		collider2D.enabled = true;
    }
}
