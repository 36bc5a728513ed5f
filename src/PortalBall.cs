/*
 * Puts a portal inside a ball that must be destroyed to reveal it. The portal exists only while
 * the entrance point is unlocked. While it exists it shows a NEW label, unless demo mode is on or
 * a joined player has completed a listed level. Killing the ball's Health shows each user's hat
 * tally for the tracked levels, explodes the ball, grows and opens the portal and shakes the
 * camera. Four seconds later showBall shrinks and closes the portal and restores the ball's
 * health.
 */
using UnityEngine;
using Holoville.HOTween;

public class PortalBall : Portal
{
	const float SHAKE_AMOUNT = 0.25f;
	
	public GameObject ball;
	
	public Health health;
	public RandomRotator randomRotator;
	
	public tk2dSprite bgSprite;
	public tk2dSprite fgSprite;
	public tk2dSpriteAnimator explosion;
	public AudioClip explosionSound;
	
	public GameObject portal;
	
	public tk2dSpriteAnimator newText;
	
	public tk2dSprite preview;
	public int previewNum {
		set {
			preview.SetSprite(value);
		}
	}
	
	private NumHatsCollectedOverlay[] _numHatsCollectedOverlays;
	
	private HatsManager _hatsManager;
	private GameCam _gameCam;
	
	private readonly Color COLOR_NORMAL = new Color(1f, 1f, 1f);
	private readonly Color COLOR_BONUS = new Color(0f, 1f, 1f);
	
	private CallDelayer _callDelayer = new CallDelayer();
	
	protected override void Awake() {
		base.Awake();
		_hatsManager = ObjectPool.hatsManager;
		// The overlays hide themselves when they wake, which children do before their parent.
		_numHatsCollectedOverlays = GetComponentsInChildren<NumHatsCollectedOverlay>(true);
		health.onKilled += handleOnKilled;
		health.onLosingHealth += handleOnLosingHealth;
		
		newText.transform.localScale = Vector3.zero;
		newText.gameObject.SetActive(false);
	}
	
	public override void LateAwake(EntranceExitPoint entranceExitPoint, Level level)
	{
		base.LateAwake(entranceExitPoint, level);
		// Starts in ball form without tweens.
		showBall(true);
	}
	
	protected override void OnDestroy() {
		base.OnDestroy();
		// Drops the pending delayed showBall so it cannot run after destruction.
		_callDelayer.Cancel();
		
		if(_gameCam != null) _gameCam.shakeChannels[GameCam.SHAKECHANNEL_PORTAL].Stop();
	}
	
	protected override void Start() {
		base.Start();
		_gameCam = ObjectPool.sceneManager.currentLevelLoader.level.gameCam;
	}
	
	protected override void updatePortalExists (bool directly = false)
	{
		setExists(_entranceExitPoint.isUnlocked, directly);
	}
	
	protected override void setExists(bool exists, bool directly) {
		base.setExists(exists, directly);
	}
	
	protected override void setExistsComplete(bool exists, bool directly) {
		base.setExistsComplete(exists, directly);
		
		if(exists) {
			// With showNEWhenNotCompleted set to {"A"}, any joined player who completed A hides
			// the label; an empty list keeps it shown outside demo mode.
			bool showNew = false;
			if(!_gameManager.inDemoMode) {
				showNew = true;
				foreach(string levelName in _entranceExitPoint.showNEWhenNotCompleted) {
					for(int i = 0; i<_playerManager.joinedPlayers.Count; ++i) {
						if(_playerManager.joinedPlayers[i].user.progress.LevelCompleted(levelName)) showNew = false;
					}
				}
			}
			
			// As in setExists, showing or a direct change sets the active state now, while a
			// tweened hide deactivates only when the shrink finishes.
			if(showNew || directly) showNewComplete(showNew);
			
			HOTween.Kill(newText.gameObject.transform);
			var newSize = showNew ? Vector3.one : Vector3.zero;
			EaseType easeType = showNew ? EaseType.EaseOutBack : EaseType.EaseInBack;
			if(directly) {
				newText.gameObject.transform.localScale = newSize;
			}
			else {
				HOTween.To(newText.gameObject.transform, TWEEN_DURATION, new TweenParms()
					.Prop("localScale", newSize)
					.Ease(easeType)
					.OnComplete(showNewComplete, showNew)
				);
			}
		}
	}
	
	void showNewComplete(bool showNew) {
		newText.gameObject.SetActive(showNew);
	}
	
	void showNewComplete(TweenEvent e) {
		bool showNew = false;
		
		if(e.parms != null) {
			showNew = (bool)e.parms[0];
		}
		
		showNewComplete(showNew);
	}
	
