/*
 * Builds the game's persistent HUD and menus: Awake instantiates each assigned prefab at
 * targetTransform's position, renames it, hands several of them the GUI camera, and marks each
 * with DontDestroyOnLoad so it survives scene loads, then calls Reset. Each Update shows player
 * indicators on the OSD only when more than one controller is connected and at least one player
 * has joined, and moves menuCursor to the mouse's world position, raising
 * onMenuCursorPositionChanged when it moves. The Action button, hooked in Start once GameManager's
 * controls are available, raises onMenuCursorClick with the cursor position.
 */
using System;
using UnityEngine;

// Main HUD class that tracks all the GUI elements in the game.
public class GameGUI : MonoBehaviour
{
    /// <summary>
    /// Prepended to the instance's type name, e.g. "GameGUI" plus PauseMenu gives a name ending in
    /// "PauseMenu".
    /// </summary>
    public const string GAMEGUI_PREFIX = "GameGUI";

    /// <summary>
    /// Inspector-assigned prefabs. Awake skips a null prefab, but Reset and Update call into the
    /// pause menu, OSD, system menu and the overlays and indicators without null checks, so those
    /// must be assigned; the options, hats, user-generated-level and rate-level menus may be left
    /// empty.
    /// </summary>
    public PauseMenu pauseMenuPrefab;
    public OptionsMenu optionsMenuPrefab;
    public HatsMenu hatsMenuPrefab;
    public UserGeneratedLevelsMainMenu userGeneratedLevelsMainMenuPrefab;
    public UserGeneratedLevelsMenu userGeneratedLevelsMenuPrefab;
    public RateLevelMenu rateLevelMenuPrefab;
    public GameGUIOSD gameGUIOSDPrefab;
    public GameGUISystemMenu gameGUISystemMenuPrefab;
    public PlayerIndicatorsOverlay playerIndicatorsOverlayPrefab;
    public PlayerCrossHairsOverlay playerCrossHairsOverlayPrefab;
    public SkipVideoIndicator skipVideoIndicatorPrefab;
    public ControlsIndicators controlsIndicatorsPrefab;
    public LoadIcon loadIconPrefab;
    public HatCollectedOverlay hatCollectedOverlayPrefab;
    public GameInterruptedOverlay gameInterruptedOverlayPrefab;
    /// <summary>
    /// An existing scene object, not instantiated; Update moves it to follow the mouse.
    /// </summary>
    public GameObject menuCursor;

    /// <summary>
    /// Instances created in Awake; the read-only getters expose them to other code and stay null
    /// for skipped prefabs.
    /// </summary>
    private PauseMenu _pauseMenu;
    public PauseMenu pauseMenu { get { return _pauseMenu; } }

    private OptionsMenu _optionsMenu;
    public OptionsMenu optionsMenu { get { return _optionsMenu; } }

    private HatsMenu _hatsMenu;
    public HatsMenu hatsMenu { get { return _hatsMenu; } }

    private UserGeneratedLevelsMainMenu _userGeneratedLevelsMainMenu;
    public UserGeneratedLevelsMainMenu userGeneratedLevelsMainMenu { get { return _userGeneratedLevelsMainMenu; } }

    private UserGeneratedLevelsMenu _userGeneratedLevelsMenu;
    public UserGeneratedLevelsMenu userGeneratedLevelsMenu { get { return _userGeneratedLevelsMenu; } }

    private RateLevelMenu _rateLevelMenu;
    public RateLevelMenu rateLevelMenu { get { return _rateLevelMenu; } }

    private GameGUIOSD _gameGUIOSD;
    public GameGUIOSD OSD { get { return _gameGUIOSD; } }

    private GameGUISystemMenu _gameGUISystemMenu;
    public GameGUISystemMenu systemMenu { get { return _gameGUISystemMenu; } }

    private PlayerIndicatorsOverlay _playerIndicatorsOverlay;
    public PlayerIndicatorsOverlay playerIndicatorsOverlay { get { return _playerIndicatorsOverlay; } }

