// Stand-in for tinyAPI's Controllers: the game pads, numbered from 1. None is plugged in unless the host or a test plugs one (stand-in only members Plug, Unplug, SetButton, SetDPad, SetAxis).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace tinyAPI
{
	public class Controllers
	{
		public enum XboxButton
		{
			A,
			B,
			X,
			Y,
			LB,
			RB,
			Back,
			Start,
			LeftStick,
			RightStick
		}

		public enum XboxDPad
		{
			Up,
			Down,
			Left,
			Right
		}

		public enum XboxAxis
		{
			LeftStickX,
			LeftStickY,
			RightStickX,
			RightStickY,
			LeftTrigger,
			RightTrigger
		}

		private class Pad
		{
			public ulong userId;
			public HashSet<XboxButton> buttons = new HashSet<XboxButton>();
			public HashSet<XboxDPad> dpad = new HashSet<XboxDPad>();
			public Dictionary<XboxAxis, float> axes = new Dictionary<XboxAxis, float>();
		}

		private static readonly Pad[] _pads = new Pad[4];
		private static bool _hooked;

		protected Controllers()
		{
		}

		public static int maxControllers
		{
			get { return _pads.Length; }
		}

		private static Pad pad(int controller)
		{
			if (!_hooked)
			{
				_hooked = true;
				EngineHost.onReset += () => Array.Clear(_pads, 0, _pads.Length);
			}
			if (controller < 1 || controller > _pads.Length)
			{
				return null;
			}
			return _pads[controller - 1];
		}

		public static int GetNumPluggedCtrlrs()
		{
			int n = 0;
			for (int i = 1; i <= maxControllers; i++)
			{
				if (pad(i) != null)
				{
					n++;
				}
			}
			return n;
		}

		public static bool GetConnectStatus(int controller)
		{
			return pad(controller) != null;
		}

		public static bool GetButton(XboxButton button, int controller)
		{
			Pad p = pad(controller);
			return p != null && p.buttons.Contains(button);
		}

		public static bool GetDPad(XboxDPad dpad, int controller)
		{
			Pad p = pad(controller);
			return p != null && p.dpad.Contains(dpad);
		}

		public static float GetAxis(XboxAxis axis, int controller)
		{
			Pad p = pad(controller);
			float value;
			return (p != null && p.axes.TryGetValue(axis, out value)) ? value : 0f;
		}

		// The pad's own id: its number while it is plugged in, 0 when it is not.
		public static ulong GetControllerId(int controller)
		{
			return pad(controller) != null ? (ulong)controller : 0UL;
		}

		// The user signed in on the pad (0 when none).
		public static ulong GetUserId(int controller)
		{
			Pad p = pad(controller);
			return p != null ? p.userId : 0UL;
		}

		// Stand-in only: the host or a test plugs a pad in (with the user id it reports) and pulls it out.
		public static void Plug(int controller, ulong userId)
		{
			if (pad(controller) == null && controller >= 1 && controller <= maxControllers)
			{
				_pads[controller - 1] = new Pad();
			}
			Pad p = pad(controller);
			if (p != null)
			{
				p.userId = userId;
			}
		}

		public static void Unplug(int controller)
		{
			if (pad(controller) != null)
			{
				_pads[controller - 1] = null;
			}
		}

		// Stand-in only: the state of a plugged pad's buttons, d-pad and axes.
		public static void SetButton(XboxButton button, int controller, bool down)
		{
			Pad p = pad(controller);
			if (p == null) return;
			if (down) p.buttons.Add(button); else p.buttons.Remove(button);
		}

		public static void SetDPad(XboxDPad dpad, int controller, bool down)
		{
			Pad p = pad(controller);
			if (p == null) return;
			if (down) p.dpad.Add(dpad); else p.dpad.Remove(dpad);
		}

		public static void SetAxis(XboxAxis axis, int controller, float value)
		{
			Pad p = pad(controller);
			if (p == null) return;
			p.axes[axis] = Math.Clamp(value, axis == XboxAxis.LeftTrigger || axis == XboxAxis.RightTrigger ? 0f : -1f, 1f);
		}
	}
}
