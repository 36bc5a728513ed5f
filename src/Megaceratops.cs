/*
 * Runs a boss in a repeating cycle. The head animation fires rockets on its frame events, then
 * both lasers charge while a tweened goal drives ElasticToPoint from x 30 to 40, then, after a
 * pause, back to 20, before the rocket phase starts again. Laser frame events switch the danger
 * zones and a looping electric sound. Health losses flash a white head for one frame. Death kills
 * the tweens, plays a head explosion, and 1.5 s later hides the head and lasers and shows the
 * explosion.
 */
using UnityEngine;
using Holoville.HOTween;

[RequireComponent(typeof(ElasticToPoint))]
public class Megaceratops : MonoBehaviour 
{
	SoundManager _soundManager;
	
	public Health health;
	
	bool _isLosingHealth;
	
	ElasticToPoint _elasticToPoint;
	
	public tk2dSpriteAnimator headAnimator;
	public tk2dSpriteAnimator headWhiteAnimator;	
	
	public GameObject explosion;

	public AudioClip squeakySound;
	public AudioClip explosionSound;
	public AudioClip roarSound;
	public AudioClip launchSound;
	public AudioClip electroSound;

	SoundManager.SoundHandle _electroSoundHandle;
	
	// Use this for initialization
	void Awake () 
	{	
		_soundManager = ObjectPool.soundManager;
		_elasticToPoint = GetComponent<ElasticToPoint>();
		
		health.onLosingHealth += handleonLosingHealth;
		health.onKilled += handleonKilled;
		
		headWhiteAnimator.renderer.enabled = false;
		
		laserLeft.AnimationEventTriggered += handleLeftLaserAnimationEvent;
		laserRight.AnimationEventTriggered += handleRightLaserAnimationEvent;
		
		setLasers(false, false);
	}
	
	void OnDestroy()
	{
		_soundManager.StopSoundEffect(ref _electroSoundHandle);
	
		health.onLosingHealth -= handleonLosingHealth;
		health.onKilled -= handleonKilled;
		
		laserLeft.AnimationEventTriggered -= handleLeftLaserAnimationEvent;
		laserRight.AnimationEventTriggered -= handleRightLaserAnimationEvent;
	}
	
	public tk2dSpriteAnimator laserGlowLeft;
	public tk2dSpriteAnimator laserLeft;
	public Danger leftDanger;

	public tk2dSpriteAnimator laserGlowRight;
	public tk2dSpriteAnimator laserRight;
	public Danger rightDanger;
	
	public Transform level;
	
	/// <summary>
	/// Public because HOTween tweens it by the name "elasticGoalPos", so renaming the field breaks
	/// the tweens; updateGoalPos copies it into ElasticToPoint on each step.
	/// </summary>
	[HideInInspector]
	public float elasticGoalPos;
	
	void Start()
	{		
		headAnimator.AnimationEventTriggered = onHeadAnimationEvent;
		prepareShootRockets();
	}
	
	void Update () 
	{
		// After death the white overlay stays off even if losses keep arriving.
		if (!_isKilled)
		{
			if (_isLosingHealth)
			{
				headWhiteAnimator.renderer.enabled = true;
				_isLosingHealth = false;
			}
			else
			{
				headWhiteAnimator.renderer.enabled = false;
			}
		}
		else
		{
			headWhiteAnimator.renderer.enabled = false;
		}
	}

	/// <summary>
	/// Both lasers restart from frame 0 and both dangers are cleared, then any laser not requested
	/// is stopped; dangers only come back on through "StartDanger" frame events.
	/// </summary>
	void setLasers(bool left, bool right)
	{
		laserGlowLeft.PlayFrom(0.0f);
		laserLeft.PlayFrom(0.0f);
		leftDanger.gameObject.SetActive(false);
		
		laserGlowRight.PlayFrom(0.0f);
		laserRight.PlayFrom(0.0f);
		rightDanger.gameObject.SetActive(false);

		if (!left)
		{
			laserGlowLeft.Stop();
			laserLeft.Stop();
		}
		
		if (!right)
		{
			laserGlowRight.Stop();
			laserRight.Stop();
		}
	}
	
	public GameObject rocket1;
	public GameObject rocket2;
	public GameObject rocket3;
	
	bool _isKilled;
	
	void handleonKilled(Health health)
	{
		_soundManager.PlaySoundEffect(squeakySound);
		
		_isKilled = true;
	
		// Kills tweens targeting this component, stopping the elasticGoalPos cycle so it cannot
		// call prepareShootRockets again.
		HOTween.Kill(this);

		setLasers(false, false);

		headAnimator.Play("MegaceratopsHeadExplode");
		
		(new CallDelayer()).DelayCall(headExplode, 1.5f);
	}

