/*
 * One shield panel that flies out of and back into its slot. moveOut parks it 6 units outward
 * along its angle with a zero-radius collider, and Assemble tweens the position and radius back
 * over 2 seconds. A kill on its Health deactivates the panel and notifies the owning shield. Every
 * frame it shades itself between grey and white from the shield's current rotation.
 */
using UnityEngine;

public class InnershipBossShieldPanel : MonoBehaviour
{
	public AudioClip explosionSound;
	private float _maxDist = 6;

	private SoundManager _soundManager;
	private tk2dSprite _sprite;
	private Health _health;
	private Transform _row;
	private InnershipBossShield _shield;
	private float _r;
	private float _dist;
	private float _color = -1;
	private CircleCollider2D _collider;
	private Vector3 _originalPosition;
	private float _originalRadius;

	private void Awake() {
		_soundManager = ObjectPool.soundManager;

		_sprite = GetComponent<tk2dSprite>();
		_health = GetComponentInChildren<Health>();
		_row = transform.parent;
		// Expects the hierarchy panel, row, intermediate parent, shield, so the shield sits two
		// levels above the row.
		_shield = _row.parent.parent.GetComponent<InnershipBossShield>();
		_collider = (CircleCollider2D)_health.gameObject.collider2D;
		_originalPosition = transform.localPosition;
		_originalRadius = _collider.radius;

		_r = Mathf.Atan2(_row.localPosition.y, transform.localPosition.x) / Mathf.PI * 180;
		_dist = Mathf.Sqrt(transform.localPosition.x * transform.localPosition.x + _row.localPosition.y * _row.localPosition.y);
		moveOut();

		_health.onKilled += handleKilled;
	}

	private void OnDestroy () {
		_health.onKilled -= handleKilled;
	}

	private void Update () {
		// Brightness comes from the panel's angle on the rotating shield. With shield z 0 and _r
		// -45, the sine is 1, and a _dist of 3 gives 1 - 0.5 = 0.5 grey; a negative sine clamps to
		// 0, giving white.
		float v = 1 - Mathf.Clamp(Mathf.Sin((_shield.transform.localEulerAngles.z + _r + 135) * Mathf.Deg2Rad) * (_dist / _maxDist), 0f, 1f);

		if (_color != v) {
			_sprite.color = new Color(v, v, v);
			_color = v;
		}
	}

	private void handleKilled(Health health) {
		_soundManager.PlaySoundEffect(explosionSound);

		gameObject.SetActive(false);
		_shield.handlePanelKilled();
	}

	private void moveOut() {
		// Tweens are killed first so a running Assemble cannot pull the panel or its radius back
		// afterward.
		Holoville.HOTween.HOTween.Kill(transform);

		transform.localPosition = new Vector3(_originalPosition.x + Mathf.Cos(_r * Mathf.Deg2Rad) * _maxDist, _originalPosition.y + Mathf.Sin(_r * Mathf.Deg2Rad) * _maxDist, _originalPosition.z);

		Holoville.HOTween.HOTween.Kill(_collider);

		_collider.radius = 0;
	}

	public void Reset() {
		gameObject.SetActive(true);
		_health.Reset();
		moveOut();
	}

	public void Hide() {
		gameObject.SetActive(false);
		moveOut();
	}

	public void Assemble() {
		moveOut();
		Holoville.HOTween.HOTween.To(transform, 2f, new Holoville.HOTween.TweenParms().Prop("localPosition", _originalPosition).Ease(Holoville.HOTween.EaseType.EaseInOutQuad));
		Holoville.HOTween.HOTween.To(_collider, 2f, new Holoville.HOTween.TweenParms().Prop("radius", _originalRadius).Ease(Holoville.HOTween.EaseType.EaseInOutQuad));
	}
}