    private PlayerCrossHairsOverlay _playerCrossHairsOverlay;
    public PlayerCrossHairsOverlay playerCrossHairsOverlay { get { return _playerCrossHairsOverlay; } }

    private SkipVideoIndicator _skipVideoIndicator;
    public SkipVideoIndicator skipVideoIndicator { get { return _skipVideoIndicator; } }

    private ControlsIndicators _controlsIndicators;
    public ControlsIndicators controlsIndicators { get { return _controlsIndicators; } }

    private LoadIcon _loadIcon;
    public LoadIcon loadIcon { get { return _loadIcon; } }

    private HatCollectedOverlay _hatCollectedOverlay;
    public HatCollectedOverlay hatCollectedOverlay { get { return _hatCollectedOverlay; } }

    private GameInterruptedOverlay _gameInterruptedOverlay;
    public GameInterruptedOverlay gameInterruptedOverlay { get { return _gameInterruptedOverlay; } }

    /// <summary>
    /// Every instance is placed at targetTransform's position; camera is handed to the OSD and
    /// overlays and also converts the mouse's screen position to world space.
    /// </summary>
    public Transform targetTransform;
    public Camera camera;

    private GameManager _gameManager;
    private PlayerManager _playerManager;
    private ControllerManager _controllerManager;
    private Controls _controls;

    /// <summary>
    /// Raised with the cursor's world-space X and Y, not screen coordinates.
    /// </summary>
    public delegate void MenuCursorClick(Controller controller, Vector2 position);
    public MenuCursorClick onMenuCursorClick;

    public delegate void MenuCursorPostionChanged(Vector2 position);
    public MenuCursorPostionChanged onMenuCursorPositionChanged;
    
    public Controls controls { get { return _controls; } }

