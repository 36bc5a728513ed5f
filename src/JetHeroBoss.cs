using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Flies the JetHero it sits on toward _target with the hero's air control, and takes heroes onto
/// its back or sets them down.
/// </summary>
public class JetHeroBoss : Boss
{
	/// <summary>
	/// Where to fly; with no target the jet hero is left to its own air control.
	/// </summary>
	public Transform _target;
	/// <summary>
	/// Top flying speed; closer to the target than this it slows down to arrive there.
	/// </summary>
	public float speed = 10f;

	private JetHero _jetHero;
	private AirControlMover _airControlMover;

	public AirControlMover airControlMover
	{
		get { return _airControlMover; }
	}

	protected override void Awake()
	{
		base.Awake();

		_jetHero = GetComponent<JetHero>();
		_airControlMover = GetComponent<AirControlMover>();
	}

	protected override void Update()
	{
		base.Update();

		if (_target != null)
		{
			Vector2 toTarget = (Vector2)_target.position - transform.position2D();
			float distance = toTarget.magnitude;
			Vector2 goalVelocity = distance > 0f ? toTarget * (Mathf.Min(speed, distance) / distance) : Vector2.zero;
			_airControlMover.SetGoalAirControlVelocity(goalVelocity);
		}
	}

	/// <summary>
	/// pickUp true puts the hero on the jet hero's back (JetHero moves it to a free seat); false sets
	/// it down again.
	/// </summary>
	public void PickUpHero(Hero hero, bool pickUp)
	{
		if (hero == null || hero == _jetHero)
		{
			return;
		}

		List<Hero> heroesOnBack = _jetHero.normalHeroesOnBack;

		if (pickUp)
		{
			if (!heroesOnBack.Contains(hero))
			{
				hero.BeCarried(gameObject, true);
				hero.transform.parent = transform;
				heroesOnBack.Add(hero);
			}
		}
		else if (heroesOnBack.Contains(hero))
		{
			_jetHero.RemoveHero(hero);
			hero.transform.parent = _level.transform;
			hero.BeCarried(gameObject, false);
		}
	}
}
