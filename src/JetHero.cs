/*
 * Carries a stack of other heroes on its back, easing each one toward a fixed slot every frame and
 * raising its first circle collider as the stack grows. Gravity is switched off at awake, and it
 * jumps again whenever it is grounded. When it dies it becomes invincible and kicks riders off
 * with random sideways boosts, leaving invincible riders on. A non-dying kick instead calls
 * BeCarried with false on each rider and boosts it.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class JetHero : Hero
{	
	public Hero futureHero;
	public AudioClip kick;
	
	private float _time = 0;
	private CallDelayer _notBeCarriedDelayedCall;
	
	/// <summary>
	/// Local slot positions, filled from index 0 upward; any rider past the fifth shares the last
	/// slot.
	/// </summary>
	private Vector2[] _heroGoalPositions = {new Vector2(-0.22f, 0.49f),
											new Vector2(0.23f, 0.24f),
											new Vector2(0.29f, 0.68f),
											new Vector2(-0.11f, 0.97f),
											new Vector2(0.13f, 1.29f)};
											
	/// <summary>
	/// Extra offset per slot for futureHero: x and y add to the slot, and z is a rotation in
	/// degrees. For example, slot 1 gives (-0.07, 0.46) turned 25 degrees.
	/// </summary>
	private Vector3[] _futureHeroGoalOffset = {new Vector3(0, 0.22f, 0),
											new Vector3(-0.3f, 0.22f, 25),
											new Vector3(0, 0.22f, 0),
											new Vector3(0, 0.22f, 0),
											new Vector3(0, 0.22f, 0)};
	
	private List<Hero> _normalHeroesOnBack = new List<Hero>();
	private bool _hover = true;

	public List<Hero> normalHeroesOnBack
	{
		get { return getNormalHeroesOnBack(); }
		set { _normalHeroesOnBack = value; }
	}
	
	protected override void awake()
	{		
		_gravityMover.isEnabled = false;
		
		setHeroes();
	}
	
	/// <summary>
	/// Drops null or destroyed entries and replaces the backing list, so callers only see live
	/// heroes.
	/// </summary>
	List<Hero> getNormalHeroesOnBack()
	{
		List<Hero> result = new List<Hero>();
		
		for (int i = 0; i < _normalHeroesOnBack.Count; i ++)
		{
			if (_normalHeroesOnBack[i] != null)
				result.Add(_normalHeroesOnBack[i]);
		}
		
		_normalHeroesOnBack = result;
		
		return _normalHeroesOnBack;
	}
	
	public void RemoveHero(Hero hero)
	{
		_normalHeroesOnBack.Remove(hero);
	}
	
	public void KickHeroesOff(float minXBoost, float maxXBoost, float yBoost, bool dying)
	{		
		getNormalHeroesOnBack();
		
		// Runs backwards because riders are removed inside the loop.
		for (int i = _normalHeroesOnBack.Count - 1; i >= 0; i --)
		{
			Hero hero = _normalHeroesOnBack[i];
			
			if (hero.canDie)
			{
				if (dying && hero.isInvincible)
					continue;
				
				_normalHeroesOnBack.Remove(hero);
				
				hero.rigidbody2D.isKinematic = false;
				hero.GetComponent<GravityMover>().isEnabled = true;
				// Reparents the rider to the level so it stops following this hero.
				hero.transform.parent = _level.transform;
				                
				Vector2 boost = new Vector2(Random.Range(minXBoost, maxXBoost), yBoost);
				
				if (dying)
				{
					_soundManager.PlaySoundEffect(kick);
					hero.Kick(boost, Vector2.one);
				}
				else
				{
					hero.BeCarried(gameObject, false);
					hero.Boost(boost, Vector2.one);
				}
			}
		}
		
		dangerColliderTrigger.ResetAll();
	}
	
	protected override void die(bool evenIfInvincible)
	{
		// Ignores evenIfInvincible; the riders get an x boost in [-10, 10] and a y boost of 15.
		beInvincible(2);
		KickHeroesOff(-10, 10, 15, true);
	}
	
	protected override void update()
	{	
		if (_hover)
		{
			_time += Time.deltaTime;
		}

		if (_isGrounded)
		{
			// Jumps whenever grounded, so it keeps bouncing.
			_jumpMover.Jump(0.5f);
		}
	
		setHeroes();
				
		base.update();
	}
	
	void setHeroes()
	{
		int heroCount = 0;
		
		for (int i = 0; i < _normalHeroesOnBack.Count; i ++)
		{
			Hero hero = _normalHeroesOnBack[i];
			
			if (hero != null)
			{
				// heroCount counts only non-null riders, so a destroyed entry leaves no gap in the
				// slots.
				int goalPositionIndex = Mathf.Min(Mathf.Max(heroCount, 0), _heroGoalPositions.Length - 1);
				Vector2 goalPosition = _heroGoalPositions[goalPositionIndex];
				float rotation = 0;
				
				if (hero == futureHero)
				{
					goalPosition += new Vector2(_futureHeroGoalOffset[goalPositionIndex].x, _futureHeroGoalOffset[goalPositionIndex].y);
					rotation = _futureHeroGoalOffset[goalPositionIndex].z;
				}
					
				// Moves at most 25 units per second and keeps the current z.
				hero.transform.localPosition = Vector3.MoveTowards(hero.transform.localPosition, new Vector3(goalPosition.x, goalPosition.y, hero.transform.localPosition.z), 25 * Time.deltaTime);
					
				if (hero.transform.localEulerAngles.z != rotation)
				{
					hero.transform.localEulerAngles = new Vector3(hero.transform.localEulerAngles.x, hero.transform.localEulerAngles.y, rotation);
				}
				
				heroCount ++;
			}
		}
		
		CircleCollider2D[] colliders = GetComponents<CircleCollider2D>();
		
		colliders[0].center = new Vector2(0, -0.05f);
		
		// Needs at least one CircleCollider2D here. The center rises 0.25 per list entry, nulls
		// included, so three riders give 0.9.
		colliders[0].center = new Vector2(0, 0.15f + _normalHeroesOnBack.Count * 0.25f);
	}
}
