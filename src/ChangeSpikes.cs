/*
 * Spike item that swaps between two animations on every level game tick, keeping only the matching
 * Danger enabled.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dSpriteAnimator))]
public class ChangeSpikes : Item {
	public string state1Animation;
	public string state2Animation;
	public Danger danger1;
	public Danger danger2;
				
	private tk2dSpriteAnimator _animator;	
	
	void Awake() {
		_animator = GetComponent<tk2dSpriteAnimator>();
		
		// Both dangers stay off until StartItem or the first tick.
		danger1.Disable();
		danger2.Disable();
	}
	
	public override void StartItem() {
		toState1();
	}
	
	public override void Reset() {
		base.Reset();
		
		// Removing the handler first keeps repeated resets from subscribing twice.
		itemsGenerator.level.onGameTick -= handleOnGameTick;
		itemsGenerator.level.onGameTick += handleOnGameTick;		
	}
	
	private void handleOnGameTick(int gameTickNum) {		
		// Even ticks show state 1 and odd ticks state 2, so tick 7 enables danger2.
		if (gameTickNum % 2 == 0) {
			toState1();
		} else {
			toState2();
		}
	}
	
	private void toState1() {
		_animator.Play(state1Animation, false);
		
		danger1.Enable();
		danger2.Disable();
	}
	
	private void toState2() {
		_animator.Play(state2Animation, false);
		
		danger1.Disable();
		danger2.Enable();
	}
}
