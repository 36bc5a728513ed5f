/*
 * Drives two on-screen text meshes: a single centred prompt for sign-in, controller loss, sign-out
 * and unsaved progress, and a per-slot list showing who is playing and which slots can be joined.
 * A caller requests a prompt through a Show method, which stores the prompt type, its lead-in text
 * and its input-hint flags only when no prompt is up, and clears it with the matching Hide method.
 * Update rebuilds the centred text from that stored state every frame. ShowPlayerIndication is
 * meant to be called repeatedly and does nothing while a prompt is displayed. Both texts take
 * their input hint from makePressMessage.
 */
using System;
using tinyAPI;
using UnityEngine;

public class GameGUIOSD : MonoBehaviour
{
    /// <summary>
    /// Capacity handed to the reusable builder that holds the player list text.
    /// </summary>
    private const Int32 MAX_STRING_SIZE = 1024;

    public tk2dTextMesh midScreenMessage;
    public tk2dTextMesh playerIndication;

    private PauseManager _pauseManager;
    private PlayerManager _playerManager;
    private ControllerManager _controllerManager;

    /// <summary>
    /// Last status written into the list for each player slot, indexed like _playerManager.players;
    /// ShowPlayerIndication compares against it so the text is rebuilt only when something changes.
    /// </summary>
    private PlayerIndicationStatus[] _playerIndicationStatus;
    /// <summary>
    /// User id last shown for each Playing slot, so a different user taking over the same slot also
    /// forces a rebuild.
    /// </summary>
    private UInt64[] _playerIndicationUserIds;
    private SafeStringBuilder _playerIndicationText;

    /// <summary>
    /// At most one centred prompt exists at a time; None means the slot is free for the next Show
    /// call.
    /// </summary>
    private midScreenMessageType _midScreenMessageDisplayed;
    private string _midScreenMessageExtra;
    /// <summary>
    /// Input-hint flags captured by the recovery and unsaved-progress Show methods and passed to
    /// makePressMessage from Update.
    /// </summary>
    private Boolean _midScreenMessageForJoystick;
    private Boolean _midScreenMessageForKeyboard;

    /// <summary>
    /// Write-only: hands the camera to every tk2dCameraAnchor under this object.
    /// </summary>
    public Camera camera
    {
        set
        {
            tk2dCameraAnchor[] tk2dCameraAnchors = GetComponentsInChildren<tk2dCameraAnchor>();
            foreach (tk2dCameraAnchor c in tk2dCameraAnchors)
                c.AnchorCamera = value;
        }
    }

    private void Awake()
    {
        _pauseManager = ObjectPool.pauseManager;
        _playerManager = ObjectPool.playerManager;
        _controllerManager = ObjectPool.controllerManager;

        // Both arrays are indexed by the same player index as _playerManager.players in
        // ShowPlayerIndication, so their length must match the player count read here.
        _playerIndicationStatus = new PlayerIndicationStatus[_playerManager.players.Length];
        _playerIndicationUserIds = new UInt64[_playerManager.players.Length];
        _playerIndicationText = new SafeStringBuilder(MAX_STRING_SIZE);

        Reset();
    }

    private void Update()
    {
        // Prevent overlay from appearing while execution is constrained
        if (_pauseManager.executionState == PauseManager.ExecutionState.Constrained)
            midScreenMessage.text = String.Empty;
        else
        {
            // The prompt type picks the suffix and how the hint is built: sign-in detects free
            // controllers live, controller recovery starts from the stored flags but still lets
            // detection add to them, and sign-out and unsaved progress use the stored flags alone.
            switch (_midScreenMessageDisplayed)
            {
                case midScreenMessageType.InitialSignIn:
                    midScreenMessage.text = _midScreenMessageExtra + makePressMessage() + " to start";
                    break;

                case midScreenMessageType.ControllerRecovery:
                    midScreenMessage.text = _midScreenMessageExtra + makePressMessage(_midScreenMessageForJoystick, _midScreenMessageForKeyboard) + " to continue";
                    break;

                case midScreenMessageType.UserRecovery:
                case midScreenMessageType.ProgressNotSaved:
                    midScreenMessage.text = _midScreenMessageExtra + makePressMessage(_midScreenMessageForJoystick, _midScreenMessageForKeyboard, true) + " to continue";
                    break;

                // None, or any other value, clears the text.
                default:
                    midScreenMessage.text = String.Empty;
                    break;
            }
        }
    }

