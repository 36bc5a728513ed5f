/*
 * Flies right at 20 units/s while tracking the target's y. When it reaches the target's x, it
 * plays two sounds, switches to Attacked, starts its animation and removes futureHero from jetHero
 * if one is set. Afterwards it keeps flying right at its last y.
 */
using UnityEngine;

public class Terrordactyl : MonoBehaviour 
{
	public AudioClip midScream;
	public AudioClip stoneBreak;
	public AudioClip kick2;
	
	public Level level;
	public GameObject target;
	public Hero futureHero;
	public JetHero jetHero;
	public JetHeroBoss jetHeroBoss;
	private float _x;
	[HideInInspector]
	public float _y;
	public tk2dSpriteAnimator animator;
	private State _state;
	private SoundManager _soundManager;

	public enum State
	{
		Attacking,
		Attacked
	}

	void Start () 
	{
		_soundManager = ObjectPool.soundManager;
		// Update rebuilds the whole position from _x and _y, so x starts here.
		_x = transform.position.x;
	}
	
	void Update () 
	{
		_x += 20 * Time.deltaTime;
		// _state starts as Attacking, the enum's default value.
		if(_state == State.Attacking)
		{
			_y = target.transform.position.y;
			if(_x >= target.transform.position.x)
			{
				_soundManager.PlaySoundEffect(midScream);
				_soundManager.PlaySoundEffect(stoneBreak);
				_state = State.Attacked;
				dipDown();
				animator.Play();
				if(futureHero != null)
				{
					futureHero.gameObject.SetActive(false);
					jetHero.RemoveHero(futureHero);
				} 
			}
		}
		transform.position = new Vector3(_x, _y, transform.position.z);
	}

	private void dipDown()
	{
	}

	private void dipUp()
	{
	}
}