	void handleOnKilled (Health health)
	{
		float angle = Random.Range(0f, 360f);
		
		int totalHatsToShow = 0;
		
		for(int i = 0; i<_playerManager.joinedUsers.Count; ++i) {
			totalHatsToShow += _playerManager.joinedUsers[i].progress.TotalHatsCollected();
		}
		
		for(int i = 0; i<_playerManager.joinedUsers.Count; ++i) {
			// Users are spread evenly from a random start: three users and a start of 30 degrees
			// give 30, 150 and 270.
			var vecAngle = MathLap.AngleInDegreesToRotationVec2(angle + i * (360f / _playerManager.joinedUsers.Count));
			
			int totalHats = 0;
			int hatsCollected = 0;
			
			// Tracked scenes without a hat are skipped, so totalHats counts only real hats.
			for(int j = 0; j<_entranceExitPoint.trackHatsFromLevels.Length; ++j) {
				var hat = _hatsManager.GetHatForScene(_entranceExitPoint.trackHatsFromLevels[j]);
				if(hat != null) {
					if(_playerManager.joinedUsers[i].progress.HatCollected(hat.hatNum)) hatsCollected++;
					totalHats++;
				}
			}
			
			// Overlays appear only if some joined user owns any hat and at least one tracked hat
			// exists. Overlay i belongs to user i, so there must be an overlay for every joined
			// user.
			if(totalHatsToShow > 0 && totalHats > 0) {
				_numHatsCollectedOverlays[i].Show(vecAngle, _playerManager.joinedUsers[i].niceName, hatsCollected, totalHats);
			}
		}
		
		_soundManager.PlaySoundEffect(explosionSound);
		showPortal();
	}
	
	void setColor(float brightness, float alpha, bool directly = false) {
		Color c;
		// Bonus target levels tint cyan. Brightness scales the RGB and alpha is set separately, so
		// 0.6 on a bonus level gives (0, 0.6, 0.6).
		if(_entranceExitPoint != null && _sceneManager.isBonus(_entranceExitPoint.levelIndexToLoad)) c = COLOR_BONUS;
		else c = COLOR_NORMAL;
		
		c = new Color(c.r * brightness, c.g * brightness, c.b * brightness, alpha);
		if(directly) {
			bgSprite.color = c;
		}
		else {
			HOTween.Kill(bgSprite);
			HOTween.To(bgSprite, TWEEN_DURATION, new TweenParms()
				.Prop("color", c)
			);
		}
		
		// The foreground shows only at near full brightness, so it hides in the damaged 0.6 state.
		fgSprite.renderer.enabled = brightness > 0.9f;
	}
	
	void showPortal(bool directly) {
		ball.gameObject.SetActive(false);
		
		explosion.renderer.enabled = true;
		explosion.Play(false);
		
		portal.gameObject.SetActive(true);
		
		resizePortal(portal, Vector3.one, directly);
		
		openPortal();
		
		if(_gameCam != null)
			_gameCam.shakeChannels[GameCam.SHAKECHANNEL_PORTAL].Play(true, SHAKE_AMOUNT);
		
		// After four seconds the ball returns automatically.
		_callDelayer.DelayCall(showBall, 4f, Holoville.HOTween.UpdateType.Update);

	}
	
	void showPortal() {
		showPortal(false);
	}
	
	void showBall(bool directly) {
		if(_gameCam != null)
			_gameCam.shakeChannels[GameCam.SHAKECHANNEL_PORTAL].Stop(true, SHAKE_AMOUNT);
		
		// Cancels any pending automatic return, so an early showBall is not followed by a second
		// one.
		_callDelayer.Cancel();
		
		ball.gameObject.SetActive(true);
		
		explosion.renderer.enabled = false;
		
		setColor(1f, 1f, directly);
		// showBallDone runs once the portal has shrunk, or at once when directly is set.
		resizePortal(portal, Vector3.zero, directly, showBallDone);
		
		setRotationSpeed(300f, directly);
	}
	
	void setRotationSpeed(float newSpeed, bool directly) {
		HOTween.Kill(randomRotator);
		if(directly) {
			randomRotator.rotationSpeed = newSpeed;
		}
		else {
			HOTween.To(randomRotator, TWEEN_DURATION, new TweenParms()
				.Prop("rotationSpeed", newSpeed)
			);
		}
	}
	
	void showBall() {
		showBall(false);
	}
	
	void showBallDone() {
		portal.gameObject.SetActive(false);
		
		closePortal();
		
		// Restoring health lets the ball be destroyed again.
		health.Reset();
	}
	
	void handleOnLosingHealth (Health health, float amount)
	{
		// Damage snaps to the dimmed, faster-spinning state; showBall restores brightness 1 and
		// speed 300.
		setColor(0.6f, 1f, true);
		setRotationSpeed(500f, true);
	}
}