    /// <summary>
    /// Manager references are cached here; controls are read later in Start.
    /// </summary>
    void Awake()
    {
        _gameManager = ObjectPool.gameManager;
        _playerManager = ObjectPool.playerManager;
        _controllerManager = ObjectPool.controllerManager;

        if (pauseMenuPrefab != null)
        {
            _pauseMenu = GameObject.Instantiate(pauseMenuPrefab) as PauseMenu;
            _pauseMenu.transform.position = targetTransform.position;
            _pauseMenu.gameObject.name = GAMEGUI_PREFIX + _pauseMenu.GetType();
            GameObject.DontDestroyOnLoad(_pauseMenu);
        }

        if (optionsMenuPrefab != null)
        {
            _optionsMenu = GameObject.Instantiate(optionsMenuPrefab) as OptionsMenu;
            _optionsMenu.transform.position = targetTransform.position;
            _optionsMenu.gameObject.name = GAMEGUI_PREFIX + _optionsMenu.GetType();
            GameObject.DontDestroyOnLoad(_optionsMenu);
        }

        if (hatsMenuPrefab != null)
        {
            _hatsMenu = GameObject.Instantiate(hatsMenuPrefab) as HatsMenu;
            _hatsMenu.transform.position = targetTransform.position;
            _hatsMenu.gameObject.name = GAMEGUI_PREFIX + _hatsMenu.GetType();
            GameObject.DontDestroyOnLoad(_hatsMenu);
        }


        if (userGeneratedLevelsMainMenuPrefab != null)
        {
            _userGeneratedLevelsMainMenu = GameObject.Instantiate(userGeneratedLevelsMainMenuPrefab) as UserGeneratedLevelsMainMenu;
            _userGeneratedLevelsMainMenu.transform.position = targetTransform.position;
            // Setting a component's name renames its GameObject, so this matches the
            // gameObject.name form used elsewhere.
            _userGeneratedLevelsMainMenu.name = GAMEGUI_PREFIX + _userGeneratedLevelsMainMenu.GetType();
            GameObject.DontDestroyOnLoad(_userGeneratedLevelsMainMenu);
        }

        if (userGeneratedLevelsMenuPrefab != null)
        {
            _userGeneratedLevelsMenu = GameObject.Instantiate(userGeneratedLevelsMenuPrefab) as UserGeneratedLevelsMenu;
            _userGeneratedLevelsMenu.transform.position = targetTransform.position;
            _userGeneratedLevelsMenu.name = GAMEGUI_PREFIX + _userGeneratedLevelsMenu.GetType();
            GameObject.DontDestroyOnLoad(_userGeneratedLevelsMenu);
        }
        
        
        if (rateLevelMenuPrefab != null)
        {
            _rateLevelMenu = GameObject.Instantiate(rateLevelMenuPrefab) as RateLevelMenu;
            _rateLevelMenu.transform.position = targetTransform.position;
            _rateLevelMenu.name = GAMEGUI_PREFIX + _rateLevelMenu.GetType();
            GameObject.DontDestroyOnLoad(_rateLevelMenu);
        }

        if (gameGUIOSDPrefab != null)
        {
            _gameGUIOSD = GameObject.Instantiate(gameGUIOSDPrefab) as GameGUIOSD;
            _gameGUIOSD.transform.position = targetTransform.position;
            // The OSD and system menu are named by type alone, without GAMEGUI_PREFIX.
            _gameGUIOSD.gameObject.name = _gameGUIOSD.GetType().ToString();
            _gameGUIOSD.camera = camera;
            GameObject.DontDestroyOnLoad(_gameGUIOSD);
        }

        if (gameGUISystemMenuPrefab != null)
        {
            _gameGUISystemMenu = GameObject.Instantiate(gameGUISystemMenuPrefab) as GameGUISystemMenu;
            _gameGUISystemMenu.transform.position = targetTransform.position;
            _gameGUISystemMenu.gameObject.name = _gameGUISystemMenu.GetType().ToString();
            GameObject.DontDestroyOnLoad(_gameGUISystemMenu);
        }

        if (playerIndicatorsOverlayPrefab != null)
        {
            _playerIndicatorsOverlay = GameObject.Instantiate(playerIndicatorsOverlayPrefab) as PlayerIndicatorsOverlay;
            _playerIndicatorsOverlay.transform.position = targetTransform.position;
            _playerIndicatorsOverlay.gameObject.name = GAMEGUI_PREFIX + _playerIndicatorsOverlay.GetType();
            _playerIndicatorsOverlay.camera = camera;
            GameObject.DontDestroyOnLoad(_playerIndicatorsOverlay);
        }
        
        if (playerCrossHairsOverlayPrefab != null)
        {
            _playerCrossHairsOverlay = GameObject.Instantiate(playerCrossHairsOverlayPrefab) as PlayerCrossHairsOverlay;
            _playerCrossHairsOverlay.transform.position = targetTransform.position;
            _playerCrossHairsOverlay.camera = camera;
            _playerCrossHairsOverlay.gameObject.name = GAMEGUI_PREFIX + _playerCrossHairsOverlay.GetType();
            GameObject.DontDestroyOnLoad(_playerCrossHairsOverlay);
        }
        
        if (skipVideoIndicatorPrefab != null)
        {
            _skipVideoIndicator = GameObject.Instantiate(skipVideoIndicatorPrefab) as SkipVideoIndicator;
            _skipVideoIndicator.transform.position = targetTransform.position;
            _skipVideoIndicator.camera = camera;
            _skipVideoIndicator.gameObject.name = GAMEGUI_PREFIX + _skipVideoIndicator.GetType();
            GameObject.DontDestroyOnLoad(_skipVideoIndicator);
        }
        
        if (controlsIndicatorsPrefab != null)
        {
            _controlsIndicators = GameObject.Instantiate(controlsIndicatorsPrefab) as ControlsIndicators;
            _controlsIndicators.transform.position = targetTransform.position;
            _controlsIndicators.camera = camera;
            _controlsIndicators.gameObject.name = GAMEGUI_PREFIX + _controlsIndicators.GetType();
            GameObject.DontDestroyOnLoad(_controlsIndicators);
        }
        
        if (loadIconPrefab != null)
        {
            _loadIcon = GameObject.Instantiate(loadIconPrefab) as LoadIcon;
            _loadIcon.transform.position = targetTransform.position;
            _loadIcon.gameObject.name = GAMEGUI_PREFIX + _loadIcon.GetType();
            // For LoadIcon this setter points every child tk2dCameraAnchor at the GUI camera.
            _loadIcon.camera = camera;
            GameObject.DontDestroyOnLoad(_loadIcon);
        }
        
        if (hatCollectedOverlayPrefab != null)
        {
            _hatCollectedOverlay = GameObject.Instantiate(hatCollectedOverlayPrefab) as HatCollectedOverlay;
            _hatCollectedOverlay.transform.position = targetTransform.position;
            _hatCollectedOverlay.gameObject.name = GAMEGUI_PREFIX + _hatCollectedOverlay.GetType();
            _hatCollectedOverlay.camera = camera;
            GameObject.DontDestroyOnLoad(_hatCollectedOverlay);
        }

        if (gameInterruptedOverlayPrefab != null)
        {
            _gameInterruptedOverlay = GameObject.Instantiate(gameInterruptedOverlayPrefab) as GameInterruptedOverlay;
            _gameInterruptedOverlay.transform.position = targetTransform.position;
            _gameInterruptedOverlay.gameObject.name = GAMEGUI_PREFIX + _gameInterruptedOverlay.GetType();
            _gameInterruptedOverlay.camera = camera;
            GameObject.DontDestroyOnLoad(_gameInterruptedOverlay);
        }
        
			
        // Runs after every instance exists, since it calls into most of them.
        Reset();
    }

