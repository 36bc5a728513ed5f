// Stand-in for Unity's Input: a device stand-in whose keys, mouse and axes the host sets through EngineHost; edges last one frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		// What the host has set since the last frame began; applied when the next frame begins.
		static readonly HashSet<KeyCode> _keysWanted = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> _keysPressed = new HashSet<KeyCode>();
		static readonly HashSet<int> _buttonsWanted = new HashSet<int>();
		static readonly HashSet<int> _buttonsReleased = new HashSet<int>();
		static string _typed = "";

		// What this frame sees.
		static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
		static readonly HashSet<int> _buttons = new HashSet<int>();
		static readonly HashSet<int> _buttonsUp = new HashSet<int>();
		static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
		static string _inputString = "";
		static Vector3 _mousePosition;

		public static bool GetKey(KeyCode key) { return _keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return _keysDown.Contains(key); }

		public static bool GetMouseButton(int button) { return _buttons.Contains(button); }
		public static bool GetMouseButtonUp(int button) { return _buttonsUp.Contains(button); }

		public static Vector3 mousePosition { get { return _mousePosition; } }

		// Axes the host never set read 0.
		public static float GetAxis(string axisName)
		{
			return _axes.TryGetValue(axisName, out float v) ? v : 0f;
		}

		public static string inputString { get { return _inputString; } }

		// The connected pads; the pad device is tinyAPI's controllers stand-in.
		public static string[] GetJoystickNames()
		{
			List<string> names = new List<string>();
			for (int i = 1; i <= tinyAPI.Controllers.maxControllers; i++) {
				if (tinyAPI.Controllers.GetConnectStatus(i)) names.Add("Game pad " + i);
			}
			return names.ToArray();
		}

		internal static void SetKey(KeyCode key, bool down)
		{
			if (down) {
				if (_keysWanted.Add(key)) _keysPressed.Add(key);
			} else {
				_keysWanted.Remove(key);
			}
		}

		internal static void SetMouseButton(int button, bool down)
		{
			if (down) {
				_buttonsWanted.Add(button);
			} else if (_buttonsWanted.Remove(button)) {
				_buttonsReleased.Add(button);
			}
		}

		internal static void SetMousePosition(Vector3 position) { _mousePosition = position; }

		internal static void SetAxis(string axisName, float value) { _axes[axisName] = value; }

		internal static void TypeText(string text) { _typed += text; }

		// Called as a frame begins: what changed since the last frame becomes this frame's state and edges.
		internal static void BeginFrame()
		{
			Move(_keysWanted, _keysPressed, _keys, _keysDown);
			Move(_buttonsWanted, _buttonsReleased, _buttons, _buttonsUp);
			_inputString = _typed;
			_typed = "";
		}

		// Keys see their press edges, mouse buttons their release edges.
		static void Move<T>(HashSet<T> wanted, HashSet<T> edges, HashSet<T> held, HashSet<T> edgesSeen)
		{
			held.Clear();
			held.UnionWith(wanted);
			edgesSeen.Clear();
			edgesSeen.UnionWith(edges);
			edges.Clear();
		}

		internal static void Clear()
		{
			_keysWanted.Clear();
			_keysPressed.Clear();
			_buttonsWanted.Clear();
			_buttonsReleased.Clear();
			_keys.Clear();
			_keysDown.Clear();
			_buttons.Clear();
			_buttonsUp.Clear();
			_axes.Clear();
			_typed = "";
			_inputString = "";
			_mousePosition = new Vector3(0f, 0f, 0f);
		}
	}
}
