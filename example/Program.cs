using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using Pads = tinyAPI.Controllers;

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
  pad<n> <input>...  tap inputs of game pad n together (e.g. pad1 a; pad1 x y b up)
  hold pad<n> <input>...     press them and keep them down
  release pad<n> <input>...  let them go
  plug <n> [<user>]  plug game pad n (1-4) in, signed in as that Steam user (default: this one)
  unplug <n>         pull game pad n out
  wait <seconds>     run the game that long before the next command (default 1)
  frames <n>         run n frames (1/60 s each)
  click              tap the left mouse button
  mouse <x> <y>      move the mouse to screen pixel x, y
  type <text>        type text (what Input.inputString returns)
  status             print the level, the joined players, their heroes and hats, and what the screen shows
  quit               leave (so does the end of input)
Keys: Unity KeyCode names (case does not matter) and left, right, up, down, enter, esc, shift, ctrl;
mouse (or mouse0), mouse1 and mouse2 are the mouse buttons. Pad inputs: the buttons a b x y lb rb back
start leftstick rightstick, the d-pad up down left right, and the axes leftstickx leftsticky rightstickx
rightsticky lefttrigger righttrigger, each with a value after it (-1 to 1, default 1; let go: 0).
The keyboard is split in two players: Space joins and jumps, A/D walk, W jumps, Escape opens the
pause menu (with the mouse for the first); Enter joins, the arrows walk and jump for the second.
Example: space, wait 15, hold d, wait 8, release d (join, wait for the intro, walk right).
Options: --realtime (pace frames to the clock), --fast (don't), --order Story|TestScene|Demo,
--level <scene> (start at that level, as when a level scene is opened directly), --development (a
development build: Debug.isDebugBuild is true), --convert <file> (print the tiles of an old level
layout, a JSON 2D array, and stop).";

	/// <summary>
	/// At 60 frames a second, 6 frames is the 0.1 s hold of a tap. A tap keeps the command loop
	/// busy for twice that: 6 frames held, then 6 frames released, so the game sees the release
	/// before the next command.
	/// </summary>
	private const int TAP_FRAMES = 6;
	/// <summary>
	/// 3600 frames is 60 s of game time. After that, commands are taken even if no level has come
	/// on.
	/// </summary>
	private const int BOOT_MAX_FRAMES = 60 * 60;

	/// <summary>
	/// The reader thread adds lines and the frame loop takes them. CompleteAdding marks the end of
	/// input.
	/// </summary>
	private static readonly BlockingCollection<string> _lines = new BlockingCollection<string>();
	/// <summary>
	/// Frames still to run before the next command is read.
	/// </summary>
	private static int _busyFrames;
	/// <summary>
	/// Each entry pairs the frames left with an action. runScheduled counts them down after each
	/// frame.
	/// </summary>
	private static readonly List<KeyValuePair<int, Action>> _scheduled = new List<KeyValuePair<int, Action>>();

	public static int Main(string[] args)
	{
		// The default follows whether standard input is a terminal. A later --realtime or --fast
		// overrides it, and the last one wins.
		bool realtime = !Console.IsInputRedirected;
		LevelOrderManager.LevelOrder levelOrder = LevelOrderManager.LevelOrder.Story;
		string startLevel = null;
		for (int i = 0; i < args.Length; i++) {
			string option = args[i];
			// These options take the next argument as their value. A missing value stops the
			// program with exit code 2.
			if ((option == "--order" || option == "--level" || option == "--convert") && ++i == args.Length) {
				Console.Error.WriteLine(option + " needs a value\n" + USAGE);
				return 2;
			}
			switch (option) {
				case "--realtime": realtime = true; break;
				case "--fast": realtime = false; break;
				case "--order":
					// Enum.TryParse also accepts a number such as "7" that names no member, so
					// IsDefined turns it away.
					if (Enum.TryParse(args[i], true, out levelOrder) && Enum.IsDefined(typeof(LevelOrderManager.LevelOrder), levelOrder)) break;
					Console.Error.WriteLine("Unknown level order " + args[i] + "\n" + USAGE);
					return 2;
				case "--level": startLevel = args[i]; break;
				case "--development": EngineHost.onReset += () => EngineHost.isDebugBuild = true; break;
				// Returns at once: options after --convert are ignored and the game never boots.
				case "--convert": return convert(args[i]);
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
				// bootFrames only counts while the level is active, so commands start on the
				// second such check at the earliest. They also start anyway once BOOT_MAX_FRAMES
				// frames have run.
				started = (level != null && level.gameObject.activeInHierarchy && ++bootFrames > 1) || frame > BOOT_MAX_FRAMES;
				if (started) Console.WriteLine("[host] Level " + GameHost.currentLevelName + " is on after " + EngineHost.frameTime * frame + " s.");
			} else if (_busyFrames <= 0 && _scheduled.Count == 0) {
				string line;
				if (realtime) {
					// TryTake does not block, so frames keep running while nothing is typed. The
					// loop stops only once input has ended and every line has been taken.
					if (!_lines.TryTake(out line) && _lines.IsCompleted) break;
				} else {
					// Blocks until a line comes, so the game does not advance between commands.
					line = takeLine();
					if (line == null) break;
				}
				if (line != null && !execute(line.Trim())) break;
			}

			EngineHost.RunFrame();
			frame++;
			// The countdown and the scheduled actions run after the frame. A release scheduled 6
			// frames ahead therefore lands after 6 frames with the key down.
			if (_busyFrames > 0) _busyFrames--;
			runScheduled();

			if (realtime) {
				// The time the frame is due, in milliseconds: frame 120 at 1/60 s is due at 2000
				// ms. The loop sleeps only when ahead; when behind, frames run back to back until
				// they catch up.
				long due = (long)(frame * EngineHost.frameTime * 1000.0);
				long now = clock.ElapsedMilliseconds;
				if (due > now) Thread.Sleep((int)(due - now));
			}
		}
		// Leaving (quit or the end of input) closes the game as a player closing it does: the game's OnApplicationQuit saves.
		bool gameQuit = EngineHost.quitRequested;
		// Only when the game did not ask to quit itself, so Quit is not called twice.
		if (!gameQuit) EngineHost.Quit();
		Console.WriteLine("[host] Stopped after " + (EngineHost.frameTime * frame).ToString("0.00", CultureInfo.InvariantCulture) + " s of game time" + (gameQuit ? " (the game quit)." : "."));
		return 0;
	}

	/// <summary>
	/// Runs on a background thread, so a ReadLine still blocked at exit does not keep the process
	/// alive.
	/// </summary>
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
		// Blank lines and lines starting with # run no frames.
		if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal)) return true;
		string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		string command = words[0].ToLowerInvariant();
		// The rest of the line from the second word, with inner spacing kept: "type  a  b" gives
		// "a  b". The search starts after the first word, so a first word repeated later is not
		// matched at its own place.
		string argument = words.Length > 1 ? line.Substring(line.IndexOf(words[1], words[0].Length, StringComparison.Ordinal)) : null;
		List<Action<bool>> inputs;
		int pad;
		switch (command) {
			case "quit":
			case "exit":
				return false;
			case "hold":
			case "release":
				inputs = parseInputs(words, 1);
				// hold and release set no busy frames, so the next command is read after a single
				// frame.
				if (inputs != null) inputs.ForEach(input => input(command == "hold"));
				break;
			case "plug":
				if (parsePad(words.Length > 1 ? words[1] : null, out pad)) {
					ulong user;
					// A missing or non-numeric user falls back to the Steam ID of the signed-in
					// user.
					Pads.Plug(pad, words.Length > 2 && ulong.TryParse(words[2], out user) ? user : Steamworks.SteamUser.GetSteamID().m_SteamID);
				}
				break;
			case "unplug":
				if (parsePad(words.Length > 1 ? words[1] : null, out pad)) Pads.Unplug(pad);
				break;
			case "wait":
				// Seconds are rounded to whole frames, at least 1: "wait 15" is 900 frames, and
				// "wait 0" or a negative value is 1 frame.
				_busyFrames = Math.Max(1, (int)Math.Round(parseNumber(argument, 1f) / EngineHost.frameTime));
				break;
			case "frames":
				// The count is truncated: "frames 2.9" runs 2 frames.
				_busyFrames = Math.Max(1, (int)parseNumber(argument, 1f));
				break;
			case "click":
				EngineHost.SetMouseButton(0, true);
				schedule(TAP_FRAMES, () => EngineHost.SetMouseButton(0, false));
				// Pressed now and released after 6 frames; 12 frames pass before the next command.
				_busyFrames = 2 * TAP_FRAMES;
				break;
			case "mouse":
				// With fewer than two numbers nothing moves. A number that does not parse becomes
				// 0.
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
				// Any other first word is taken as a key name, and a leading "tap" is optional.
				inputs = parseInputs(words, command == "tap" ? 1 : 0);
				if (inputs != null) {
					inputs.ForEach(input => input(true));
					schedule(TAP_FRAMES, () => inputs.ForEach(input => input(false)));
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
		// Runs backwards so RemoveAt skips no entry. An action that schedules another appends it
		// past the index, so the new entry waits for the next pass.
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

	/// <summary>
	/// What hold, release and a tap press (true) and let go (false): a key or mouse button, or the
	/// inputs of a game pad ("pad1 x y up", "pad1 leftstickx -1"); null when one is unknown.
	/// </summary>
	private static List<Action<bool>> parseInputs(string[] words, int first)
	{
		List<Action<bool>> inputs = new List<Action<bool>>();
		int pad;
		// A bare "pad" has no number and falls through to the key parser, which rejects it.
		if (first < words.Length && words[first].StartsWith("pad", StringComparison.OrdinalIgnoreCase) && words[first].Length > 3) {
			if (!parsePad(words[first].Substring(3), out pad)) return null;
			for (int i = first + 1; i < words.Length; i++) {
				Pads.XboxButton button;
				Pads.XboxDPad direction;
				Pads.XboxAxis axis;
				// Only words starting with a letter are tried as names, which keeps Enum.TryParse
				// from taking a number as an input. Buttons are tried before the d-pad and the
				// d-pad before the axes, so a name found in more than one enum means the first.
				bool named = char.IsLetter(words[i][0]);
				if (named && Enum.TryParse(words[i], true, out button)) {
					inputs.Add(down => Pads.SetButton(button, pad, down));
				} else if (named && Enum.TryParse(words[i], true, out direction)) {
					inputs.Add(down => Pads.SetDPad(direction, pad, down));
				} else if (named && Enum.TryParse(words[i], true, out axis)) {
					// The next word is the axis value when it does not start with a letter, e.g.
					// "-1". It defaults to 1, and text that does not parse also gives 1.
					float value = i + 1 < words.Length && !char.IsLetter(words[i + 1][0]) ? parseNumber(words[++i], 1f) : 1f;
					inputs.Add(down => Pads.SetAxis(axis, pad, down ? value : 0f));
				} else {
					Console.WriteLine("[host] Unknown pad input: " + words[i] + " (help lists them)");
					return null;
				}
			}
			return inputs;
		}
		KeyCode key;
		if (!parseKey(first < words.Length ? string.Join(" ", words, first, words.Length - first) : null, out key)) return null;
		// Mouse key codes go to mouse buttons by their offset from Mouse0: Mouse2 is button 2.
		if (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6) inputs.Add(down => EngineHost.SetMouseButton(key - KeyCode.Mouse0, down));
		else inputs.Add(down => EngineHost.SetKey(key, down));
		return inputs;
	}

	private static bool parsePad(string number, out int pad)
	{
		if (int.TryParse(number, out pad) && pad >= 1 && pad <= Pads.maxControllers) return true;
		Console.WriteLine("[host] Which pad (1-" + Pads.maxControllers + ")?");
		return false;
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
			case "mouse": key = KeyCode.Mouse0; return true;
		}
		// IsDefined turns away numeric names such as "999", which Enum.TryParse would accept.
		if (Enum.TryParse<KeyCode>(name.Trim(), true, out key) && Enum.IsDefined(typeof(KeyCode), key)) return true;
		Console.WriteLine("[host] Unknown command or key: " + name + " (help lists the commands)");
		return false;
	}

	private static void printStatus()
	{
		Console.WriteLine("[host] t=" + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s, level " + (GameHost.currentLevelName ?? "(none)")
			+ ", paused: " + GameHost.pauseManager.isPaused() + ", fullscreen: " + Screen.fullScreen
			+ ", cheats: " + GameHost.gameManager.cheatingControlsEnabled + (GameHost.currentLevel != null ? ", " + GameHost.currentLevel.screenRotation : ""));
		foreach (Player player in GameHost.playerManager.joinedPlayers) {
			string hero = "no hero";
			if (player.hero != null) {
				Vector3 position = player.hero.transform.position;
				hero = player.hero.name + " at (" + position.x.ToString("0.00", CultureInfo.InvariantCulture) + ", "
					+ position.y.ToString("0.00", CultureInfo.InvariantCulture) + ") turned " + Mathf.RoundToInt(player.hero.transform.eulerAngles.z)
					+ (player.hero.gameObject.activeInHierarchy ? "" : " (not spawned)");
			}
			Console.WriteLine("[host]   " + player.name + " on " + (player.controller != null ? player.controller.name : "no controller") + ": " + hero + ", wears hat " + player.currentHat);
		}
		printHatOverlays();
		LevelCreator creator = GameHost.currentLevel != null ? GameHost.currentLevel.GetComponent<LevelCreator>() : null;
		if (creator != null) {
			UserGeneratedLevel level = creator.GetComponent<UserGeneratedLevel>();
			LevelSizeCursor size = creator.levelSizeCursor;
			Console.WriteLine("[host]   level creator: " + level.levelWidth + " x " + level.levelHeight + " tiles, cursor at " + pixels(creator.cursor.screenPositon)
				+ ", borders: left " + border(creator, size.leftBorder) + ", right " + border(creator, size.rightBorder)
				+ ", bottom " + border(creator, size.bottomBorder) + ", top " + border(creator, size.topBorder));
		}
		// What the game's OnGUI wrote on screen in the last frame (the debug overlay).
		foreach (string text in GUI.labels) {
			if (text.Trim().Length > 0) Console.WriteLine("[host]   | " + text.TrimEnd().Replace("\n", "\n[host]   | "));
		}
		foreach (string line in BossScenes.status(GameHost.currentLevel)) Console.WriteLine("[host]   " + line);
	}

	/// <summary>
	/// The hat overlays on screen: the collected hat's popup and a portal ball's hat counts.
	/// </summary>
	private static void printHatOverlays()
	{
		HatCollectedOverlay collected = GameHost.gameGUI.hatCollectedOverlay;
		// The popup counts as shown while its x scale is above 0.
		if (collected.popup.transform.localScale.x > 0f) Console.WriteLine("[host]   hat collected: hat " + collected.hatIcon.spriteId);
		foreach (NumHatsCollectedOverlay count in UnityEngine.Object.FindObjectsOfType<NumHatsCollectedOverlay>()) {
			Console.WriteLine("[host]   hats collected by " + count.userNameTextMesh.text + ": " + count.numCollectedTextMesh.text);
		}
	}

	/// <summary>
	/// Where a border of the level creator's size outline shows on screen, in pixels.
	/// </summary>
	private static string border(LevelCreator creator, LevelSizeBorder border)
	{
		return pixels(creator.guiCam.WorldToScreenPoint(border.transform.position));
	}

	private static string pixels(Vector2 position)
	{
		return "(" + Mathf.RoundToInt(position.x) + ", " + Mathf.RoundToInt(position.y) + ")";
	}

	/// <summary>
	/// --convert: reads an old (Flash) level layout, a JSON 2D array of tile codes whose first row is
	/// the top, converts it as the editor's TerrainConverter does with every tile set on, and prints
	/// the terrain's tiles, top row first.
	/// </summary>
	private static int convert(string file)
	{
		if (!File.Exists(file)) {
			Console.Error.WriteLine("No layout file " + file + "\n" + USAGE);
			return 2;
		}
		TerrainConverter converter = new GameObject("Terrain").AddComponent<TerrainConverter>();
		converter.flashLevelData = File.ReadAllText(file);
		converter.usePrimaryTiles = converter.useSecondaryTiles = converter.useConcreteTiles = converter.useWaterTiles = true;
		converter.Convert();
		TerrainGenerator terrain = converter.GetComponent<TerrainGenerator>();
		Console.WriteLine("[host] " + file + ": " + terrain.width + " x " + terrain.height + " tiles, top row first (0 Empty, 1 Full, 2 TopSlopeUp, 3 TopSlopeDown, 4 BottomSlopeDown, 5 BottomSlopeUp):");
		// Tile rows are read from height - 1 down, so the top row prints first, as in the layout
		// file.
		for (int y = terrain.height - 1; y >= 0; y--) {
			StringBuilder row = new StringBuilder();
			// One digit a tile, which holds for the shape values 0 to 5 in the legend.
			for (int x = 0; x < terrain.width; x++) row.Append((int)terrain.GetTile(x, y).shape);
			Console.WriteLine(row);
		}
		return 0;
	}
}