    /// <summary>
    /// Builds the input hint. Detection only ever turns the passed flags on, never off, so the
    /// arguments act as a minimum.
    /// </summary>
    private String makePressMessage(Boolean joystickAvailable = false, Boolean keyboardAvailable = false, Boolean skipDetection = false)
    {
        // Detection is used during pairing, where controller state is not accurate during mid screen messages
        if (!skipDetection)
        {
            // A controller counts only when it is connected but not yet signed in.
            foreach (Controller c in _controllerManager.controllers)
            {
                if (c.isConnected && !c.isSignedIn)
                {
                    if (c.controllerType == Controller.ControllerType.Joystick)
                        joystickAvailable = true;
                    if (c.controllerType == Controller.ControllerType.KeyboardAndMouse)
                        keyboardAvailable = true;
                }
            }
        }

        // On Xbox One the keyboard hint is always dropped, whatever was passed or detected.
        // Example: with a joystick and a keyboard both free, another host gets the two-device
        // literal ending in Space, while Xbox One gets the literal without Space.
        if (Platform.host == Platform.XboxOne)
            keyboardAvailable = false;
        if (keyboardAvailable)
        {
            if (joystickAvailable)
                return "Press  Â®  or Space";
            else
                return "Press Space";
        }
        else
            return "Press  Â® ";
    }

    /// <summary>
    /// Only clears the prompt type; the stored lead-in text and flags are overwritten by the next
    /// Show call.
    /// </summary>
    public void Reset()
    {
        _midScreenMessageDisplayed = midScreenMessageType.None;
    }

