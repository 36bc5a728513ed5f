using UnityEngine;

/// <summary>
/// While enabled, switches the renderer on and off every interval seconds; when disabled, the
/// renderer is left as it was found.
/// </summary>
public class Blink : MonoBehaviour
{
	public float interval = 0.05f;

	private bool _wasShown;
	private float _time;

	private void OnEnable()
	{
		_wasShown = renderer.enabled;
		_time = 0f;
	}

	private void OnDisable()
	{
		if (renderer != null)
		{
			renderer.enabled = _wasShown;
		}
	}

	private void Update()
	{
		_time += Time.deltaTime;
		if (_time >= interval)
		{
			_time = 0f;
			renderer.enabled = !renderer.enabled;
		}
	}
}
