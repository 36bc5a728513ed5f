/*
 * Rotating boss shield built from child panels. Activate assembles the panels and starts an
 * activity timer, each panel kill reports to handlePanelKilled, and once enough panels are gone
 * explode hides the rest, raises onExplode and deactivates the object when the explosion animation
 * ends. _activeTime is -1 while inactive and counts up from 0 after Activate, so isActive turns
 * true 0.5 seconds after activation.
 */
using UnityEngine;

public class InnershipBossShield : Boss
{
	private const float ACTIVE_AFTER = 0.5f;

	public float rotationSpeed = -90;
	public tk2dSpriteAnimator explosion;
	public AudioClip explosionSound;
	public int minHealth = 5;

	public delegate void InnershipBossShieldEvent ();
	public event InnershipBossShieldEvent onExplode;

	public bool isActive {
		get {
			return _activeTime >= ACTIVE_AFTER;
		}
	}

	private InnershipBossShieldPanel[] _panels;

	private int _health;
	private float _activeTime = -1;

	protected override void Awake ()
	{
		base.Awake ();

		_panels = GetComponentsInChildren<InnershipBossShieldPanel> ();
		gameObject.SetActive(false);
	}

	protected override void Update ()
	{
		base.Update ();

		float rot = transform.localEulerAngles.z + rotationSpeed * Time.deltaTime;

		// Keeps the angle within 0–360: at z 10, speed -90 and a 0.2 s frame, 10 - 18 = -8 becomes
		// 352.
		while (rot < 0) {
			rot += 360;
		}
		while (rot > 360) {
			rot -= 360;
		}

		if (_activeTime >= 0) {
			_activeTime += Time.deltaTime;
		}

		transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, rot);
	}

	private void explode() {
		_soundManager.PlaySoundEffect (explosionSound);

		explosion.Play (false);
		explosion.AnimationCompleted += exploded;

		for (int a = 0; a < _panels.Length; a++) {
			_panels[a].Hide();
		}

		_activeTime = -1;

		if (onExplode != null) {
			onExplode();
		}
	}

	private void exploded(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip) {
		explosion.AnimationCompleted -= exploded;

		gameObject.SetActive (false);
	}

	public void Activate() {
		if (_activeTime < 0) {
			_health = _panels.Length;
			gameObject.SetActive(true);
			_activeTime = 0;

			for (int a = 0; a < _panels.Length; a++) {
				_panels[a].Assemble();
			}
		}
	}

	public void Reset() {
		_health = _panels.Length;
		for (int a = 0; a < _panels.Length; a++) {
			_panels[a].Reset();
		}

		gameObject.SetActive(false);
		_activeTime = -1;
	}

	public void handlePanelKilled () {
		if (_health > 0 && _activeTime >= 0) {
			_health --;

			// With 12 panels and minHealth 5, the eighth kill brings health to 4 and explodes the
			// shield; after that _activeTime is -1, so further kills are ignored.
			if (_health < minHealth) {
				explode();
			}
		}
	}
}
