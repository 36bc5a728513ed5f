/*
 * Shows an in-game debug overlay whose page is picked by two controller buttons. The buttons step
 * a DebugState value up or down through the enum, wrapping at both ends. updateDebugState turns
 * the component off on the None page, which stops Update and OnGUI. While the overlay is on,
 * Update samples frame timing into FPS and min–max frame-time text. OnGUI fills one shared
 * SafeStringBuilder twice per call, first for a right-aligned header and then for the current
 * page's body, and draws each as white text over a black copy offset by half a pixel. Other code
 * feeds the Log and VarLog pages through Log, ClearLog and LogVariable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// RequireComponent makes Unity add Controls and SceneManager next to this component, so the
/// GetComponent&lt;Controls&gt; call in Awake finds one. The scene manager reference itself comes
/// from ObjectPool.
/// </summary>
[RequireComponent(typeof(Controls))]
[RequireComponent(typeof(SceneManager))]
public class DebugOverlay : MonoBehaviour 
{
	/// <summary>
	/// Drawn as a square in the bottom-right corner, with a side of 7% of the screen width.
	/// </summary>
	public Texture renderTexture;
	/// <summary>
	/// Drawn over the full screen before any text, so the text lands on top of it.
	/// </summary>
	public Texture tvOverscanTexture;
	/// <summary>
	/// Seconds between refreshes of the FPS text. Start and every refresh reload _fpsTimeleft from
	/// it.
	/// </summary>
	public float fpsUpdateInterval = 0.5f;

	/// <summary>
	/// Declaration order is the cycling order. updateDebugState derives the count from the enum's
	/// names, so a new member joins the cycle without other changes. None sits at index 0, so
	/// wrapping past either end passes through the off state.
	/// </summary>
	enum DebugState
	{
		None,
		/// <summary>
		/// No body branch in OnGUI checks for Stats, so this page shows only the header.
		/// </summary>
		Stats,
		Levels,
		Controls,
		ControllerInput,
		Materials,
		MaterialLeaks,
		Textures,
		Controllers,
		Log,
		VarLog,
		ObjectPool,
		Progress,
		AlienFX,
	}

	/// <summary>
	/// Passed to the SafeStringBuilder constructor in Awake.
	/// </summary>
	const int MAX_STRING_SIZE = 65536;

	/// <summary>
	/// The sum of per-frame FPS samples over the current interval, divided by _fpsFrames when the
	/// interval ends.
	/// </summary>
	float _fpsAccum;
	int _fpsFrames;
	float _fpsTimeleft;
	string _fpsText;
	/// <summary>
	/// Grows in Update whenever the overlay is on, whichever page is shown. The material and
	/// texture pages rebuild their cached text only after it passes 2.5 seconds.
	/// </summary>
	float _objectCountTimer;
	/// <summary>
	/// Cached result of the last material or texture scan. It is reset to a wait message on every
	/// page change.
	/// </summary>
	string _objectCountString = string.Empty;
	float _previousTime;
	string _timePerFrameText;
	/// <summary>
	/// Holds at most the last 50 frame intervals in seconds; the oldest is dropped first.
	/// </summary>
	List<float> _timesPerFrame = new List<float>();

	SceneManager _sceneManager;
	PlayerManager _playerManager;
	ControllerManager _controllerManager;
	Controls _controls;

	Dictionary<string, string> _logVariables = new Dictionary<string, string>();
	Texture2D _texture;

	DebugState _debugState;
	SafeStringBuilder _debugText;
	Logger _debugLogger = null;
	GUIStyle _guiStyleUR;
	GUIStyle _guiStyleURShadow;
	GUIStyle _guiStyleUL;
	GUIStyle _guiStyleULShadow;
	
	void Awake()
	{
		_sceneManager = ObjectPool.sceneManager;
		_playerManager = ObjectPool.playerManager;
		_controllerManager = ObjectPool.controllerManager;

		_controls = GetComponent<Controls>();
		_controls.onButtonDown[(int)Controls.Button.DebugStateUp] += new Controls.ButtonEventDelegate(handleButtonDebugOverlayUp);
		_controls.onButtonDown[(int)Controls.Button.DebugStateDown] += new Controls.ButtonEventDelegate(handleButtonDebugOverlayDown);

		// Debug builds open on the log page. Other builds start at None, and the updateDebugState
		// call in Start then disables the component.
		_debugState = Debug.isDebugBuild ? DebugState.Log : DebugState.None;

		_debugText = new SafeStringBuilder (MAX_STRING_SIZE);

		_guiStyleUR = new GUIStyle();
		_guiStyleUR.alignment = TextAnchor.UpperRight;
		_guiStyleUR.normal.textColor = Color.white;
		_guiStyleUR.fontSize = 14;
		_guiStyleUR.fontStyle = FontStyle.Bold;
		_guiStyleUR.wordWrap = true;

		// The shadow and left-aligned styles are copied from the white style and change one
		// property each. The shadow text therefore wraps and lines up exactly like the text drawn
		// over it.
		_guiStyleURShadow = new GUIStyle(_guiStyleUR);
		_guiStyleURShadow.normal.textColor = Color.black;

		_guiStyleUL = new GUIStyle(_guiStyleUR);
		_guiStyleUL.alignment = TextAnchor.UpperLeft;

		_guiStyleULShadow = new GUIStyle(_guiStyleUL);
		_guiStyleULShadow.normal.textColor = Color.black;
	}
	
	void Start() 
	{
		_fpsTimeleft = fpsUpdateInterval;
		updateDebugState();
	}
	
	void Update()
	{	
		if (_debugState != DebugState.None)
		{
			_objectCountTimer += Time.deltaTime;
			
			// this will keep our fsp up to date
			_fpsTimeleft -= Time.deltaTime;
			// Each frame adds timeScale/deltaTime. For example, 30 frames at a deltaTime of 1/60
			// with timeScale 1 add up to 1800, and 1800/30 gives 60 FPS.
			_fpsAccum += (Time.timeScale/Time.deltaTime);
			_fpsFrames++;
			
			// The interval since the previous active frame, measured on the level-load clock.
			_timesPerFrame.Add(Time.timeSinceLevelLoad - _previousTime);
			if (_timesPerFrame.Count > 50)
			{
				_timesPerFrame.RemoveAt(0);
			}
			
			float[] array = _timesPerFrame.ToArray();
			// Shows the fastest and slowest of the kept intervals in whole milliseconds. For
			// example, samples of 0.016 and 0.033 give "16 - 33ms".
			_timePerFrameText = Mathf.Round(Mathf.Min(array) * 1000.0f) + " - " + Mathf.Round(Mathf.Max(array) * 1000.0f) + "ms";

			// At the end of each interval the average is formatted, and the interval and
			// accumulators restart.
			if (_fpsTimeleft <= 0.0) 
			{
				// display two fractional digits (f2 format)
				float fps = _fpsAccum / _fpsFrames;
				_fpsText = System.String.Format("{0:f2} FPS", fps);
				_fpsTimeleft = fpsUpdateInterval;
				_fpsAccum = 0.0f;
				_fpsFrames = 0;
			}
			
			_previousTime = Time.timeSinceLevelLoad;
		}
	}

	/// <summary>
	/// Formats one run of hat numbers with a trailing comma. A single number gives "5,", a span
	/// gives "1-3,", and a start above the end gives an empty string.
	/// </summary>
	string printRange(int rangeStart, int rangeEnd)
	{
		if (rangeStart == rangeEnd)
		{
			return rangeStart + ",";
		}
		else if (rangeStart < rangeEnd)
		{
			return rangeStart + "-" + rangeEnd + ",";
		}

		return string.Empty;
	}

	void OnGUI()
	{
		if (_debugState != DebugState.None)
		{
			// A depth of 0 orders this overlay's GUI relative to other OnGUI scripts' depths.
			GUI.depth = 0;
			
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), tvOverscanTexture);
			
			// The shadow rectangle is shifted half a pixel right and down, so the black copy drawn
			// first shows as an outline around the white text.
			Rect rectTopLeftGlow = new Rect(5 + 0.5f, 5 + 0.5f, (Screen.width - 10) + 0.5f, 40 + 0.5f);
			Rect rectTopLeft = new Rect(5, 5, Screen.width - 10, 40);

			_debugText.Clear();
			// The header shows the level, the pool counts and the timing text. It is skipped on
			// the material and texture pages, which use the full area for their lists.
			if (_debugState != DebugState.None && _debugState != DebugState.Materials
				&& _debugState != DebugState.MaterialLeaks && _debugState != DebugState.Textures)
			{
				_debugText.Append(_sceneManager.GetCurrentLevelIndex());
				_debugText.Append(" - ");
				_debugText.Append(_sceneManager.GetCurrentLevelName());
				_debugText.AppendLine();
			
				_debugText.Append("Objectpool: ");
				_debugText.Append(ObjectPool.Count);
				_debugText.Append("/");
				_debugText.Append(ObjectPool.Stats["instantiated"]);
				_debugText.AppendLine();

				_debugText.Append(_fpsText);
				_debugText.AppendLine();
			
				_debugText.Append(_timePerFrameText);
				_debugText.AppendLine();
			}
			
			GUI.Label(rectTopLeftGlow, _debugText.ToString(), _guiStyleURShadow);
			GUI.Label(rectTopLeft, _debugText.ToString(), _guiStyleUR);
			
			// The builder is reused for the body, so it must be emptied after the header labels
			// are drawn.
			_debugText.Clear();
			if (_debugState == DebugState.Levels)
			{
				_debugText.Append("Load speed: " + _sceneManager.totalLoadSpeed + " (total) / " + _sceneManager.numInitializingLevelLoaders.ToString());
				_debugText.AppendLine();
				_debugText.AppendLine();
				
				if (_sceneManager.currentLevelLoader)
				{
					_debugText.Append("Current level loader: " + _sceneManager.currentLevelLoader.gameObject.name.Replace("...", TextLap.DotDotDot));
				}
				else
				{
					_debugText.Append("(no current level loader)");
				}
				
				_debugText.AppendLine();
				_debugText.AppendLine();
				
				// A loader's load speed is printed only while it is still initializing.
				foreach (LevelLoader levelLoader in _sceneManager.levelLoaders.Values)
				{
					_debugText.Append("Level loader: " + levelLoader.gameObject.name.Replace("...", TextLap.DotDotDot));
					if (levelLoader.isInitializing)
					{
						_debugText.Append(" load speed: " + levelLoader.loadSpeed);
					}
					_debugText.AppendLine();
				}
				
				_debugText.AppendLine();
				_debugText.Append("Cumulative activated level count: ");
				_debugText.Append(_sceneManager.numActivatedLevels);
				_debugText.AppendLine();
				_debugText.AppendLine();
			}
			if (_debugState == DebugState.Controls)
			{
				_debugText.AppendLine();
				_debugText.AppendLine();
				_debugText.AppendLine();
				_debugText.AppendLine();
				_debugText.Append("Cheating controls:");
				_debugText.AppendLine();
				_debugText.AppendLine();
				_debugText.Append("Cheat move\t\t\t( X + Y + Left-stick )");
				_debugText.AppendLine();
				_debugText.Append("Next level\t\t\t\t( X + Y + D-pad-right )");
				_debugText.AppendLine();
				_debugText.Append("Prev level\t\t\t\t( X + Y + D-pad-left )");
				_debugText.AppendLine();
				_debugText.AppendLine();
				_debugText.AppendLine();
				_debugText.Append("Debugging controls:");
				_debugText.AppendLine();
				_debugText.AppendLine();
				_debugText.Append("Clear log\t\t\t\t\t( X + Y + Start )");
				_debugText.AppendLine();
				_debugText.Append("Debug state up\t\t( X + Y + A + D-pad-up )");
				_debugText.AppendLine();
				_debugText.Append("Debug state down\t( X + Y + A + D-pad-down )");
				_debugText.AppendLine();
				_debugText.Append("Turbo load\t\t\t\t( X + Y + A + D-pad-left ): ");
				_debugText.Append(_sceneManager.turboLoadEnabled);
				_debugText.AppendLine();
				_debugText.Append("Preload levels\t\t( X + Y + A + D-pad-right): ");
				_debugText.Append(_sceneManager.preloadLevelsEnabled);
				_debugText.AppendLine();
				_debugText.Append("Auto scene load\t( X + Y + A + B + D-pad-right ): ");
				_debugText.Append(_sceneManager.autoNextSceneEnabled);
				_debugText.AppendLine();
				_debugText.Append("Suicide\t\t\t\t\t( X + Y + A + B + Back )");
				_debugText.AppendLine();
				_debugText.Append("Kill everything\t\t( X + Y + A + B + Start )");
				_debugText.AppendLine();
				_debugText.Append("Progress wipe\t\t( X + Y + A + B + Left-bumper )");
				_debugText.AppendLine();
				_debugText.Append("Progress unlock\t( X + Y + A + B + Right-bumper )");
				_debugText.AppendLine();
				_debugText.Append("Zoom in\t\t\t\t\t( X + Y + B + Left-trigger )");
				_debugText.AppendLine();
				_debugText.Append("Zoom out\t\t\t\t( X + Y + B + Left-bumper )");
				_debugText.AppendLine();
				_debugText.Append("Rotate 0\t\t\t\t\t( X + Y + B + D-pad-up )");
				_debugText.AppendLine();
				_debugText.Append("Rotate 90\t\t\t\t( X + Y + B + D-pad-right )");
				_debugText.AppendLine();
				_debugText.Append("Rotate 180\t\t\t\t( X + Y + B + D-pad-down )");
				_debugText.AppendLine();
				_debugText.Append("Rotate 270\t\t\t\t( X + Y + B + D-pad-left )");
				_debugText.AppendLine();
			}
			if (_debugState == DebugState.Materials || _debugState == DebugState.MaterialLeaks || _debugState == DebugState.Textures)
			{
				// Updating counts on an interval
				if (_objectCountTimer > 2.5f)
				{
					_objectCountTimer = 0.0f;
					_objectCountString = string.Empty;
					
					if (_debugState == DebugState.Materials || _debugState == DebugState.MaterialLeaks)
					{
						Material[] materials = (Material[])Resources.FindObjectsOfTypeAll(typeof(Material));
						
						if (_debugState == DebugState.MaterialLeaks)
						{
							_objectCountString += "Possible material leaks:\n";
						}
						else
						{
							_objectCountString += "Materials (" + materials.Length + "):\n";
						}
						
						// Groups materials by their ToString text, so identical names are counted
						// together.
						Dictionary<string, int> materialCounts = new Dictionary<string, int>();
						
						for (int i = 0; i < materials.Length - 1; ++i)
						{
							string materialName = materials[i].ToString();
							
							if (materialCounts.ContainsKey(materialName))
							{
								materialCounts[materialName]++;
							}
							else
							{
								materialCounts.Add(materialName, 1);
							}
						}
						
						foreach(KeyValuePair<string, int> pair in materialCounts)
						{
							// Names seen more than once are listed first, then the single ones
							// after a line break. The leak page keeps only names that contain
							// "(Instance)".
							if (pair.Value > 1 && (_debugState == DebugState.Materials || (pair.Key.Contains("(Instance)"))))
							{
								// Spaces inside an entry become non-breaking spaces. The
								// word-wrapping style can then break lines only at the ", "
								// between entries.
								_objectCountString += (pair.Value + " x " + pair.Key).Replace(" ", "\xA0") + ", ";
							}
						}
						
						_objectCountString += "\n";

						foreach(KeyValuePair<string, int> pair in materialCounts)
						{
							if (pair.Value <= 1 && (_debugState == DebugState.Materials || (pair.Key.Contains("(Instance)"))))
							{
								_objectCountString += (pair.Value + " x " + pair.Key).Replace(" ", "\xA0") + ", ";
							}
						}
						
						_objectCountString += "\n\n";
					}
					else if (_debugState == DebugState.Textures)
					{
						Texture[] textures = (Texture[])Resources.FindObjectsOfTypeAll(typeof(Texture));
						
						_objectCountString += "Textures (" + textures.Length + "):\n";
						
						Dictionary<string, int> textureCounts = new Dictionary<string, int>();
						
						for (int i = 0; i < textures.Length - 1; ++i)
						{
							string textureName = textures[i].ToString();
							
							if (textureCounts.ContainsKey(textureName))
							{
								textureCounts[textureName]++;
							}
							else
							{
								textureCounts.Add(textureName, 1);
							}
						}
						
						foreach(KeyValuePair<string, int> pair in textureCounts)
						{
							_objectCountString += (pair.Value + " x " + pair.Key).Replace(" ", "\xA0") + ", ";
						}
					}
				}
				
				_debugText.AppendLine();
				_debugText.Append(_objectCountString);
			}
			
			if (_debugState == DebugState.Controllers)
			{
				_debugText.AppendLine();

				string[] joystickNames = Input.GetJoystickNames();
				
				_debugText.Append("Joysticks: ");
				_debugText.Append(joystickNames.Length);
				_debugText.AppendLine();

				for (int i = 0; i < joystickNames.Length; ++i)
				{
					_debugText.Append(" ");
					_debugText.Append(joystickNames[i]);
					_debugText.AppendLine();
				}
				
				_debugText.AppendLine();
				_debugText.Append("tinyAPI.Controllers: ");
				_debugText.Append(tinyAPI.Controllers.GetNumPluggedCtrlrs());
				_debugText.AppendLine();

				// The tinyAPI controller numbering used here runs from 1 up to and including
				// maxControllers. Only connected slots are listed.
				for (int i = 1; i <= tinyAPI.Controllers.maxControllers; ++i )
				{
					if (tinyAPI.Controllers.GetConnectStatus(i))
					{
						_debugText.Append(i);
						_debugText.Append(": A pressed: ");
						_debugText.Append(tinyAPI.Controllers.GetButton(tinyAPI.Controllers.XboxButton.A, i));
						_debugText.AppendLine();
					}
				}
				
				_debugText.AppendLine();
				_debugText.Append("ControllerManager: ");
				_debugText.AppendLine();
				// The ControllerManager's own array is indexed from 0, so its numbers are one
				// lower than the tinyAPI slots above.
				for (int i = 0; i < _controllerManager.controllers.Length; ++i )
				{
					_debugText.Append(i);
					_debugText.Append(": Signed in: ");
					_debugText.Append(_controllerManager.controllers[i].isSignedIn);
					_debugText.AppendLine();
				}
				
				_debugText.AppendLine();
				for (int i = 0; i < _playerManager.players.Length; ++i )
				{
					Player player = _playerManager.players[i];
					
					_debugText.Append(player.name);
					
					// A player's user name is shown only once the player has joined. The
					// controller name is shown only once they are paired.
					if (player.isJoined)
					{
						_debugText.Append(" (");
						_debugText.Append(player.user.niceName);
						_debugText.Append(")");
					}
					
					_debugText.AppendLine();

					if (player.isPaired)
					{
						_debugText.Append(" ");
						_debugText.Append(player.controller.name);
						_debugText.AppendLine();
					}
					
					_debugText.AppendLine();
				}
			}
			
			if (_debugState == DebugState.ControllerInput)
			{
				for (int i = 1; i <= tinyAPI.Controllers.maxControllers; ++i)
				{
					if (tinyAPI.Controllers.GetConnectStatus(i))
					{
						_debugText.Append("Controller ");
						_debugText.Append(i.ToString());
						_debugText.AppendLine();
						
						_debugText.Append(": Buttons pressed: ");
						// Lists every button and D-pad direction currently held on this
						// controller.
						foreach (tinyAPI.Controllers.XboxButton button in System.Enum.GetValues(typeof(tinyAPI.Controllers.XboxButton)))
						{
							if (tinyAPI.Controllers.GetButton(button, i))
							{
								_debugText.Append(" [" + button.ToString() + "]");
							}
						}

						foreach (tinyAPI.Controllers.XboxDPad dpad in System.Enum.GetValues(typeof(tinyAPI.Controllers.XboxDPad)))
						{
							if (tinyAPI.Controllers.GetDPad(dpad, i))
							{
								_debugText.Append(" [" + dpad.ToString() + "]");
							}
						}
						_debugText.AppendLine();

						_debugText.Append(": Axis: ");
						foreach (tinyAPI.Controllers.XboxAxis axis in System.Enum.GetValues(typeof(tinyAPI.Controllers.XboxAxis)))
						{
							float axisValue = tinyAPI.Controllers.GetAxis(axis, i);
							
							// Axes at exactly zero are left out; the others show three decimals.
							if (axisValue != 0)
							{
								_debugText.Append(" [" + axis.ToString() + "=" + axisValue.ToString("0.000") + "]");
							}
						}
						_debugText.AppendLine();
					}
				}
			}
			
			if (_debugState == DebugState.Log)
			{
				_debugText.AppendLine();
				_debugText.Append("---------");
				_debugText.AppendLine();
				_debugText.Append("DEBUG LOG");
				_debugText.AppendLine();
				_debugText.Append("---------");
				_debugText.AppendLine();
				_debugText.AppendLine();

				// The logger is created on the first Log call, so this page shows only its banner
				// until then.
				if (_debugLogger != null)
				{
					_debugText.Append(_debugLogger.ToString());
				}
			}
			
			if (_debugState == DebugState.VarLog)
			{
				_debugText.AppendLine();
				_debugText.Append("---------");
				_debugText.AppendLine();
				_debugText.Append("VARIABLES LOG");
				_debugText.AppendLine();
				_debugText.Append("---------");
				_debugText.AppendLine();
				_debugText.AppendLine();
				
				foreach (KeyValuePair<string, string> pair in _logVariables)
				{
					_debugText.Append(pair.Key);
					_debugText.Append(" = ");
					_debugText.Append(pair.Value);
					_debugText.AppendLine();
				}
			}
			
			if (_debugState == DebugState.ObjectPool)
			{
				_debugText.AppendLine();
				_debugText.Append("ObjectPool");
				_debugText.AppendLine();
				_debugText.AppendLine();
				// Shows, for each pool key, the queued free count over the instantiated count. A
				// key with no instantiation record shows 0.
				foreach(KeyValuePair<string, Queue> pair in ObjectPool.availableResources)
				{
					int instantiatedCount = 0;
					
					if (ObjectPool.instantiatedStats.ContainsKey(pair.Key))
					{
						instantiatedCount = ObjectPool.instantiatedStats[pair.Key];
					}
					
					_debugText.Append(pair.Key);
					_debugText.Append(": ");
					_debugText.Append(pair.Value.Count);
					_debugText.Append(" / ");
					_debugText.Append(instantiatedCount);
					_debugText.AppendLine();
				}
			}
			
			if (_debugState == DebugState.Progress)
			{
				foreach (Player player in _playerManager.joinedPlayers)
				{
					_debugText.AppendLine();
					_debugText.AppendLine();
					_debugText.Append(player.name);
					_debugText.Append(" (user ");
					_debugText.Append(player.user.id);
					_debugText.Append(") game progress: ");
					// Progress fractions are shown as floored percentages, so 0.456 becomes 45%.
					_debugText.Append(Mathf.Floor(100.0f * player.user.progress.gameProgress));
					_debugText.Append("%");
					_debugText.Append(" (levels: ");
					_debugText.Append(Mathf.Floor(100.0f * player.user.progress.levelsProgress));
					_debugText.Append("%");
					_debugText.Append(" , hats: ");
					_debugText.Append(Mathf.Floor(100.0f * player.user.progress.hatsProgress));
					_debugText.Append("%)");
					_debugText.AppendLine();

					_debugText.Append("totalTimeTravels: ");
					_debugText.Append(player.user.progress.totalTimeTravels);
					_debugText.Append(", totalLivesUsed: ");
					_debugText.Append(player.user.progress.totalLivesUsed);
					_debugText.Append(", totalBeamFuelUsed: ");
					_debugText.Append(Mathf.Round(player.user.progress.totalBeamFuelUsed));
					_debugText.Append(", collectedHats: ");

					// The start is set to the maximum and the end to the minimum, so the pair
					// forms an empty range. While MAX_HAT_NUM is above MIN_HAT_NUM, printRange
					// prints nothing for it. Hat numbers are checked from MIN_HAT_NUM + 1 upward.
					int startRange = HatsManager.MAX_HAT_NUM;
					int endRange = HatsManager.MIN_HAT_NUM;
					
					for (int i = HatsManager.MIN_HAT_NUM + 1; i <= HatsManager.MAX_HAT_NUM; ++i)
					{
						if (player.user.progress.HatCollected(i))
						{
							// A collected hat that follows the current end extends the run. For
							// example, with hats 1, 2, 3 and 5 collected and a minimum of 0, hats
							// 1 to 3 grow one run, and hat 5 reaches the else branch.
							if (i == endRange + 1)
							{
								if (i < startRange)
								{
									startRange = i;
								}

								if (i > endRange)
								{
									endRange = i;
								}
							}
							else
							{
								// print the value of startRange to endRange

								_debugText.Append(printRange(startRange, endRange));
								
								startRange = i;
								endRange = i;
							}
						}
					}

					// print the value of startRange to endRange
					_debugText.Append(printRange(startRange, endRange));

					_debugText.AppendLine();
					
					_debugText.Append(_sceneManager.GetCurrentLevelName());
					_debugText.Append(" completable: ");
					_debugText.Append(_sceneManager.Completable(_sceneManager.GetCurrentLevelName()));
					_debugText.Append(", bonus: ");
					_debugText.Append(_sceneManager.isBonus(_sceneManager.GetCurrentLevelName()));
					_debugText.Append(", completed: ");
					_debugText.Append(player.user.progress.LevelCompleted(_sceneManager.GetCurrentLevelName()));
					_debugText.AppendLine();
					
					string lastWorld = string.Empty;
					// Walks sceneNames by the length of sceneCompletable, so sceneNames needs at
					// least that many entries.
					for (int i = 0; i < _sceneManager.sceneCompletable.Length; ++i)
					{
						if (player.user.progress.LevelCompleted(_sceneManager.sceneNames[i]))
						{
							// The first two characters are taken as the world and characters 3 to
							// 5 as the level. A completed scene name shorter than six characters
							// makes Substring throw.
							string world = _sceneManager.sceneNames[i].Substring(0, 2);
							string level = _sceneManager.sceneNames[i].Substring(3, 3);
							
							// A new "World" line starts whenever the world prefix changes.
							// Consecutive scenes of one world share a line, and a world that comes
							// back later gets a second line.
							if (lastWorld != world)
							{
								lastWorld = world;
								
								_debugText.AppendLine();
								_debugText.Append("World ");
								_debugText.Append(world);
								_debugText.Append(": ");
							}
							
							_debugText.Append(level);
							_debugText.Append(", ");
						}
					}
					
					_debugText.AppendLine();
				}
			}


			if (_debugState == DebugState.AlienFX)
			{
				for (int i = 0; i < ObjectPool.lightManager.fxColors.Length; ++i)
				{
					// A new 1x1 texture is made for each colour on every OnGUI call and assigned
					// to the shared GUI skin's box background for that one box.
					Texture2D texture = new Texture2D( 1, 1 );
					texture.SetPixel(0, 0, ObjectPool.lightManager.fxColors[i]);
					texture.Apply();

					Texture2D previousBackground = GUI.skin.box.normal.background;
					GUI.skin.box.normal.background = texture;
					// Boxes are laid out left to right along the bottom 100 pixels. The width uses
					// integer division, so with 7 colours on a 1920-pixel screen each box is 274
					// wide and the last 2 pixels stay empty.
					GUI.Box(new Rect(Screen.width / ObjectPool.lightManager.fxColors.Length * i, Screen.height - 100, Screen.width / ObjectPool.lightManager.fxColors.Length, 100), GUIContent.none);
					// Restoring the skin's background keeps the colour change from affecting any
					// other box drawn with this skin.
					GUI.skin.box.normal.background = previousBackground;
					Destroy(texture);
				}
			}
			
			// Drawn with the left-aligned styles in the same rectangles as the header, so the body
			// starts at the top left while the header sits at the top right.
			GUI.Label(rectTopLeftGlow, _debugText.ToString(), _guiStyleULShadow);
			GUI.Label(rectTopLeft, _debugText.ToString(), _guiStyleUL);
			
			float minDimension = (0.07f * Screen.width);
			
			GUI.DrawTexture(new Rect(Screen.width  - minDimension, Screen.height - minDimension, minDimension, minDimension), renderTexture);
		}
	}
	
	void handleButtonDebugOverlayUp(Controller controller)
	{
		_debugState++;
		
		updateDebugState();
	}
	
	void handleButtonDebugOverlayDown(Controller controller)
	{
		_debugState--;
		
		updateDebugState();
	}
	
	void updateDebugState()
	{
		// This is the highest valid index: 14 names give 13.
		int debugStateNumber = Enum.GetNames(typeof(DebugState)).Length - 1;
		int index = (int)_debugState;
		
		_objectCountString = "(wait...)";
		
		// Moves the index back into range after a step past either end. For example, stepping down
		// from None gives -1, which becomes 13 (AlienFX), and stepping up from 13 gives 14, which
		// becomes 0.
		while (index < 0)
		{
			index += debugStateNumber + 1;
		}
		
		while (index > debugStateNumber)
		{
			index -= debugStateNumber + 1;
		}
		
		_debugState = (DebugState)index;
		
		// Turning the component off stops Update and OnGUI on the None page. The button handlers
		// stay subscribed in Controls, so the buttons can switch the overlay back on.
		enabled = _debugState == DebugState.None ? false : true;
	}
	
	/// <summary>
	/// Does nothing until the first Log call has created the logger.
	/// </summary>
	public void ClearLog()
	{
		if (_debugLogger != null)
		{
			_debugLogger.Clear();
		}
	}
	
	/// <summary>
	/// Creates the logger on first use, so logging works before the log page is ever opened.
	/// </summary>
	public void Log(string text)
	{
		if (_debugLogger == null)
		{
			_debugLogger = new Logger();
		}

		_debugLogger.Log(text);
	}
	
	/// <summary>
	/// Adds the key or overwrites its value, so each key appears once on the VarLog page.
	/// </summary>
	public void LogVariable(string key, string value)
	{
		if (_logVariables.ContainsKey(key))
		{
			_logVariables[key] = value;
		}
		else
		{
			_logVariables.Add(key, value);
		}
	}
}
