using UnityEngine;
using System;
using Holoville.HOTween;

public class CakeBoss : Boss
{
	public CakeBossBody body;
	public Health brain;
	public GameObject brainHit;
	public GameObject brainFire;
	public tk2dSprite brainGlow;
	public CakeBossWeakness weakness;
	public CakeBossLid lid;
	public CakeBossJets jets;
	public CakeBossBackpack backpack;
	public Transform sky;
	public Transform spikesHigh;
	public Transform spikesHover;
	public Transform spikesLow;
	public AudioClip downSound;
	public AudioClip upSound;
	public AudioClip alarmAudioClip;
	
	private SoundManager.SoundHandle _alarmSoundHandle;
	private float _orientation = -1;
	private float _oldOrientation;
	private Transform _target;
	private bool _beingDamaged = false;
	private bool _isKilled;
	private tk2dSpriteAnimator[] _brainFlames;
	private CallDelayer _attackDelayer;
	
	public delegate void CakeBossEvent();
	public event CakeBossEvent onKilled;
	public event CakeBossEvent onExit;
	
	protected override void Awake()
	{
		base.Awake();
		
		// The boss starts invulnerable, with the brain collider off, until the weakness is
		// pressed.
		setVulnerable(false);
		_brainFlames = brainFire.GetComponentsInChildren<tk2dSpriteAnimator>();
		_attackDelayer = new CallDelayer();
		
		// These handlers are removed in OnDestroy; the events must stay paired with them.
		weakness.onPressed += handleButtonCollision;
		brain.onLosingHealth += handleLosingHealth;
		brain.onKilled += handleKilled;
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		_soundManager.StopSoundEffect(ref _alarmSoundHandle);
		
		weakness.onPressed -= handleButtonCollision;
		brain.onLosingHealth -= handleLosingHealth;
		brain.onKilled -= handleKilled;
	}	
	
	protected override void Start()
	{
		base.Start();
		
		setOrientation();
		setBrain();
		
		_attackDelayer.DelayCall(attack, 2);
	}
	
	protected override void Update()
	{
		base.Update();
		
		// Both run every frame: orientation applies only on change, and the brain hit effects
		// clear each frame.
		setOrientation();
		setBrain();
	}
	
	private void setOrientation()
	{
		if (_orientation != _oldOrientation)
		{
			transform.localScale = new Vector3(_orientation, 1, 1);
			_oldOrientation = _orientation;
		}
	}
	
	private void setBrain()
	{
		// _beingDamaged is set by damage events and cleared at the end, so effects show only on
		// frames with damage.
		brainHit.renderer.enabled = _beingDamaged;
		brainFire.SetActive(_beingDamaged);
		if (_beingDamaged)
		{
			tk2dSpriteAnimator flame = _brainFlames[UnityEngine.Random.Range(0, _brainFlames.Length)];
			// Toggling a random flame each damaged frame makes the fire flicker.
			flame.gameObject.SetActive(!flame.gameObject.activeSelf);
			flame.Play(false);
		}
		_beingDamaged = false;
	}
	
	private void setVulnerable(bool vulnerable = true)
	{
		brain.collider2D.enabled = vulnerable;
		if (vulnerable)
		{
			brainGlow.color = new Color (1, 1, 1, 0);
			// The glow fades in over two seconds from fully transparent.
			HOTween.To(brainGlow, 2, new TweenParms().Prop("color", new Color(1, 1, 1, 1), false).Ease(EaseType.Linear));
			brainGlow.gameObject.SetActive(true);
			weakness.changeToRed();
			lid.Open();
				
			// The looping alarm handle is stopped when the boss becomes invulnerable, is killed or
			// is destroyed.
			_alarmSoundHandle = _soundManager.PlaySoundEffect(alarmAudioClip, true);
		}
		else
		{
			brainGlow.gameObject.SetActive(false);
			weakness.changeToYellow();
			lid.Close();
			
			_soundManager.StopSoundEffect(ref _alarmSoundHandle);
		}
	}
	
