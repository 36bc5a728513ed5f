/*
 * Runs a level portal. LateAwake, called after Awake, configures it from an EntranceExitPoint and
 * subscribes to player changes, which re-evaluate whether the portal should exist. Update polls
 * two triggers: the outer one opens the portal with sounds and animations, and the inner one sends
 * a hero through. After 0.5 seconds an entry either transitions to the target level, or plays a
 * transition that destroys the hero and re-allows entry shortly after. Existence is shown by
 * scaling the transform, and deactivation waits until a shrink tween finishes.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class Portal : MonoBehaviour
{
	public delegate void HeroEnterPortalDelegate(Hero hero);
	
	protected const float TWEEN_DURATION = 0.5f;
	
	public Hero hero;
	public int _levelToLoad = -1;
	
	private bool _isOpened = false;	
	/// <summary>
	/// Set when a hero enters and cleared only by resetTriggered, so Update ignores the enter
	/// trigger while an entry plays out.
	/// </summary>
	private bool _isTriggered = false;
	
	public tk2dSpriteAnimator whirl;
	public tk2dSpriteAnimator flash;
	
	public ColliderTrigger openColliderTrigger;
	public ColliderTrigger enterColliderTrigger;
	public ColliderTrigger loadLevelColliderTrigger;
	
	public AudioClip suckingClip;
	public AudioClip sonicBoomClip;
	public AudioClip mechSwitchClip;
	
	public ParticleSystem particleSystem;
	
	protected GameManager _gameManager;
	protected SceneManager _sceneManager;
	protected SoundManager _soundManager;
	protected PlayerManager _playerManager;
	
	private SoundManager.SoundHandle _suckingSoundHandle;
	private Hero _currentHero;
	
	private Level _level;
	private List<Hero> _heroesThatEntered = new List<Hero>();
	
	protected EntranceExitPoint _entranceExitPoint;
	
	public HeroEnterPortalDelegate onHeroEnterPortal;
	public HeroEnterPortalDelegate onHeroEnterPortalDone;
	
	protected bool _portalActive = false;
	protected bool _portalExists = false;
	
	protected virtual void Awake() {
		_gameManager = ObjectPool.gameManager;
		_sceneManager = ObjectPool.sceneManager;
		_soundManager = ObjectPool.soundManager;
		_playerManager = ObjectPool.playerManager;
	}
	
	public virtual void LateAwake(EntranceExitPoint entranceExitPoint, Level level) {
		_levelToLoad = entranceExitPoint.levelIndexToLoad;
		// The level is initialized either now or when a collider first reaches
		// loadLevelColliderTrigger, never both.
		if(entranceExitPoint.initializeLevelOnAwake) initializeLevel();
		else if(entranceExitPoint.initializeLevelOnCollider) loadLevelColliderTrigger.onFirstTrigger += handleOnLoadLevelColliderTrigger;
		
		_portalActive = entranceExitPoint.portalActive;
		
		_level = level;
		_entranceExitPoint = entranceExitPoint;
		
		_heroesThatEntered = new List<Hero>();
		
		// Because _portalExists starts false, the call below runs setExists(true, true), which
		// applies the active state and full scale at once without a tween.
		transform.localScale = Vector3.zero;
		updatePortalExists(true);
		
		_playerManager.onPlayerJoin += handlePlayersChanged;
		_playerManager.onPlayerLeave += handlePlayersChanged;
		_playerManager.onPlayerUserSwitch += handlePlayersChanged;
		_playerManager.onPlayerUserProgressUpdated += handlePlayersChanged;
	}
	
	protected virtual void OnDestroy() {
		_playerManager.onPlayerJoin -= handlePlayersChanged;
		_playerManager.onPlayerLeave -= handlePlayersChanged;
		_playerManager.onPlayerUserSwitch -= handlePlayersChanged;
		_playerManager.onPlayerUserProgressUpdated -= handlePlayersChanged;
		
		_soundManager.StopSoundEffect(ref _suckingSoundHandle);
	}
	
	protected virtual void Start() {
	}
	
	protected virtual void Update() {
		// Polls trigger state each frame; the two flags stop the open and enter actions from
		// repeating while the triggers stay set. A non-hero collider yields null from
		// GetComponent, which enterPortal ignores.
		if(!_isOpened && openColliderTrigger.isTriggered) {
			openPortal();
		}
		
		if(!_isTriggered && enterColliderTrigger.isTriggered && enterColliderTrigger.lastTriggeredCollider != null) {
			enterPortal(enterColliderTrigger.lastTriggeredCollider.gameObject.GetComponent<Hero>());
		}
	}
	
	void handlePlayersChanged(Player player) {
		updatePortalExists();
	}
	
	protected virtual void updatePortalExists(bool directly = false) {
		setExists(true, directly);
	}
	
	protected virtual void setExists(bool exists, bool directly = false) {
		// Showing, or any direct change, applies the active state immediately so a growing tween
		// is visible. A tweened hide waits until the tween completes, passing exists and directly
		// as parameters.
		if(exists || directly) setExistsComplete(exists, directly);
		
		// Only a change in existence restarts the scale. For example, hiding an existing portal
		// without directly tweens it to zero over 0.5 seconds and then deactivates it.
		if(exists != _portalExists) {
			_portalExists = exists;
			
			HOTween.Kill(transform);
			var newSize = _portalExists ? Vector3.one : Vector3.zero;
			if(directly) {
				transform.localScale = newSize;
			}
			else {
				HOTween.To(transform, TWEEN_DURATION, new TweenParms()
					.Prop("localScale", newSize)
					.OnComplete(setExistsComplete, exists, directly)
				);
			}
		}
	}
	
	protected virtual void setExistsComplete(bool exists, bool directly) {
		// The object stays active only when the portal is both active and existing, so an
		// unactivated portal stays hidden.
		gameObject.SetActive(_portalActive && exists);
	}
	
	void setExistsComplete(TweenEvent e) {
		bool exists = false;
		bool directly = false;
		
		if(e.parms != null) {
			exists = (bool)e.parms[0];
			directly = (bool)e.parms[1];
		}
		
		setExistsComplete(exists, directly);
	}
	
	protected void handleOnLoadLevelColliderTrigger(Collider2D collider2D) {
		initializeLevel();
	}
	
	protected void initializeLevel() {
		_sceneManager.InitializeLevel(_levelToLoad);
	}
	
	protected void resizePortal(GameObject portalObject, Vector3 newSize, bool directly, TweenDelegate.TweenCallback callback = null) {
		// Killing running tweens first keeps two scale tweens from fighting. The direct path runs
		// the callback at once; the tweened path runs it at completion, with an overshooting ease.
		HOTween.Kill(portalObject.transform);
		if(directly) {
			portalObject.transform.localScale = newSize;
			
			if(callback != null) callback.Invoke();
		}
		else {
			HOTween.To(portalObject.transform, TWEEN_DURATION, new TweenParms()
				.Prop("localScale", newSize)
				.Ease(EaseType.EaseOutBack)
				.OnComplete(callback)
			);
		}
	}
	
	protected void openPortal() {
		if(!_isOpened) {
			_soundManager.PlaySoundEffect(mechSwitchClip);
			_suckingSoundHandle = _soundManager.PlaySoundEffect(suckingClip);
			whirl.Play("WhirlOpen");
			flash.Play("FlashOpen");
			
			particleSystem.Stop();
			particleSystem.gameObject.SetActive(false);
			
			_isOpened = true;
		}
	}
	
	protected void closePortal() {
		if(_isOpened) {
			_soundManager.StopSoundEffect(ref _suckingSoundHandle);
			
			whirl.SetFrame(0);
			whirl.Stop();
			flash.SetFrame(0);
			flash.Stop();
			
			particleSystem.Play();
			particleSystem.gameObject.SetActive(true);
			
			openColliderTrigger.ResetFirst();
			
			_isOpened = false;
		}
	}
	
	protected void enterPortal(Hero hero) {
		if(hero != null && !hero.isDying) {
			_heroesThatEntered.Add(hero);
			
			// Dying heroes are ignored. Each accepted entry counts one time travel for the hero's
			// player, if it has one.
			if(hero.player != null) hero.player.user.progress.totalTimeTravels++;
			
			hero.EnterPortal(this);
			_currentHero = hero;
			
			_isTriggered = true;
			
			// In this mode a hero leads to the next level only once every hero in the level and
			// every listed additional hero has entered; otherwise the flash transition plays.
			if(_entranceExitPoint.allPlayersNeedToEnter) {
				bool allHeroesEntered = true;
				
				List<Hero> heroes = _level.heroes;
				
				for(int i = 0, imax = heroes.Count; i<imax; ++i) {
					if(!_heroesThatEntered.Contains(heroes[i])) {
						allHeroesEntered = false;
						break;
					}
				}
				
				for(int i = 0, imax = _entranceExitPoint.additionalHeroesThatNeedToEnter.Count; i<imax; ++i) {
					if(!_heroesThatEntered.Contains(_entranceExitPoint.additionalHeroesThatNeedToEnter[i])) {
						allHeroesEntered = false;
						break;
					}
				}
				
				// The flag is boxed into an object array and unpacked by the object[] overload of
				// playEnterPortal after 0.5 seconds.
				new CallDelayer().DelayCall(playEnterPortal, TWEEN_DURATION, Holoville.HOTween.UpdateType.Update, new System.Object[]{allHeroesEntered});
			}
			else {
				bool allHeroesEntered = true;
				foreach(Hero hero2 in _entranceExitPoint.additionalHeroesThatNeedToEnter) {
					if(!_heroesThatEntered.Contains(hero2)) {
						allHeroesEntered = false;
						break;
					}
				}
				
				// Together these give gotoNextLevel = allHeroesEntered, or the hero is itself
				// listed. With no additional heroes the check passes trivially, so any hero moves
				// on.
				bool gotoNextLevel = allHeroesEntered && !_entranceExitPoint.additionalHeroesThatNeedToEnter.Contains(hero);
				if(allHeroesEntered || _entranceExitPoint.additionalHeroesThatNeedToEnter.Contains(hero)) gotoNextLevel = true;
				
				new CallDelayer().DelayCall(playEnterPortal, TWEEN_DURATION, Holoville.HOTween.UpdateType.Update, new System.Object[]{gotoNextLevel});
			}
			
			if(onHeroEnterPortal != null) onHeroEnterPortal(hero);
		}
	}
	
	protected void playEnterPortal(bool gotoNextLevel) {
		_soundManager.PlaySoundEffect(sonicBoomClip);
		
		flash.Play("FlashEnter");
		
		if(gotoNextLevel) {
			// With nothing to load, the full portal effect plays and inDone and outDone run as in
			// the flash case. Loading a level passes no callbacks, and nothing here clears
			// _isTriggered on that path.
			if(_entranceExitPoint.levelToLoad == EntranceExitPoint.LevelToLoad.Nothing) {
				_sceneManager.PlayTransitionEffect(SceneManager.TransitionEffect.Portal, inDone, outDone);
			}
			else {
				_sceneManager.TransitionToLevel(_levelToLoad, SceneManager.TransitionEffect.Portal);
				_level.HeroCompletedLevel(_currentHero);
			}
		}
		else {
			_sceneManager.PlayTransitionEffect(SceneManager.TransitionEffect.PortalFlash, inDone, outDone);
		}
	}
	
	protected void playEnterPortal(object[] parms) {
		playEnterPortal((bool)parms[0]);
	}
	
	void inDone() {
		if(onHeroEnterPortalDone != null) onHeroEnterPortalDone(_currentHero);
		
		if(_currentHero != null) _currentHero.Destroy();
		
		flash.Play("FlashEnterBack");
	}
	
	/// <summary>
	/// After the outward transition, waits another 0.5 seconds before clearing _isTriggered so a
	/// new hero can enter.
	/// </summary>
	void outDone() {
		new CallDelayer().DelayCall(resetTriggered, TWEEN_DURATION);
	}
	
	void resetTriggered() {
		_isTriggered = false;
	}
	
	public void Activate() {
		if(!_portalActive) {
			_portalActive = true;
			updatePortalExists();
		}
	}
}
