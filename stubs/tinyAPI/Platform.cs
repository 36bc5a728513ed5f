// Stand-in for tinyAPI's Platform: the platform the game runs on (host) and the one it serves (target); here the desktop Steam build.
using System.Collections.Generic;
using UnityEngine;

namespace tinyAPI
{
	public class Platform
	{
		public static readonly Platform Steam = new Platform("Steam", false);
		public static readonly Platform XboxOne = new Platform("XboxOne", true);
		public static readonly Platform Editor = new Platform("Editor", false);
		// The plain desktop build with no store service: what the target falls back to when Steam is disabled.
		public static readonly Platform Standalone = new Platform("Standalone", false);

		private static readonly List<Platform> _disabled = new List<Platform>();
		private static bool _hooked;

		private readonly string _name;
		private readonly bool _isConsole;

		protected Platform(string name, bool isConsole)
		{
			_name = name;
			_isConsole = isConsole;
		}

		public static Platform host
		{
			get { return Steam; }
		}

		public static Platform target
		{
			get
			{
				hook();
				return _disabled.Contains(Steam) ? Standalone : Steam;
			}
		}

		public bool isConsole
		{
			get { return _isConsole; }
		}

		public static void Disable(Platform platform)
		{
			hook();
			if (platform != null && !_disabled.Contains(platform))
			{
				_disabled.Add(platform);
			}
		}

		private static void hook()
		{
			if (!_hooked)
			{
				_hooked = true;
				EngineHost.onReset += () => _disabled.Clear();
			}
		}

		public static bool operator ==(Platform a, Platform b)
		{
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Platform a, Platform b)
		{
			return !ReferenceEquals(a, b);
		}

		public override bool Equals(object obj)
		{
			return ReferenceEquals(this, obj);
		}

		public override int GetHashCode()
		{
			return _name.GetHashCode();
		}

		public override string ToString()
		{
			return _name;
		}
	}
}
