// Stand-in for Unity's MonoBehaviour: a script component; the engine calls its message methods by name and runs its coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool _awoken;
		internal bool _isOnEnabled;
		internal bool _started;
		internal bool _startQueued;
		internal bool _onDestroyCalled;
		internal Messages _messages;
		internal Action _update;
		internal Action _fixedUpdate;
		internal Action _lateUpdate;
		internal Action _onGUI;
		internal List<Coroutine> _coroutines;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) return null;
			if (_destroyed || _gameObject == null || _gameObject._isAsset || !_gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return Coroutines.Start(this, routine);
		}

		internal override void OnEnabledChanged()
		{
			if (_gameObject == null || _gameObject._isAsset || _destroyed) return;
			if (_enabled) {
				if (_awoken && !_isOnEnabled && _gameObject.activeInHierarchy) EngineHost.EnableBehaviour(this);
			} else if (_isOnEnabled) {
				EngineHost.DisableBehaviour(this);
			}
		}
	}
}
