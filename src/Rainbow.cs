/*
 * A pooled rainbow shot. Shoot places and orients it, plays its sound and music, casts a ray for
 * an enemy and schedules a fade after five seconds. Fall instead drops it with growing speed and
 * casts downward every frame. A hit enemy takes damage for half a second. After that the rainbow
 * fades to half alpha, disables its collider, fades out and returns to the pool, with each step
 * started by the previous tween's completion.
 */
using UnityEngine;
using Holoville.HOTween;

public class Rainbow : MonoBehaviour
{
	private const float TWEEN_DURATION = 0.5f;
	private const float DISAPPEAR_TIME = 5f;
	private const float DAMAGE_AMOUNT = 1f;
	private const float DAMAGE_TIME = 0.5f;
	private const float RAY_LENGTH = 3f;
	private const float FALL_SPEED = 30f;
	
	public AudioClip shootSound;
	public LayerMask enemyLayerMask;
	private SoundManager _soundManager;
	private MusicManager _musicManager;
	private tk2dSprite _sprite;
	private tk2dSpriteAnimator _animator;
	private SoundManager.SoundHandle _soundHandle;
	private CallDelayer _callDelayer;
	/// <summary>
	/// Kept only so Update can draw the last ray while damage is applied.
	/// </summary>
	private Ray2D _ray;
	private Health _enemyHealth;
	private float _damageTime;
	private float _fallVelocity;
	
	private void Awake()
	{
		_soundManager = ObjectPool.soundManager;
		_musicManager = ObjectPool.musicManager;
		_sprite = GetComponentInChildren<tk2dSprite>();
		_animator = GetComponentInChildren<tk2dSpriteAnimator>();
		_callDelayer = new CallDelayer();
	}
	
	private void Update()
	{
		if (_damageTime > 0)
		{
			Debug.DrawRay(_ray.origin, _ray.direction * RAY_LENGTH);
			if (_enemyHealth != null)
			{
				// DAMAGE_AMOUNT per second, so a full 0.5 s window deals about 0.5.
				_enemyHealth.ApplyDamage(DAMAGE_AMOUNT * Time.deltaTime);
			}
			_damageTime -= Time.deltaTime;
			// When damage ends, the fade starts at once, ahead of the scheduled five-second
			// disappear.
			if (_damageTime <= 0)
			{
				disappear();
			}
		}
		
		if (_fallVelocity > 0)
		{
			Vector2 prevPosition = transform.position;
			// Rotated into the rainbow's frame so it falls along its own down axis, and the speed
			// grows by 30 units per second every second.
			Vector2 direction = MathLap.RotateVec2(new Vector2(0f, _fallVelocity * Time.deltaTime), -transform.localEulerAngles.z);
			prevPosition -= direction;
			transform.position = new Vector3(prevPosition.x, prevPosition.y, transform.position.z);
			_fallVelocity += FALL_SPEED * Time.deltaTime;
			damageEnemy(_sprite.transform.position, -Vector2.up);
		}
	}
	
	private void OnDestroy()
	{
		_callDelayer.Cancel();
	}
	
	private void disappear()
	{
		// Cancels any pending delayed disappear so it can't restart the fade partway through.
		_callDelayer.Cancel();
		HOTween.Kill(_sprite);
		HOTween.To(_sprite, 0.25f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0.5f), false).Ease(EaseType.Linear).OnComplete(disableCollider));
	}
	
	private void disappear(float delay)
	{
		_callDelayer.DelayCall(disappear, delay);
	}
	
	private void disableCollider()
	{
		_callDelayer.Cancel();
		HOTween.Kill(_sprite);
		HOTween.To(_sprite, 0.25f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f), false).Ease(EaseType.Linear).OnComplete(destroy));
		_sprite.collider2D.enabled = false;
	}
	
	private void destroy()
	{
		// Cleared so a reused instance starts its next Shoot from a clean state.
		_animator.SetFrame(0);
		_soundManager.StopSoundEffect(ref _soundHandle);
		_callDelayer.Cancel();
		_damageTime = 0;
		_fallVelocity = 0;
		ObjectPool.PutResource("Rainbow", gameObject);
	}
	
	private void damageEnemy(Vector2 position, Vector2 direction)
	{
		bool prevEnabled = _sprite.collider2D.enabled;
		_ray = new Ray2D(position, direction);
		// The rainbow's own collider is off during the cast so the ray can't stop on it, and it is
		// restored afterwards.
		_sprite.collider2D.enabled = false;
		RaycastHit2D hit = Physics2D.Raycast(_ray.origin, _ray.direction, RAY_LENGTH, enemyLayerMask);
		_sprite.collider2D.enabled = prevEnabled;
		if (hit.collider != null)
		{
			_enemyHealth = hit.collider.GetComponent<Health>();
			// A hit restarts the damage window, so while falling each frame's hit resets it to 0.5
			// s.
			_damageTime = DAMAGE_TIME;
		}
	}
	
	public void Shoot(Vector3 position, Vector2 direction, float rotateZ)
	{
		_animator.Play(false);
		transform.position = position;
		// The x scale takes direction.x, so a negative x flips the sprite horizontally.
		transform.localScale = new Vector3(direction.x, 1f, 1f);
		transform.localEulerAngles = new Vector3(0f, 0f, rotateZ);
		_sprite.color = new Color(1f, 1f, 1f, 1f);
		_sprite.collider2D.enabled = true;
		_soundHandle = _soundManager.PlaySoundEffect(shootSound);
		_musicManager.PlayRainbowMusic();
		// Clears what is left from a previous use before casting again.
		_damageTime = 0;
		_fallVelocity = 0;
		damageEnemy(position, MathLap.RotateVec2(direction, -rotateZ));
		disappear(DISAPPEAR_TIME);
	}
	
	public void Fall()
	{
		disappear(DISAPPEAR_TIME);
		_sprite.collider2D.enabled = false;
		_sprite.color = new Color(1f, 1f, 1f, 0.5f);
		_fallVelocity = 1f;
	}
}
