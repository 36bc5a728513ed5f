using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

/// <summary>
/// Boots the game (GameHost) and runs its frame loop at 60 frames a second of simulated time until
/// the game quits or standard input ends. Typed lines press and release keys (see USAGE). With a
/// terminal on standard input the frames are paced to real time; with input from a file or pipe
/// they run as fast as they can, and only the typed commands (taps, waits) advance the game.
/// </summary>
public static class Program
{
	public const string USAGE =
@"Commands, one a line (applied once the first level is on):
  <key>              tap a key: hold it 0.1 s, then let go (e.g. space, right, a, escape)
  hold <key>         press a key and keep it down
  release <key>      let a held key go
  wait <seconds>     run the game that long before the next command (default 1)
  frames <n>         run n frames (1/60 s each)
  click              tap the left mouse button
  mouse <x> <y>      move the mouse to screen pixel x, y
  type <text>        type text (what Input.inputString returns)
  status             print the level, the joined players and their heroes
  quit               leave (so does the end of input)
Keys: Unity KeyCode names (case does not matter) and left, right, up, down, enter, esc, shift, ctrl.
The keyboard is split in two players: Space joins and jumps, A/D walk, W jumps, Escape opens the
pause menu (with the mouse for the first); Enter joins, the arrows walk and jump for the second.
Example: space, wait 15, hold d, wait 8, release d (join, wait for the intro, walk right).
Options: --realtime (pace frames to the clock), --fast (don't), --order Story|TestScene|Demo,
--level <scene> (start at that level, as when a level scene is opened directly).";

	private const int TAP_FRAMES = 6;
	private const int BOOT_MAX_FRAMES = 60 * 60;

	private static readonly BlockingCollection<string> _lines = new BlockingCollection<string>();
	private static int _busyFrames;
	private static readonly List<KeyValuePair<int, Action>> _scheduled = new List<KeyValuePair<int, Action>>();

	public static int Main(string[] args)
	{
		bool realtime = !Console.IsInputRedirected;
		LevelOrderManager.LevelOrder levelOrder = LevelOrderManager.LevelOrder.Story;
		string startLevel = null;
		for (int i = 0; i < args.Length; i++) {
			switch (args[i]) {
				case "--realtime": realtime = true; break;
				case "--fast": realtime = false; break;
				case "--order": levelOrder = (LevelOrderManager.LevelOrder)Enum.Parse(typeof(LevelOrderManager.LevelOrder), args[++i], true); break;
				case "--level": startLevel = args[++i]; break;
				case "--help":
					Console.WriteLine(USAGE);
					return 0;
				default:
					Console.Error.WriteLine("Unknown option " + args[i] + "\n" + USAGE);
					return 2;
			}
		}

		Console.WriteLine("[host] Booting (" + levelOrder + (realtime ? ", paced to real time" : ", unpaced") + "). --help lists the commands.");
		GameHost.Boot(levelOrder, startLevel);
		Thread reader = new Thread(readInput);
		reader.IsBackground = true;
		reader.Start();

		bool started = false;
		int bootFrames = 0;
		Stopwatch clock = Stopwatch.StartNew();
		long frame = 0;
		while (!EngineHost.quitRequested) {
			if (!started) {
				Level level = GameHost.currentLevel;
				started = (level != null && level.gameObject.activeInHierarchy && ++bootFrames > 1) || frame > BOOT_MAX_FRAMES;
				if (started) Console.WriteLine("[host] Level " + GameHost.currentLevelName + " is on after " + EngineHost.frameTime * frame + " s.");
			} else if (_busyFrames <= 0 && _scheduled.Count == 0) {
				string line;
				if (realtime) {
					if (!_lines.TryTake(out line) && _lines.IsCompleted) break;
				} else {
					line = takeLine();
					if (line == null) break;
				}
				if (line != null && !execute(line.Trim())) break;
			}

			EngineHost.RunFrame();
			frame++;
			if (_busyFrames > 0) _busyFrames--;
			runScheduled();

			if (realtime) {
				long due = (long)(frame * EngineHost.frameTime * 1000.0);
				long now = clock.ElapsedMilliseconds;
				if (due > now) Thread.Sleep((int)(due - now));
			}
		}
		Console.WriteLine("[host] Stopped after " + (EngineHost.frameTime * frame).ToString("0.00", CultureInfo.InvariantCulture) + " s of game time" + (EngineHost.quitRequested ? " (the game quit)." : "."));
		return 0;
	}

	private static void readInput()
	{
		string line;
		while ((line = Console.ReadLine()) != null) {
			_lines.Add(line);
		}
		_lines.CompleteAdding();
	}

	private static string takeLine()
	{
		try {
			return _lines.Take();
		} catch (InvalidOperationException) {
			return null;
		}
	}

	/// <summary>
	/// Runs one command line; false to stop.
	/// </summary>
	private static bool execute(string line)
	{
		if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal)) return true;
		string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		string command = words[0].ToLowerInvariant();
		string argument = words.Length > 1 ? line.Substring(line.IndexOf(words[1], words[0].Length, StringComparison.Ordinal)) : null;
		KeyCode key;
		switch (command) {
			case "quit":
			case "exit":
				return false;
			case "hold":
				if (parseKey(argument, out key)) EngineHost.SetKey(key, true);
				break;
			case "release":
				if (parseKey(argument, out key)) EngineHost.SetKey(key, false);
				break;
			case "wait":
				_busyFrames = Math.Max(1, (int)Math.Round(parseNumber(argument, 1f) / EngineHost.frameTime));
				break;
			case "frames":
				_busyFrames = Math.Max(1, (int)parseNumber(argument, 1f));
				break;
			case "click":
				EngineHost.SetMouseButton(0, true);
				schedule(TAP_FRAMES, () => EngineHost.SetMouseButton(0, false));
				_busyFrames = 2 * TAP_FRAMES;
				break;
			case "mouse":
				if (words.Length >= 3) EngineHost.SetMousePosition(new Vector3(parseNumber(words[1], 0f), parseNumber(words[2], 0f), 0f));
				break;
			case "type":
				EngineHost.TypeText(argument ?? "");
				break;
			case "status":
				printStatus();
				break;
			case "help":
				Console.WriteLine(USAGE);
				break;
			default:
				if (parseKey(command == "tap" ? argument : line, out key)) {
					EngineHost.SetKey(key, true);
					schedule(TAP_FRAMES, () => EngineHost.SetKey(key, false));
					_busyFrames = 2 * TAP_FRAMES;
				}
				break;
		}
		return true;
	}

	private static void schedule(int frames, Action action)
	{
		_scheduled.Add(new KeyValuePair<int, Action>(frames, action));
	}

	private static void runScheduled()
	{
		for (int i = _scheduled.Count - 1; i >= 0; i--) {
			int left = _scheduled[i].Key - 1;
			if (left <= 0) {
				Action action = _scheduled[i].Value;
				_scheduled.RemoveAt(i);
				action();
			} else {
				_scheduled[i] = new KeyValuePair<int, Action>(left, _scheduled[i].Value);
			}
		}
	}

	private static float parseNumber(string text, float fallback)
	{
		float value;
		return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : fallback;
	}

	private static bool parseKey(string name, out KeyCode key)
	{
		key = KeyCode.None;
		if (string.IsNullOrWhiteSpace(name)) {
			Console.WriteLine("[host] Which key?");
			return false;
		}
		switch (name.Trim().ToLowerInvariant()) {
			case "left": key = KeyCode.LeftArrow; return true;
			case "right": key = KeyCode.RightArrow; return true;
			case "up": key = KeyCode.UpArrow; return true;
			case "down": key = KeyCode.DownArrow; return true;
			case "enter": key = KeyCode.Return; return true;
			case "esc": key = KeyCode.Escape; return true;
			case "shift": key = KeyCode.LeftShift; return true;
			case "ctrl": key = KeyCode.LeftControl; return true;
		}
		if (Enum.TryParse<KeyCode>(name.Trim(), true, out key) && Enum.IsDefined(typeof(KeyCode), key)) return true;
		Console.WriteLine("[host] Unknown command or key: " + name + " (help lists the commands)");
		return false;
	}

	private static void printStatus()
	{
		Console.WriteLine("[host] t=" + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s, level " + (GameHost.currentLevelName ?? "(none)")
			+ ", paused: " + GameHost.pauseManager.isPaused());
		foreach (Player player in GameHost.playerManager.joinedPlayers) {
			string hero = "no hero";
			if (player.hero != null) {
				Vector3 position = player.hero.transform.position;
				hero = player.hero.name + " at (" + position.x.ToString("0.00", CultureInfo.InvariantCulture) + ", "
					+ position.y.ToString("0.00", CultureInfo.InvariantCulture) + ")" + (player.hero.gameObject.activeInHierarchy ? "" : " (not spawned)");
			}
			Console.WriteLine("[host]   " + player.name + " on " + (player.controller != null ? player.controller.name : "no controller") + ": " + hero);
		}
		foreach (string line in BossScenes.status(GameHost.currentLevel)) Console.WriteLine("[host]   " + line);
	}
}
