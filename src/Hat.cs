/*
 * Shows a hat collectible tied to the current level's scene, bobbing on a sine wave. Reset looks
 * up the level's hat and treats it as collected only when every joined player already owns it;
 * otherwise it grows the hat in from zero scale and arms its trigger. The first hero whose player
 * lacks the hat collects it through the hats manager, and any other touch re-arms the trigger.
 */
using UnityEngine;
using Holoville.HOTween;

public class Hat : Item
{
	/// <summary>
	/// The hat a player must wear to shoot rainbows once the game is complete (the last hat).
	/// </summary>
	public const int HAT_KEYS = 60;
	
	public tk2dSpriteAnimator background;
	public AudioClip collectSound;
	
	public float sineRadius;
	public float sineSpeed;
	
	private ColliderTrigger _colliderTrigger;
	private tk2dSpriteAnimator _animSprite;
	private PlayerManager _playerManager;
	private HatsManager _hatsManager;
	private SoundManager _soundManager;
	
	private HatsManager.Hat _hatForThisLevel;
	
	private float _baseY;
	private float _phase;
	
	void Awake() {
		_colliderTrigger = GetComponent<ColliderTrigger>();
		_animSprite = GetComponent<tk2dSpriteAnimator>();
		_playerManager = ObjectPool.playerManager;
		_hatsManager = ObjectPool.hatsManager;
		_soundManager = ObjectPool.soundManager;
		
		_colliderTrigger.onFirstTrigger += handleonFirstTrigger;
	}
	
	void OnDestroy() {
		_colliderTrigger.onFirstTrigger -= handleonFirstTrigger;
	}
	
	/// <summary>
	/// Bobs around the height recorded at Reset: with sineRadius 0.5 and a phase of π/2 the hat
	/// sits 0.5 above _baseY. The position is only written when it differs.
	/// </summary>
	void Update() {
		var newY = _baseY + Mathf.Sin(_phase) * sineRadius;
		if(transform.position.y != newY) transform.position = new Vector3(transform.position.x, newY, transform.position.z);
		
		_phase += sineSpeed * Time.deltaTime;
	}

	void getHatForThisLevel() {
		_hatForThisLevel = _hatsManager.GetHatForScene(itemsGenerator.level.sceneName);
	}
	
	/// <summary>
	/// Starts from collected, so the hat stays hidden when the scene has no hat or no players have
	/// joined. One joined player missing the hat is enough to keep it live.
	/// </summary>
	void checkIfAlreadyCollected() {
		_isCollected = true;
		
		if(_hatForThisLevel != null) {
			for(int i = 0, imax = _playerManager.joinedPlayers.Count; i<imax; ++i) {
				if(!_playerManager.joinedPlayers[i].user.progress.HatCollected(_hatForThisLevel.hatNum)) {
					_isCollected = false;
					break;
				}
			}
		}
	}
	
	public override void Reset ()
	{
		base.Reset ();
		if(Application.isPlaying) {
			getHatForThisLevel();
			checkIfAlreadyCollected();
		
			HOTween.Kill(transform);
			transform.localScale = new Vector3(0, 0, 1);
			
			_colliderTrigger.isEnabled = !_isCollected;
			_baseY = transform.position.y;
			_phase = 0;
			
			if(!_isCollected) {
				HOTween.To(transform, 0.5f, new TweenParms()
					.Prop("localScale", Vector3.one)
					.Ease(EaseType.EaseOutQuad)
				);
				
				_animSprite.Play("Hat");
				
				background.renderer.enabled = true;
				_colliderTrigger.ResetFirst();
			}
		}
	}
	
	/// <summary>
	/// Touches from non-heroes, from heroes without a player, or from players who already own this
	/// hat re-arm the trigger through ResetFirst, so a later touch can still fire.
	/// </summary>
	void handleonFirstTrigger(Collider2D otherCollider) {
		Hero hero = otherCollider.GetComponent<Hero>();
		
		if(hero != null && hero.player != null &&
			!hero.player.user.progress.HatCollected(_hatForThisLevel.hatNum)) {
			_hatsManager.CollectHat(hero.player, hero, _hatForThisLevel);
			_soundManager.PlaySoundEffect(collectSound);
			_animSprite.Play("Collect");
			background.renderer.enabled = false;
		}
		else {
			_colliderTrigger.ResetFirst();
		}
	}
}
