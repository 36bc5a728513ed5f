using UnityEngine;

public class WalkingCastle : MonoBehaviour
{
	public bool walk;

	public Level level;

	public tk2dSpriteAnimator leg1;
	public tk2dSpriteAnimator leg2;
	public tk2dSpriteAnimator leg4;
	public tk2dSpriteAnimator leg5;

	public AudioClip doorExplodeSound;


	public Health door;

	public MeshRenderer castleBodyMeshRenderer;

	private SceneManager _sceneManager;
	private SoundManager _soundManager;

	public ColliderTrigger nextLevelColliderTrigger;

	public GameObject blinkDoor;

	private void Awake()
	{
		_sceneManager = ObjectPool.sceneManager;
		_soundManager = ObjectPool.soundManager;
	}

	private void Start()
	{
		// Different start frames keep the legs out of step.
		leg1.PlayFromFrame(18);
		leg2.PlayFromFrame(132);
		leg4.PlayFromFrame(36);
		leg5.PlayFromFrame(164);

		leg1.FrameEventTriggered += handleFrameEventTriggered;
		door.onKilled += handleOnDoorKilled;
		door.onLosingHealth += handleOnDoorLosingHealth;

		leg1.AnimationEventTriggered += handleLegEvent;
		leg2.AnimationEventTriggered += handleLegEvent;
		leg4.AnimationEventTriggered += handleLegEvent;
		leg5.AnimationEventTriggered += handleLegEvent;

		nextLevelColliderTrigger.onFirstTrigger += handleNextLevelTrigger;
	}

	private void handleNextLevelTrigger(Collider2D otherCollider)
	{
		_sceneManager.TransitionToLevel(_sceneManager.GetNextLevelIndex(), SceneManager.TransitionEffect.FadeToBlack);
	}

	private void handleLegEvent(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frame)
	{
		if (clip.GetFrame(frame).eventInfo == "Shake")
		{
			// Each "Shake" frame on a leg starts a short explosion-channel shake.
			level.gameCam.shakeChannels[GameCam.SHAKECHANNEL_EXPLOSION].FadeOut(0.5f, 0.5f, 0);
		}
	}

	private void OnDestroy()
	{
		leg1.FrameEventTriggered -= handleFrameEventTriggered;
		door.onKilled -= handleOnDoorKilled;
		door.onLosingHealth -= handleOnDoorLosingHealth;

		leg1.AnimationEventTriggered -= handleLegEvent;
		leg2.AnimationEventTriggered -= handleLegEvent;
		leg4.AnimationEventTriggered -= handleLegEvent;
		leg5.AnimationEventTriggered -= handleLegEvent;

		nextLevelColliderTrigger.onFirstTrigger -= handleNextLevelTrigger;
	}

	private void handleFrameEventTriggered(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		if(walk)
		{
			// Moves 5 units left per second of clip time, one step per frame; for example at 20
			// fps, 0.25 units per frame.
			transform.position += (new Vector3(-5.0f, 0, 0) * 1.0f/clip.fps);
			
			for(int i = 0; i < level.heroes.Count; i++)
			{
				// Grounded heroes above y = 10, taken to be standing on the castle, are moved with
				// it so they don't slide off.
				if(level.heroes[i].transform.position.y > 10 && level.heroes[i].isGrounded)
				{
					level.heroes[i].transform.position += (new Vector3(-5.0f, 0, 0) * 1.0f/clip.fps);
				}
			}
		}
	}

	private void handleOnDoorLosingHealth(Health health, float amount)
	{
		// Set on every hit and cleared in Update, so the blink shows for one frame per hit.
		_doorBeingHit = true;
	}

	private void handleOnDoorKilled(Health health)
	{
		castleBodyMeshRenderer.enabled = false;
		door.gameObject.SetActive(false);
		_soundManager.PlaySoundEffect(doorExplodeSound);
	}

	private bool _doorBeingHit;

	private void Update()
	{
		blinkDoor.gameObject.SetActive(_doorBeingHit);
		_doorBeingHit = false;
	}
}
