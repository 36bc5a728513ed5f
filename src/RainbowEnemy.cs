using UnityEngine;

/// <summary>
/// A pooled enemy for heroes with the rainbow gun: it drifts through one of the level's safe-area
/// boxes, bouncing off its edges, until rainbows (or anything else) use up its Health; then it goes
/// back to the pool.
/// </summary>
[RequireComponent(typeof(Health))]
public class RainbowEnemy : MonoBehaviour
{
	private const string RESOURCE_PATH = "Enemies/RainbowEnemy";

	public float speed = 3f;

	private Health _health;
	private SafeAreaBounds _safeAreaBounds;
	private Vector2 _velocity;

	private void Awake()
	{
		_health = GetComponent<Health>();
		_health.onKilled += handleOnKilled;
	}

	private void OnDestroy()
	{
		_health.onKilled -= handleOnKilled;
	}

	/// <summary>
	/// Places it at a random spot of a random safe-area box of the level, at depth z, with full
	/// health and a random heading.
	/// </summary>
	public void Initialize(Level level, float z)
	{
		SafeAreaBounds[] safeAreaBounds = level.safeArea.safeAreaBounds;
		_safeAreaBounds = safeAreaBounds[Random.Range(0, safeAreaBounds.Length)];

		Rect bounds = _safeAreaBounds.bounds;
		transform.position = new Vector3(Random.Range(bounds.xMin, bounds.xMax), Random.Range(bounds.yMin, bounds.yMax), z);

		_velocity = speed * MathLap.AngleInDegreesToRotationVec2(Random.Range(0f, 360f));
		_health.Reset();
		gameObject.SetActive(true);
	}

	private void Update()
	{
		if (_safeAreaBounds == null)
		{
			return;
		}

		// The box is read every frame, because a box left unset is only filled in by its Start.
		Rect bounds = _safeAreaBounds.bounds;
		Vector3 position = transform.position;

		if (position.x < bounds.xMin) _velocity.x = Mathf.Abs(_velocity.x);
		if (position.x > bounds.xMax) _velocity.x = -Mathf.Abs(_velocity.x);
		if (position.y < bounds.yMin) _velocity.y = Mathf.Abs(_velocity.y);
		if (position.y > bounds.yMax) _velocity.y = -Mathf.Abs(_velocity.y);

		transform.position = position + (Vector3)(_velocity * Time.deltaTime);
	}

	private void handleOnKilled(Health health)
	{
		_safeAreaBounds = null;
		ObjectPool.PutResource(RESOURCE_PATH, gameObject);
	}
}
