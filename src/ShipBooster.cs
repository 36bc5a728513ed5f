using UnityEngine;

/// <summary>
/// One of the spaceship's engines: heroes shoot it down through its Health. When destroyed it hides,
/// shows its explosion and raises onKilled; Reset brings it back whole.
/// </summary>
[RequireComponent(typeof(Health))]
public class ShipBooster : MonoBehaviour
{
	public delegate void KilledDelegate();
	public event KilledDelegate onKilled;

	public GameObject explosion;
	public AudioClip explosionSound;

	private Health _health;
	private SoundManager _soundManager;
	private bool _isKilled;

	private void Awake()
	{
		_health = GetComponent<Health>();
		_soundManager = ObjectPool.soundManager;

		_health.onKilled += handleOnKilled;
	}

	private void OnDestroy()
	{
		_health.onKilled -= handleOnKilled;
	}

	public void Reset()
	{
		_health.Reset();

		if (_isKilled)
		{
			_isKilled = false;
			setShown(true);
		}
	}

	private void handleOnKilled(Health health)
	{
		_isKilled = true;
		setShown(false);

		_soundManager.PlaySoundEffect(explosionSound);

		if (onKilled != null)
		{
			onKilled();
		}
	}

	private void setShown(bool shown)
	{
		renderer.enabled = shown;
		collider2D.enabled = shown;
		explosion.SetActive(!shown);
	}
}
