/*
 * Moves a raptor boss to (35, 8) over 3 s and fires a missile copy under level on each bazooka
 * frame event while stepping the bazooka's aim. A blink overlay flashes for one frame after each
 * health loss. On death it disables its danger, bazooka and health object and plays a fall-down
 * animation.
 */
using UnityEngine;
using Holoville.HOTween;

public class RaptorRex : MonoBehaviour
{
	public Transform level;
	
	public GameObject missile;

	public tk2dSpriteAnimator bodyAnimator;
	
	public Danger danger;
	
	public Health health;
		
	public tk2dSpriteAnimator bazookaAnimator;
	
	public Blink blink;
	
	public AudioClip shootSound;
	
	SoundManager _soundManager;
	
	bool _isLosingHealth;
	
	float _bazookaRotation;
	
	public void Awake()
	{
		_soundManager = ObjectPool.soundManager;
	
		bazookaAnimator.AnimationEventTriggered += handleAnimationEventTriggered;
		health.onLosingHealth += handleonLosingHealth;
		health.onKilled += handleonKilled;
	}
	
	public void Start()
	{
		HOTween.To(transform, 3.0f, new TweenParms().Prop("position", new Vector3(35.0f, 8.0f, transform.position.z)));
	}
	
	void handleonLosingHealth(Health health, float amount)
	{
		_isLosingHealth = true;
	}
	
	void handleonKilled(Health health)
	{		
		danger.gameObject.SetActive(false);
		
		bazookaAnimator.gameObject.SetActive(false);
		
		health.gameObject.SetActive(false);
		
		bodyAnimator.Play("RaptorRexRunningFallDown");
	}
	
	void Update()
	{
		if (_isLosingHealth)
		{
			blink.renderer.enabled = true;
			_isLosingHealth = false;
		}
		else
		{
			blink.renderer.enabled = false;			
		}
	}
	
	public void OnDestroy()
	{
		bazookaAnimator.AnimationEventTriggered -= handleAnimationEventTriggered;
	}
	
	void handleAnimationEventTriggered (tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNo)
	{
		shootRocket();
		
		// Aim steps 15 degrees down per shot: -15, -30, -45, -60, then -75 falls below -60 and
		// resets to 0, so the cycle repeats every five shots.
		_bazookaRotation -= 15.0f;
		if (_bazookaRotation < -60.0f)
		{
			_bazookaRotation = 0.0f;
		}
		
		// Rotation eases over 0.25 s toward the new aim.
		HOTween.To(animator.transform, 0.25f, new TweenParms().Prop("localRotation", Quaternion.Euler(new Vector3(0.0f, 0.0f, _bazookaRotation))));
	}
	
	void shootRocket()
	{
		_soundManager.PlaySoundEffect(shootSound);
	
		// Copied at the template's pose and parented to level so missiles do not follow the
		// raptor.
		GameObject pr = (GameObject) Instantiate(missile, missile.transform.position, missile.transform.rotation);
		pr.transform.parent = level;
		pr.SetActive(true);
	}
}
