// Stand-in for Unity's Screen: a 1280x720 window whose size, full-screen flag and cursor settings keep what is set; as Unity's player does, SetResolution keeps the size and full-screen flag in PlayerPrefs and a start reads them back.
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

		const string WidthKey = "Screenmanager Resolution Width";
		const string HeightKey = "Screenmanager Resolution Height";
		const string FullScreenKey = "Screenmanager Is Fullscreen mode";

		static Screen()
		{
			load();
			EngineHost.onReset += () =>
			{
				load();
				_lockCursor = false;
			};
		}

		static void load()
		{
			_width = PlayerPrefs.GetInt(WidthKey, DefaultWidth);
			_height = PlayerPrefs.GetInt(HeightKey, DefaultHeight);
			_fullScreen = PlayerPrefs.GetInt(FullScreenKey, 0) == 1;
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

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			_width = width;
			_height = height;
			_fullScreen = fullscreen;
			PlayerPrefs.SetInt(WidthKey, width);
			PlayerPrefs.SetInt(HeightKey, height);
			PlayerPrefs.SetInt(FullScreenKey, fullscreen ? 1 : 0);
		}

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
		{
			SetResolution(width, height, fullscreen);
		}
	}
}
