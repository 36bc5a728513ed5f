/*
 * Collects every SafeAreaBounds component on the same GameObject once, in Awake.
 */
using UnityEngine;

public class SafeArea : MonoBehaviour
{
	private SafeAreaBounds[] _safeAreaBounds;

	public SafeAreaBounds[] safeAreaBounds
	{
		get { return _safeAreaBounds; }
	}

	private void Awake()
	{
		_safeAreaBounds = GetComponents<SafeAreaBounds>();
	}
}
