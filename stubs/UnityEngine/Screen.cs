// Stand-in for Unity's Screen: a 1280x720 window whose size, full-screen flag and cursor settings keep what is set.
namespace UnityEngine
{
	public static class Screen
	{
		const int DefaultWidth = 1280;
		const int DefaultHeight = 720;

		static int _width = DefaultWidth;
		static int _height = DefaultHeight;
		static bool _fullScreen;
		static bool _lockCursor;
		static bool _showCursor = true;

		static Screen()
		{
			EngineHost.onReset += () =>
			{
				_width = DefaultWidth;
				_height = DefaultHeight;
				_fullScreen = false;
				_lockCursor = false;
				_showCursor = true;
			};
		}

		public static int width { get { return _width; } }
		public static int height { get { return _height; } }

		public static bool fullScreen
		{
			get { return _fullScreen; }
			set { _fullScreen = value; }
		}

		public static bool lockCursor
		{
			get { return _lockCursor; }
			set { _lockCursor = value; }
		}

		public static bool showCursor
		{
			get { return _showCursor; }
			set { _showCursor = value; }
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			_width = width;
			_height = height;
			_fullScreen = fullscreen;
		}

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
		{
			SetResolution(width, height, fullscreen);
		}
	}
}