	private void handleButtonCollision(Collider2D collider)
	{
		setVulnerable();
	}
	
	private void handleLosingHealth(Health health, float amount)
	{
		_beingDamaged = true;
	}
	
	private void handleKilled(Health health)
	{
		// Each brain death damages the body; only the final state ends the fight, otherwise the
		// boss retreats and the brain is restored.
		if (body.DoDamage() == CakeBossBody.CakeBossState.Dead)
		{
			weakness.changeToOff();
			backpack.Kill();
			kill();
		}
		else
		{
			// Cancelling first drops the pending goUp from bounce, so only the one-second retreat
			// remains.
			_attackDelayer.Cancel();
			_attackDelayer.DelayCall(goUp, 1);
			brain.Reset();
		}
		
		// The damage visuals advance on every brain death, including the fatal one.
		lid.DoDamage();
		jets.DoDamage();
		backpack.DoDamage();
	}
	
	private void kill()
	{
		_soundManager.StopSoundEffect(ref _alarmSoundHandle);
		
		HOTween.To(transform, 0.5f, new TweenParms().Prop("position", getPosition(spikesLow), false).Ease(EaseType.EaseInQuad));
		brainGlow.gameObject.SetActive(false);
		lid.gameObject.SetActive(false);
		jets.gameObject.SetActive(false);
		body.setSolid(true);
		// _isKilled stops every step of the attack cycle, so the chain ends even if a tween
		// completes later.
		_isKilled = true;
		if (onKilled != null)
		{
			onKilled();
		}
		
		// onExit fires five seconds after onKilled.
		_attackDelayer.DelayCall(exit, 5);
	}
	
	private void exit()
	{
		if (onExit != null)
		{
			onExit();
		}
	}	
	
	private void findHero()
	{
		_target = findRandomTarget();
		if (_target != null)
		{
			// Faces left when the target is left of the hover point, otherwise right.
			if (_target.position.x < spikesHover.position.x)
			{
				_orientation = -1;
			}
			else
			{
				_orientation = 1;
			}
		}
		else
		{
			// With no active hero, the facing is chosen at random.
			_orientation = new float[]{-1, 1}[UnityEngine.Random.Range(0, 2)];
		}
	}
	
	/// <summary>
	/// Cycle: attack, diveDown, bounce, goUp after 12.5 s, attackDone, then attack again 2 s later.
	/// </summary>
	private void attack()
	{
		if (!_isKilled)
		{
			// The boss snaps to the sky before diving, and cannot be hit while moving.
			setPosition(sky);
			setVulnerable(false);
			body.setSolid(false);
			weakness.Reset();
			
			findHero();
			diveDown();
		}
	}
	
	private void diveDown()
	{
		if (!_isKilled)
		{
			
			_soundManager.PlaySoundEffect(downSound);
			HOTween.To(transform, 1, new TweenParms().Prop("position", getPosition(spikesHigh), false).Ease(EaseType.EaseInQuad).OnComplete(bounce));
		}
	}
	
	private void bounce()
	{
		if (!_isKilled)
		{
			HOTween.To(transform, 1.5f, new TweenParms().Prop("position", getPosition(spikesHover), false).Ease(EaseType.EaseOutElastic));
			// The boss hovers for 12.5 seconds unless a brain death triggers an earlier retreat.
			_attackDelayer.DelayCall(goUp, 12.5f);
			
			body.setSolid(true);
			weakness.Reset();
			backpack.Fire();
		}
	}
	
	private void goUp()
	{
		if (!_isKilled)
		{
			
			_soundManager.PlaySoundEffect(upSound);
			HOTween.To(transform, 1, new TweenParms().Prop("position", getPosition(sky), false).Ease(EaseType.EaseInQuad).OnComplete(attackDone));
			
			setVulnerable(false);
			body.setSolid(false);
		}
	}

	
	private void attackDone()
	{
		if (!_isKilled)
		{
			_attackDelayer.DelayCall(attack, 2);	
		}
	}
}