    void Start()
    {
        // Read in Start, after all Awake calls in the scene have run.
        _controls = _gameManager.controls;
        _controls.onButtonDown[(int)Control.Action] += handleOnMenuMouseClick;
    }

    void Update()
    {
        // Indicators only matter when several controllers could belong to different players.
        if (_controllerManager.connnectedControllers > 1 && _playerManager.joinedPlayers.Count > 0)
        {
            OSD.ShowPlayerIndication();
        } else
        {
            OSD.HidePlayerIndication();
        }


        // Only X and Y are compared; the cursor keeps its own z, so its draw depth never changes.
        // Unity's Vector2 equality tolerates tiny differences, so sub-epsilon jitter raises no
        // event.
        Vector3 mouseWorld = camera.ScreenToWorldPoint(_controls.mousePosition);
        if ((Vector2)mouseWorld != (Vector2)menuCursor.transform.position)
        {
            menuCursor.transform.position = new Vector3(mouseWorld.x, mouseWorld.y, menuCursor.transform.position.z);
            if (onMenuCursorPositionChanged != null) onMenuCursorPositionChanged((Vector2)menuCursor.transform.position);
        }
    }

    /// <summary>
    /// Reports the position Update last placed the cursor at, not a fresh mouse reading.
    /// </summary>
    void handleOnMenuMouseClick(Controller controller)
    {
        if (onMenuCursorClick != null) onMenuCursorClick(controller, (Vector2)menuCursor.transform.position);
    }

    /// <summary>
    /// Called at the end of Awake and open to other code; hides the pause menu and resets each
    /// overlay and indicator.
    /// </summary>
    public void Reset()
    {
        _pauseMenu.Hide(false, true);

        _gameGUIOSD.Reset();
        _gameGUISystemMenu.Reset();
        _playerIndicatorsOverlay.Reset();
        _playerCrossHairsOverlay.Reset();
        _skipVideoIndicator.Reset();
        _controlsIndicators.Reset();
        _loadIcon.Reset();
        _hatCollectedOverlay.Reset();
        _gameInterruptedOverlay.Reset();
    }
}
