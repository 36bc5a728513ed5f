using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// GUI overlay that tells which controller buttons do what for the joined players' heroes, one
/// line per action, e.g. "Y  Shoot". It is shown by activating its GameObject and hides itself
/// after SHOW_DURATION real seconds; Reset hides it at once.
/// </summary>
public class ControlsIndicators : MonoBehaviour
{
	private const float SHOW_DURATION = 5.0f;

	/// <summary>
	/// One button of a hero and what it does, set per hero prefab (Hero.controlActions).
	/// </summary>
	[Serializable]
	public class ControlAction
	{
		public ControllerButton button;
		public string action;
	}

	[HideInInspector]
	public new Camera camera;
	public tk2dTextMesh textMesh;
	/// <summary>
	/// Where on the GUI camera's view the overlay sits, in viewport units (0..1).
	/// </summary>
	public Vector2 viewportPosition = new Vector2(0.5f, 0.25f);

	private PlayerManager _playerManager;
	private float _shownTime;

	private void Awake()
	{
		_playerManager = ObjectPool.playerManager;
	}

	private void OnEnable()
	{
		_shownTime = 0.0f;
	}

	private void Update()
	{
		_shownTime += Time.unscaledDeltaTime;
		if (_shownTime >= SHOW_DURATION)
		{
			gameObject.SetActive(false);
			return;
		}

		if (camera != null)
		{
			Vector3 position = camera.ViewportToWorldPoint(new Vector3(viewportPosition.x, viewportPosition.y, 0.0f));
			transform.position = new Vector3(position.x, position.y, transform.position.z);
		}

		setText(describeControlActions());
	}

	/// <summary>
	/// Each button and action pair once, in the order of the players and of their heroes' lists.
	/// </summary>
	private string describeControlActions()
	{
		List<string> lines = new List<string>();
		foreach (Player player in _playerManager.joinedPlayers)
		{
			if (player.hero == null || player.hero.controlActions == null)
			{
				continue;
			}
			foreach (ControlAction controlAction in player.hero.controlActions)
			{
				string line = controlAction.button + "  " + controlAction.action;
				if (!lines.Contains(line))
				{
					lines.Add(line);
				}
			}
		}
		return string.Join("\n", lines);
	}

	private void setText(string text)
	{
		if (textMesh != null && textMesh.text != text)
		{
			textMesh.text = text;
			textMesh.Commit();
		}
	}

	public void Reset()
	{
		setText(string.Empty);
		gameObject.SetActive(false);
	}
}
