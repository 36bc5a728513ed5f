/*
 * A cake item that a hero who is not fat can eat by touching it. The hero eats it, and the first
 * eat marks it collected and reports the share of collected same-type items to the level. The cake
 * then shrinks away and grows back after four seconds. The trigger is re-armed after every contact
 * so later touches are still seen, while isEnabled gates whether it reacts.
 */
using UnityEngine;
using Holoville.HOTween;
using System.Collections.Generic;

public class Cake : Item
{
	
	private ColliderTrigger _colliderTrigger;
	private Hero _heroWithCake;
	
	private void Awake()
	{
		_colliderTrigger = GetComponent<ColliderTrigger>();
		_colliderTrigger.onFirstTrigger += handleOnTrigger;
	}
	
	private void OnDestroy()
	{
		_colliderTrigger.onFirstTrigger -= handleOnTrigger;
	}
	
	public override void Reset()
	{
		base.Reset();
		if (Application.isPlaying)
		{
			transform.localScale = Vector3.one * 1.0f;
			_colliderTrigger.isEnabled = true;
			_colliderTrigger.ResetFirst();
			HOTween.Kill(transform);
		}
	}
	
	private void handleOnTrigger(Collider2D otherCollider)
	{
		Hero hero = otherCollider.GetComponent<Hero>();
		if (hero != null && !hero.isFat)
		{
			{
				_heroWithCake = hero;
				_heroWithCake.EatCake();
				
				collect(hero);
				
				_colliderTrigger.isEnabled = false;
				HOTween.Kill(transform);
				HOTween.To(transform, 0.25f, new TweenParms().Prop("localScale", Vector3.zero).Ease(EaseType.EaseInBack));
				CallDelayer callDelayer = new CallDelayer();
				callDelayer.DelayCall(reappear, 4f);
			}
		}
		// Re-armed even for non-heroes or fat heroes, so their touches don't block a later eat.
		_colliderTrigger.ResetFirst();
	}
	
	private void collect(Hero hero)
	{
		// Once _isCollected is set, later eats after the cake reappears skip the level report.
		if (!_isCollected)
		{
			_isCollected = true;
			
			List<Item> sameItems = itemsGenerator.GetItems(itemData.itemType);
			float collectPerc = 0;
			if (sameItems.Count > 0)
			{
				// For example, 2 of 5 cake items collected, this one included, gives 0.4.
				collectPerc = (float)sameItems.FindAll(item => item.isCollected).Count / (float)sameItems.Count;
			}
			itemsGenerator.level.HeroAteCake(hero, collectPerc);
		}
	}
	
	private void reappear()
	{
		// Starts from zero scale so the EaseOutBack tween grows it back to full size.
		transform.localScale = Vector3.zero;
		_colliderTrigger.isEnabled = true;
		_colliderTrigger.ResetFirst();
		HOTween.Kill(transform);
		HOTween.To(transform, 0.25f, new TweenParms().Prop("localScale", Vector3.one * 1.0f).Ease(EaseType.EaseOutBack));
	}
}
