using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[RequireComponent(typeof(Collider2D))]
public class ColliderTrigger : MonoBehaviour {
	public delegate void FirstTriggerDelegate(Collider2D otherCollider);
	public delegate void TriggerDelegate(Collider2D otherCollider);

	// Events fired when we receive a trigger enter
	public event FirstTriggerDelegate onFirstTrigger;
	public event TriggerDelegate onTrigger;

	// The relevant layers to trigger on
	public LayerMask layerMask;

	/**
	 * State
	 */
	// Whether or not we've been triggered at all
	private bool _hasBeenTriggered = false;

	// Colliders that we're still touching/triggered by
	public List<Collider2D> _triggeredColliders;

	// Colliders that have triggered events but we haven't sent out hte event yet
	// (need this for one-frame delay when lots of objects get added to the world)
	public Queue<Collider2D> _triggeredCollidersWaitingForEvent;

	// Cache the first and last collider that we have triggered (cached so we don't have to
	// step all through and recalc it
	private Collider2D _firstTriggeredCollider;
	private Collider2D _lastTriggeredCollider;

	// Whether the trigger is active or not
	public bool isEnabled = true;

	/**
	 * Public methods
	 */
	// Whether we're triggered or not
	public bool isTriggered {
		get {
			return isEnabled && _triggeredColliders != null && _triggeredColliders.Count > 0;
		}
	}

	// Gets the first triggered collider (null if none or not enabled)
	public Collider2D firstTriggeredCollider {
		get {
			return isEnabled ? _firstTriggeredCollider : null;
		}
	}

	// Gets the last triggered collider (null if none or not enabled)
	public Collider2D lastTriggeredCollider {
		get {
			return isEnabled ? _lastTriggeredCollider : null;
		}
	}

	/**
	 * Event handlers
	 */
	// Called when the behavior has been awakened by unity
	private void Awake() {
		_hasBeenTriggered = false;
		_triggeredColliders = new List<Collider2D>();
		_triggeredCollidersWaitingForEvent = new Queue<Collider2D>();
		// ResetAll clears the lists, so they must be created first.
		ResetAll();
	}

	// Called when a trigger collider enters this object's trigger
	private void OnTriggerEnter2D(Collider2D otherCollider) {
		enterCollider(otherCollider);
	}
	
	// Called when a trigger collider is "stay"-ing within this object's trigger
	private void OnTriggerStay2D(Collider2D otherCollider) {
		// Stay runs every physics step while overlapping, so a collider removed by ResetFirst or
		// the invalid-collider sweep but still inside is added and queued again, and onTrigger
		// fires for it again. The Contains check keeps this from duplicating list entries.
		enterCollider(otherCollider);
	}
	
	// Called when a trigger collider exits this object's trigger
	private void OnTriggerExit2D(Collider2D otherCollider) {
		exitCollider(otherCollider);
	}

	// Called every physics update
	private void FixedUpdate() {
		// 1. Clean up any non-existent colliders that we think are still triggering us
		removeInvalidColliders();

		// 2. See which of our colliders is first and last
		findFirstAndLast();

		// 3. Fire relevant events
		fireEvents();
	}

	/**
	 * Helpers
	 */
	// Called to add a collider to our triggered list
	private void enterCollider(Collider2D otherCollider) {
		if(otherCollider != null 
		   && !_triggeredColliders.Contains(otherCollider) 
		   && otherCollider.gameObject != null
		   && (layerMask.value & (1 << otherCollider.gameObject.layer)) > 0) {
			_triggeredColliders.Add(otherCollider);

			// Add to list of colliders waiting for triggers
			_triggeredCollidersWaitingForEvent.Enqueue(otherCollider);
		}
	}

	// Called when a collider should be removed from our triggered list
	private void exitCollider(Collider2D otherCollider) {
		if(otherCollider != null && _triggeredColliders.Contains(otherCollider)) {
			_triggeredColliders.Remove(otherCollider);
		}

	}

	// For each collider in our list, make sure it's still valid and kosher
	// (i.e. after scene change or some other event that might destroy some stuff)
	// NOTE: we can't do this on-the-fly in finalize or unity will crash when we
	// remove elements in the middle of iteration
	private void removeInvalidColliders() {
		// Step through our list of colliders and remove ones that are gone or disabled
		for(int i = _triggeredColliders.Count - 1; i >= 0; i--) {
			// Unity's == treats destroyed objects as null. activeSelf checks only the object's own
			// flag, not its parents.
			if(_triggeredColliders[i] == null  || !_triggeredColliders[i].gameObject.activeSelf || !_triggeredColliders[i].enabled) {
				// This guy is missing or broken, remove him from our list
				_triggeredColliders.RemoveAt(i);
			}
		}
	}

	// Finds the first and last colliders from our triggered collider list
	private void findFirstAndLast() {
		if(_triggeredColliders.Count > 0) {
			// Specify the first and last cached elements
			_firstTriggeredCollider = _triggeredColliders[0];
			_lastTriggeredCollider = _triggeredColliders[_triggeredColliders.Count - 1];
		} else {
			_firstTriggeredCollider = null;
			_lastTriggeredCollider = null;
		}
	}

	// Called during update to fire any relevant events
	private void fireEvents() {
		// Only continue if our collider is eneabled
		if(isEnabled) {
			while(_triggeredCollidersWaitingForEvent.Count > 0) {
				// Get our next one to fire events for
				Collider2D nextCollider = _triggeredCollidersWaitingForEvent.Dequeue();

				// Make sure the collider is still valid
				if(_triggeredColliders.Contains(nextCollider)) {
					// Now fire off first-events/events
					
					// onTrigger event
					if(onTrigger != null) {
						onTrigger(nextCollider);
					}
					
					// onFirstTrigger event
					if(!_hasBeenTriggered && onFirstTrigger != null) {
						// The flag is set before the handler runs so a ResetFirst call inside the
						// handler takes effect. With no subscriber the flag stays false, so a
						// later subscriber still gets a first event.
						_hasBeenTriggered = true;
						onFirstTrigger(nextCollider);
					}
				}
			}
		}
	}

	/**
	 * Trigger state manipulation
	 */
	// Resets our first trigger "fired" event so that we can fire onFirstTrigger again later
	// Important: should only be inside of onTrigger event handler, otherwise, make
	//   sure that lastTriggerObject is not this object before proceeding
	public void ResetFirst() {
		if(onFirstTrigger == null) {
			Debug.LogWarning("Resetting first trigger but no onFirstTrigger event handler registered!");
		}

		// Reset our flag
		_hasBeenTriggered = false;
	
		// Remove the first triggered collider from list (maintain rest)
		if(_firstTriggeredCollider != null) {
			// The collider stays queued. If it is still overlapping, Stay re-adds it and it
			// triggers again.
			_triggeredColliders.Remove(_firstTriggeredCollider);
			_firstTriggeredCollider = null;
		}
	}

	// Resets all cached trigger state
	public void ResetAll() {
		_hasBeenTriggered = false;
		_triggeredColliders.Clear();
		_triggeredCollidersWaitingForEvent.Clear();
		_firstTriggeredCollider = null;
		_lastTriggeredCollider = null;
	}
}