    /// <summary>
    /// Returns false and changes nothing while another prompt is up, so the caller has to try again
    /// later. The sign-in prompt has no lead-in line.
    /// </summary>
    public Boolean ShowInitialSignIn()
    {
        if (_midScreenMessageDisplayed == midScreenMessageType.None)
        {
            _midScreenMessageDisplayed = midScreenMessageType.InitialSignIn;
            _midScreenMessageExtra = String.Empty;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Each Hide method clears only its own prompt type, so hiding the wrong kind does nothing and
    /// cannot remove another caller's prompt.
    /// </summary>
    public void HideInitialSignIn()
    {
        if (_midScreenMessageDisplayed == midScreenMessageType.InitialSignIn)
            _midScreenMessageDisplayed = midScreenMessageType.None;
    }

    public Boolean ShowControllerRecovery(Player player, Boolean detailedMsg = true)
    {
        if (_midScreenMessageDisplayed == midScreenMessageType.None)
        {
            // For a paired player, the player's own controller decides the hint: a joystick gives
            // the joystick hint only, and any other type gives the keyboard hint only. An unpaired
            // player gets the joystick hint, plus the keyboard hint only if a keyboard is present.
            _midScreenMessageForJoystick = player.isPaired ? player.controller.controllerType == Controller.ControllerType.Joystick : true;
            _midScreenMessageForKeyboard = player.isPaired ? player.controller.controllerType != Controller.ControllerType.Joystick : _controllerManager.hasKeyboard;
            _midScreenMessageDisplayed = midScreenMessageType.ControllerRecovery;
            // With detailedMsg false the player-name line is dropped and only the hint is shown.
            _midScreenMessageExtra = detailedMsg ? player.niceName + " lost controller!\n" : String.Empty;
            return true;
        }

        return false;
    }

    public void HideControllerRecovery()
    {
        if (_midScreenMessageDisplayed == midScreenMessageType.ControllerRecovery)
            _midScreenMessageDisplayed = midScreenMessageType.None;
    }

    public Boolean ShowUserRecovery(Player player, Boolean detailedMsg = true)
    {
        if (_midScreenMessageDisplayed == midScreenMessageType.None)
        {
            // Same mapping as controller recovery, except that an unpaired player gets both hints
            // whether or not a keyboard is present.
            _midScreenMessageForJoystick = player.isPaired ? player.controller.controllerType == Controller.ControllerType.Joystick : true;
            _midScreenMessageForKeyboard = player.isPaired ? player.controller.controllerType != Controller.ControllerType.Joystick : true;
            _midScreenMessageDisplayed = midScreenMessageType.UserRecovery;
            _midScreenMessageExtra = detailedMsg ? player.niceName + " signed out!\n" : String.Empty;
            return true;
        }

        return false;
    }

    public void HideUserRecovery()
    {
        if (_midScreenMessageDisplayed == midScreenMessageType.UserRecovery)
            _midScreenMessageDisplayed = midScreenMessageType.None;
    }

    public Boolean ShowProgressNotSaved(Player player, Boolean error = false)
    {
        if (_midScreenMessageDisplayed == midScreenMessageType.None)
        {
            _midScreenMessageForJoystick = player.isPaired ? player.controller.controllerType == Controller.ControllerType.Joystick : true;
            _midScreenMessageForKeyboard = player.isPaired ? player.controller.controllerType != Controller.ControllerType.Joystick : true;
            _midScreenMessageDisplayed = midScreenMessageType.ProgressNotSaved;
            // error picks the wording. Both forms name the player and end in a newline so that the
            // hint sits on its own line.
            if (error)
                _midScreenMessageExtra = "Error saving progress for " + player.niceName + "!\n";
            else
                _midScreenMessageExtra = "Progress will not be saved for " + player.niceName + "!\n";
            return true;
        }

        return false;
    }

    public void HideProgressNotSaved()
    {
        if (_midScreenMessageDisplayed == midScreenMessageType.ProgressNotSaved)
            _midScreenMessageDisplayed = midScreenMessageType.None;
    }

    /// <summary>
    /// Slots are classified in index order. A joined, paired, signed-in player is Playing; any
    /// other slot is Joinable while the available-controller count lasts, and Hidden after that.
    /// Example: with four slots, slot 0 playing and availableControllers 2, slots 1 and 2 become
    /// Joinable and slot 3 Hidden.
    /// </summary>
    public void ShowPlayerIndication()
    {
        Boolean textChanged = false;
        if (_midScreenMessageDisplayed == midScreenMessageType.None)
        {
            // Determine player status
            Int32 joinableStatus = _controllerManager.availableControllers;
            for (Int32 playerIndex = 0; playerIndex < _playerManager.players.Length; playerIndex++)
            {
                Player player = _playerManager.players[playerIndex];
                if (player.isJoined && player.isPaired && player.controller.isSignedIn)
                {
                    if ((_playerIndicationStatus[playerIndex] != PlayerIndicationStatus.Playing) || (_playerIndicationUserIds[playerIndex] != player.user.id))
                    {
                        _playerIndicationStatus[playerIndex] = PlayerIndicationStatus.Playing;
                        _playerIndicationUserIds[playerIndex] = player.user.id;
                        textChanged = true;
                    }
                }
                else
                    if (joinableStatus-- > 0)
                    {
                        // Reached only after the count test, which compares before decrementing,
                        // so at most availableControllers non-playing slots get here.
                        if (_playerIndicationStatus[playerIndex] != PlayerIndicationStatus.Joinable)
                        {
                            _playerIndicationStatus[playerIndex] = PlayerIndicationStatus.Joinable;
                            textChanged = true;
                        }
                    }
                    else
                        if (_playerIndicationStatus[playerIndex] != PlayerIndicationStatus.Hidden)
                        {
                            _playerIndicationStatus[playerIndex] = PlayerIndicationStatus.Hidden;
                            textChanged = true;
                        }
            }

            // Font dropping letters bug prevents update if text becomes empty when OSD shows
            if (textChanged || (playerIndication.text.Length == 0))
            {
                // The one builder is reused across rebuilds, so it must be cleared first.
                _playerIndicationText.Clear();
                for (Int32 playerIndex = 0; playerIndex < _playerIndicationStatus.Length; playerIndex++)
                {
                    PlayerIndicationStatus status = _playerIndicationStatus[playerIndex];
                    Player player = _playerManager.players[playerIndex];
                    switch (status)
                    {
                        // Playing lines read P<number> - <name>, taking the name from the player's
                        // current user.
                        case PlayerIndicationStatus.Playing:
                            _playerIndicationText.Append("P");
                            _playerIndicationText.Append(player.number);
                            _playerIndicationText.Append(" - ");
                            _playerIndicationText.Append(player.user.niceName);
                            _playerIndicationText.AppendLine();
                            break;

                        // The press hint inside a joinable line is computed only when a rebuild
                        // happens, so it follows controller changes only when some status changes
                        // or the text was empty.
                        case PlayerIndicationStatus.Joinable:
                            _playerIndicationText.Append("P");
                            _playerIndicationText.Append(player.number);
                            _playerIndicationText.Append(" - ");
                            _playerIndicationText.Append(makePressMessage());
                            _playerIndicationText.Append(" to join");
                            _playerIndicationText.AppendLine();
                            break;

                        // Hidden slots add no line, so the list closes up rather than leaving
                        // gaps.
                        default:
                            break;
                    }
                }
                playerIndication.text = _playerIndicationText.ToString();
            }
        }
    }

    /// <summary>
    /// Leaves the status arrays as they are; the empty text alone makes the next
    /// ShowPlayerIndication rebuild.
    /// </summary>
    public void HidePlayerIndication()
    {
        playerIndication.text = String.Empty;
    }

    private enum PlayerIndicationStatus
    {
        Hidden,
        Playing,
        Joinable,
    }

    private delegate void clearDelegate();

    private enum midScreenMessageType
    {
        None,
        InitialSignIn,
        ControllerRecovery,
        UserRecovery,
        ProgressNotSaved,
    }
}