	void headExplode()
	{
		_soundManager.StopSoundEffect(ref _electroSoundHandle);
	
		_soundManager.PlaySoundEffect(explosionSound);
	
		HOTween.Kill(this);
		
		headAnimator.gameObject.SetActive(false);
		// Only x is reset, to 0; the current target height is kept.
		_elasticToPoint.goalPos = new Vector2(0.0f, _elasticToPoint.goalPos.y);
		laserLeft.gameObject.SetActive(false);
		laserRight.gameObject.SetActive(false);

		explosion.gameObject.SetActive(true);
	}
	
	void handleonLosingHealth(Health health, float amount)
	{
		_isLosingHealth = true;
	}
	
	void handleLeftLaserAnimationEvent(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNo)
	{
		tk2dSpriteAnimationFrame frame = clip.GetFrame(frameNo);
		// Any other frame event on the left laser clip turns its danger off.
		if (frame.eventInfo == "StartDanger") 
		{
			leftDanger.gameObject.SetActive(true);
		}
		else
		{
			leftDanger.gameObject.SetActive(false);
		}
	}
	
	void handleRightLaserAnimationEvent(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNo)
	{
		tk2dSpriteAnimationFrame frame = clip.GetFrame(frameNo);
		if (frame.eventInfo == "StartDanger") 
		{
			// Looped sound; the handle is stopped on the next non-start event, on explosion and on
			// destroy.
			_electroSoundHandle = _soundManager.PlaySoundEffect(electroSound, true);
			
			rightDanger.gameObject.SetActive(true);
		}
		else
		{
			_soundManager.StopSoundEffect(ref _electroSoundHandle);
		
			rightDanger.gameObject.SetActive(false);
		}
	}
	
	void prepareShootRockets()
	{
		// The rocket phase holds the body toward x 30 at its current height.
		_elasticToPoint.goalPos = new Vector2(30.0f, transform.position.y);
		
		headAnimator.AnimationCompleted = onHeadAnimationCompleted;
		
		headAnimator.PlayFrom(0.0f);
		headWhiteAnimator.PlayFrom(0.0f);
		
		(new CallDelayer()).DelayCall(playRoar, 1.5f);
	}
	
	void playRoar()
	{
		_soundManager.PlaySoundEffect(roarSound);
	}
	
	void onHeadAnimationEvent(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frame)
	{
		string eventInfo = clip.GetFrame(frame).eventInfo;
		
		// The launch sound plays for every head frame event, even one whose name matches no
		// rocket.
		_soundManager.PlaySoundEffect(launchSound);
		
		if (eventInfo == "Rocket1")
		{
			// Each rocket template is copied at its own pose and put under level so it moves
			// independently of the boss.
			GameObject pr = (GameObject) Instantiate(rocket1, rocket1.transform.position, rocket1.transform.rotation);
			pr.transform.parent = level;
			pr.SetActive(true);
		}
		
		if (eventInfo == "Rocket2")
		{
			GameObject pr = (GameObject) Instantiate(rocket2, rocket2.transform.position, rocket2.transform.rotation);
			pr.transform.parent = level;
			pr.SetActive(true);
		}
		
		if (eventInfo == "Rocket3")
		{
			GameObject pr = (GameObject) Instantiate(rocket3, rocket3.transform.position, rocket3.transform.rotation);
			pr.transform.parent = level;
			pr.SetActive(true);
		}
	}
	
	void onHeadAnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		// Cleared so the handler runs once per rocket phase; prepareShootRockets sets it again.
		headAnimator.AnimationCompleted = null;
		
		prepareFireLaser();
	}
	
	void prepareFireLaser()
	{
		_elasticToPoint.goalPos.x = 30.0f;
		
		elasticGoalPos = 30.0f;
		
		// The goal runs linearly from 30 to 40 over 2 s and is copied into ElasticToPoint on each
		// update, while both lasers charge.
		HOTween.To(this, 2.0f, new TweenParms().Prop("elasticGoalPos", 40.0f).Ease(EaseType.Linear).OnComplete(prepareShootRockets).OnUpdate(updateGoalPos).OnComplete(fireLaser));
		
		setLasers(true, true);
	}
	
	void fireLaser()
	{
		// After a 2 s pause the goal sweeps back to 20 over 4 s, then the rocket phase restarts.
		HOTween.To(this, 4.0f, new TweenParms().Prop("elasticGoalPos", 20.0f).Delay(2.0f).Ease(EaseType.Linear).OnComplete(prepareShootRockets).OnUpdate(updateGoalPos));		
	}
	
	void updateGoalPos()
	{
		_elasticToPoint.goalPos = new Vector2(elasticGoalPos, transform.position.y);
	}
}
