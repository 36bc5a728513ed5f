/*
 * Tracks users and controller-to-player pairings, and runs at most one modal dialog at a time on
 * the on-screen display: initial sign-in, controller recovery, user recovery or
 * progress-not-saved. startDialog records the dialog type and the players allowed to answer it,
 * pauses the game and hooks controller sign-in events. stopDialog undoes those steps. Controller
 * events reach the handle* methods, which pair players, join them, load progress and request a
 * user switch from the system menu; the menu reports completion back through handleUserSwitch.
 * CheckUserControllerPairing and CheckUserProgress act only in the pause manager's constrained or
 * resuming states, where they re-pair, recover or remove players whose controllers changed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using tinyAPI;

public class UserManager : MonoBehaviour {
    /// <summary>
    /// None means no dialog is open; startDialog refuses to open another while the state is
    /// anything else.
    /// </summary>
    private enum dialogType { None, InitialSignIn, ControllerRecovery, UserRecovery, ProgressNotSaved }
    /// <summary>
    /// Captures the player's controller and user before player.Unpair() is called, so the later
    /// recovery loop looks up alternative controllers by the user the player had when the change
    /// was detected.
    /// </summary>
    private struct PlayerToRecover { public Player player; public Controller controller; public User user; public PlayerToRecover(Player player) { this.player = player; this.controller = player.controller; this.user = player.user; } }

    public delegate void UserManagerEventDelegate(Player player);
    public delegate void UserManagerSystemEventDelegate(ulong userId);
    public delegate void UserManagerUsersChangedEventDelegate();
    public event UserManagerEventDelegate onInitialSignIn;
    public event UserManagerEventDelegate onUserSwitch;
    public event UserManagerSystemEventDelegate onUserSignIn;
    public event UserManagerSystemEventDelegate onUserSignOut;
    public event UserManagerSystemEventDelegate onUserSignOutStarted;
    public event UserManagerSystemEventDelegate onUserDisplayInfoChanged;
    private GameManager _gameManager;
    private PauseManager _pauseManager;
    private ControllerManager _controllerManager;
    private PlayerManager _playerManager;
    private SceneManager _sceneManager;
    private GameGUI _gameGUI;
    /// <summary>
    /// The single open dialog. Every start and stop goes through startDialog and stopDialog so that
    /// this state, the pause and the controller subscriptions stay in step.
    /// </summary>
    private dialogType _dialogState;
    /// <summary>
    /// Players whose controllers may answer the open dialog. checkDialogController,
    /// handlePlayerLeave and CheckUserControllerPairing read it, and stopDialog empties it.
    /// </summary>
    private List<Player> _dialogPlayers = new List<Player>();
    /// <summary>
    /// Player with a system-menu user switch in progress. While this is set,
    /// CheckUserControllerPairing skips a pairing change for that player instead of treating it as
    /// a lost controller.
    /// </summary>
    private Player _userSwitchPlayer;
    /// <summary>
    /// Cache of non-guest users keyed by id, filled on demand by GetUser; the guest user is kept
    /// outside it.
    /// </summary>
    private Dictionary<ulong, User> _users;
    private User _guestUser;
    public User guestUser { get { return _guestUser; } }

    void Awake() {
        _gameManager = ObjectPool.gameManager;
        _pauseManager = ObjectPool.pauseManager;
        _controllerManager = ObjectPool.controllerManager;
        _playerManager = ObjectPool.playerManager;
        _sceneManager = ObjectPool.sceneManager;
        _gameGUI = ObjectPool.gameGUI;
        // OnDestroy removes these same handlers; C# delegate equality lets a new delegate wrapping
        // the same method unsubscribe the earlier one.
        _playerManager.onPlayerLeave += new PlayerManager.PlayerManagerPlayerEventDelegate(handlePlayerLeave);
        _gameGUI.systemMenu.onUserSignInComplete += new GameGUISystemMenu.GameGUISystemMenuEventDelegate(handleUserSwitch);
        if (Platform.host == Platform.XboxOne) {
        }
        // Reset creates the user dictionary and the guest user. Until it runs, _users is null and
        // GetUser would throw on its lookup.
        Reset();
    }

    void OnDestroy() {
        _playerManager.onPlayerLeave -= new PlayerManager.PlayerManagerPlayerEventDelegate(handlePlayerLeave);
        _gameGUI.systemMenu.onUserSignInComplete -= new GameGUISystemMenu.GameGUISystemMenuEventDelegate(handleUserSwitch);
        if (Platform.host == Platform.XboxOne) {
        }
        // Calls OnDestroy on every cached user and unhooks all controller handlers before the
        // object goes away.
        Reset();
    }

    /// <summary>
    /// If a player who could answer the open dialog leaves, the dialog is closed instead of waiting
    /// for a controller that may never respond.
    /// </summary>
    private void handlePlayerLeave(Player player) {
        if (_dialogPlayers.Contains(player)) {
            stopDialog();
        }
    }

    /// <summary>
    /// Returns false at once if a dialog is already open. The owner is added to the allowed players
    /// only if absent, so it is never listed twice. Each case asks the OSD to show its panel first,
    /// and only when that succeeds hooks the controller handlers and pauses. Initial sign-in passes
    /// false as the second Pause argument and the other dialogs pass true.
    /// </summary>
    private bool startDialog(dialogType type, Player owner, Player[] allowedPlayers = null, bool error = false, bool detailedMsg = true) {
        Debug.Log("startDialog: " + type + ", " + _dialogState + ", " + owner);
        if (_dialogState == dialogType.None) {
            bool returnVal = false;
            _gameGUI.pauseMenu.Hide(true, false);
            _dialogState = type;
            // Builds a fresh list from the array so that later Add and Clear calls never change
            // the caller's array.
            _dialogPlayers = allowedPlayers == null ? new List<Player>() : new List<Player>(allowedPlayers);
            if (owner != null && !_dialogPlayers.Contains(owner)) { _dialogPlayers.Add(owner); }
            switch (type) {
                case dialogType.InitialSignIn:
                    if (_gameGUI.OSD.ShowInitialSignIn()) {
                        setupControllerSignIn();
                        _pauseManager.Pause(PauseManager.PauseType.Dialog, false);
                        returnVal = true;
                    }
                    break;
                case dialogType.ControllerRecovery:
                    if (_gameGUI.OSD.ShowControllerRecovery(owner, detailedMsg)) {
                        setupControllerRecovery();
                        _pauseManager.Pause(PauseManager.PauseType.Dialog, true);
                        returnVal = true;
                    }
                    break;
                case dialogType.UserRecovery:
                    if (_gameGUI.OSD.ShowUserRecovery(owner, detailedMsg)) {
                        setupUserRecovery();
                        _pauseManager.Pause(PauseManager.PauseType.Dialog, true);
                        returnVal = true;
                    }
                    break;
                case dialogType.ProgressNotSaved:
                    if (_gameGUI.OSD.ShowProgressNotSaved(owner, error)) {
                        setupProgressNotSaved();
                        _pauseManager.Pause(PauseManager.PauseType.Dialog, true);
                        returnVal = true;
                    }
                    break;
            }
            // The state was already set to the requested type, so on failure stopDialog hides that
            // panel, unhooks its handlers, resumes and returns to None.
            if (!returnVal) { stopDialog(); }
            return returnVal;
        } else { return false; }
    }

    /// <summary>
    /// Hides the panel for the current state, unhooks that dialog's handlers, issues a delayed
    /// resume and clears the state and allowed players. With no dialog open it still sends the
    /// resume and clears the list. The initial sign-in case only hides its panel, and
    /// handleControllerSignIn also accepts events when no dialog is open.
    /// </summary>
    private void stopDialog() {
        Debug.Log("stopDialog: " + _dialogState);
        switch (_dialogState) {
            case dialogType.InitialSignIn:
                _gameGUI.OSD.HideInitialSignIn();
                break;
            case dialogType.ControllerRecovery:
                _gameGUI.OSD.HideControllerRecovery();
                setupControllerRecovery(true);
                break;
            case dialogType.UserRecovery:
                _gameGUI.OSD.HideUserRecovery();
                setupUserRecovery(true);
                break;
            case dialogType.ProgressNotSaved:
                _gameGUI.OSD.HideProgressNotSaved();
                setupProgressNotSaved(true);
                break;
        }
        _pauseManager.Resume(PauseManager.PauseType.Dialog, PauseManager.ResumeType.Delayed);
        _dialogState = dialogType.None;
        _dialogPlayers.Clear();
    }

    /// <summary>
    /// A controller may answer when some allowed, joined player is either unpaired, so any
    /// controller can claim it, or is paired to this controller. Example: allowed players are P1,
    /// joined and paired to C1, and P2, not joined. C1 returns true and C2 returns false.
    /// </summary>
    private bool checkDialogController(Controller controller) {
        for (int i = 0; i < _dialogPlayers.Count; i++) {
            Player dialogPlayer = _dialogPlayers[i];
            if (dialogPlayer.isJoined) {
                if (!dialogPlayer.isPaired || dialogPlayer.controller == controller) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Each handler is removed before it is added, so repeated setup calls leave exactly one
    /// subscription per controller. Cancel only removes the handler and disables sign-in.
    /// </summary>
    private void setupControllerSignIn(bool cancel = false) {
        foreach (Controller controller in _controllerManager.controllers) {
            controller.onSignIn -= new Controller.ControllerEventDelegate(handleControllerSignIn);
            if (!cancel) { controller.onSignIn += new Controller.ControllerEventDelegate(handleControllerSignIn); }
            controller.EnableSignIn(!cancel);
        }
    }

    /// <summary>
    /// Same remove-then-add pattern on onSignIn, but controller sign-in is not enabled or disabled
    /// here.
    /// </summary>
    private void setupControllerRecovery(bool cancel = false) {
        foreach (Controller controller in _controllerManager.controllers) {
            controller.onSignIn -= new Controller.ControllerEventDelegate(handleControllerRecovery);
            if (!cancel) { controller.onSignIn += new Controller.ControllerEventDelegate(handleControllerRecovery); }
        }
    }

    /// <summary>
    /// Listens to onSignInButton rather than onSignIn, so it reacts to the sign-in button press.
    /// </summary>
    private void setupUserRecovery(bool cancel = false) {
        foreach (Controller controller in _controllerManager.controllers) {
            controller.onSignInButton -= new Controller.ControllerEventDelegate(handleUserRecovery);
            if (!cancel) { controller.onSignInButton += new Controller.ControllerEventDelegate(handleUserRecovery); }
        }
    }

    private void setupProgressNotSaved(bool cancel = false) {
        foreach (Controller controller in _controllerManager.controllers) {
            controller.onSignInButton -= new Controller.ControllerEventDelegate(handleProgressNotSavedWarning);
            if (!cancel) { controller.onSignInButton += new Controller.ControllerEventDelegate(handleProgressNotSavedWarning); }
        }
    }

    /// <summary>
    /// Acts only during initial sign-in or with no dialog open. It walks the players in order and
    /// tries the first one that is unpaired and not blocked by the controller being in use by
    /// another player. On success during initial sign-in it closes the dialog and raises
    /// onInitialSignIn before Join. It then joins the player, loads progress and requests a user
    /// switch.
    /// </summary>
    private void handleControllerSignIn(Controller controller) {
        Debug.Log("handleControllerSignIn: " + controller.name);
        if (_dialogState == dialogType.InitialSignIn || _dialogState == dialogType.None) {
            for (int i = 0; i < _playerManager.players.Length; i++) {
                Player player = _playerManager.players[i];
                if (!player.isPaired && !controller.InUseByOtherPlayer(player)) {
                    if (player.Pair(controller)) {
                        if (_dialogState == dialogType.InitialSignIn) {
                            stopDialog();
                            if (onInitialSignIn != null) { onInitialSignIn(player); }
                        }
                        player.Join();
                        Debug.Log("User " + player.user.id + " (" + player.user.niceName + ") currently signed in on " + controller.name);
                        initializeUserProgress(controller, player);
                        StartUserSwitch(player);
                    } else {
                        Debug.LogWarning("Failed to pair " + player.name + " to " + controller.name);
                    }
                    // Stops after the first eligible player whether or not pairing worked, so one
                    // sign-in fills at most one slot.
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Invoked by the system menu when a sign-in completes. The pending switch is cleared first so
    /// later pairing checks stop skipping this player. The active user id is refreshed only when
    /// the pairing actually changed. Listeners are notified before the new user's progress is
    /// loaded.
    /// </summary>
    private void handleUserSwitch(Controller controller, Player player, ulong userId) {
        Debug.Log("handleUserSwitch: " + controller.name + ", " + player.name + ", " + userId);
        stopUserSwitch();
        if (controller.UserPairingChanged()) {
            controller.RefreshActiveUserId();
        }
        if (onUserSwitch != null) { onUserSwitch(player); }
        initializeUserProgress(controller, player);
    }

    /// <summary>
    /// Progress that is already initialized is reported at once as a success. Otherwise the
    /// completion handler is hooked and initialization started. Guest users then go to the
    /// progress-not-saved path, and signed-in users have it stopped on their controller.
    /// </summary>
    private void initializeUserProgress(Controller controller, Player player) {
        Debug.Log("initializeUserProgress: " + player.user.progress.isInitialized + ", " + player.user.isGuest);
        if (player.user.progress.isInitialized) {
            handlePlayerUserProgressInitialized(player, true);
        } else {
            // The handler is subscribed before Initialize() so that a result raised during that
            // call is not missed.
            player.onUserProgressInitialized += new Player.PlayerUserProgressConditionalEventDelegate(handlePlayerUserProgressInitialized);
            player.user.progress.Initialize();
        }
        if (player.user.isGuest) {
            StartProgressNotSaved(player);
        } else {
            stopProgressNotSaved(player.controller);
        }
    }

    /// <summary>
    /// Unsubscribes itself so that each Initialize call is handled once. When called directly from
    /// initializeUserProgress, removing a delegate that was never added has no effect. A failure is
    /// passed on with error set to true.
    /// </summary>
    private void handlePlayerUserProgressInitialized(Player player, bool success) {
        Debug.Log("handlePlayerUserProgressInitialized: " + player.name + ", " + success);
        player.onUserProgressInitialized -= new Player.PlayerUserProgressConditionalEventDelegate(handlePlayerUserProgressInitialized);
        if (!success) {
            StartProgressNotSaved(player, true);
        }
    }


        /// <summary>
        /// Acts only while controller recovery is open. It checks each unpaired joined player and
        /// pairs the controller if that player already used it, or if no other player uses it. The
        /// first success requests a user switch and ends the loop. playersLeft counts failures
        /// before that point. Example: P1 fails and P2 succeeds, so the count is 1 and the dialog
        /// stays open. With no unpaired players, or a success on the first one, it closes.
        /// </summary>
        private void handleControllerRecovery(Controller controller) {
        Debug.Log("handleControllerRecovery: " + controller.name);
        if (_dialogState == dialogType.ControllerRecovery) {
            int playersLeft = 0;
            for (int i = 0; i < _playerManager.joinedPlayers.Count; i++) {
                Player player = _playerManager.joinedPlayers[i];
                if (!player.isPaired) {
                    bool recoverySuccess = false;
                    if (controller.InUseByPlayer(player)) {
                        Debug.Log("Recovering " + controller.name + " for " + player.name);
                        recoverySuccess = player.Pair(controller);
                    } else if (!controller.InUseByOtherPlayer(player)) {
                        Debug.Log("Assigning " + controller.name + " to " + player.name);
                        recoverySuccess = player.Pair(controller);
                    }
                    if (recoverySuccess) {
                        StartUserSwitch(player);
                        break;
                    } else {
                        playersLeft++;
                    }
                }
            }
            if (playersLeft == 0) {
                stopControllerRecovery(controller);
            }
        }
    }

    /// <summary>
    /// stopUserRecovery closes the dialog only for a controller that may answer; a wrong controller
    /// is signed out and nothing else happens. On success, the first joined player using this
    /// controller has its progress reloaded and a user switch requested.
    /// </summary>
    private void handleUserRecovery(Controller controller) {
        Debug.Log("handleUserRecovery: " + controller.name);
        if (stopUserRecovery(controller)) {
            for (int i = 0; i < _playerManager.joinedPlayers.Count; i++) {
                Player player = _playerManager.joinedPlayers[i];
                if (controller.InUseByPlayer(player)) {
                    Debug.Log("Recovering user for " + player.name);
                    initializeUserProgress(controller, player);
                    StartUserSwitch(player);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Any sign-in button press, on any controller, is passed on to close the warning.
    /// </summary>
    private void handleProgressNotSavedWarning(Controller controller) {
        Debug.Log("handleProgressNotSavedWarning: " + controller.name);
        stopProgressNotSaved(controller);
    }

    /// <summary>
    /// Closes any dialog, drops the pending switch and calls OnDestroy on each cached user and the
    /// old guest before replacing them. It recreates the guest with id 0 and unhooks every
    /// controller handler.
    /// </summary>
    public void Reset() {
        stopDialog();
        _userSwitchPlayer = null;
        if (_users != null) {
            foreach (KeyValuePair<ulong, User> user in _users) {
                user.Value.OnDestroy();
            }
        }
        _users = new Dictionary<ulong, User>();
        if (_guestUser != null) { _guestUser.OnDestroy(); }
        _guestUser = new User(0);
        setupControllerSignIn(true);
        setupControllerRecovery(true);
        setupUserRecovery(true);
        setupProgressNotSaved(true);
    }

    /// <summary>
    /// The id is unsigned, so the &lt;= 0 test matches only 0, which maps to the guest. Unknown ids
    /// create and cache a new User, so GetUser(5) called twice returns the same instance.
    /// </summary>
    public User GetUser(ulong id) {
        if (id <= 0) {
            return _guestUser;
        }
        if (_users.ContainsKey(id)) {
            return _users[id];
        }
        User user = new User(id);
        _users.Add(id, user);
        return user;
    }

    /// <summary>
    /// No owner; every player slot may answer the initial sign-in.
    /// </summary>
    public bool StartInitialSignIn() {
        return startDialog(dialogType.InitialSignIn, null, _playerManager.players);
    }

    /// <summary>
    /// If the lost controller could answer an open user-recovery or progress-not-saved dialog, that
    /// dialog is closed first. Without this, startDialog would refuse while it stays open. After
    /// the dialog opens, a controller that is still paired and signed in is signed out.
    /// </summary>
    public bool StartControllerRecovery(Player player, bool detailedMsg = true) {
        if (checkDialogController(player.controller)) {
            if (_dialogState == dialogType.UserRecovery) {
                Debug.Log("Cancelling user recovery due to controller loss!");
                stopUserRecovery(player.controller);
            } else if (_dialogState == dialogType.ProgressNotSaved) {
                Debug.Log("Cancelling progress not saved due to controller loss!");
                stopProgressNotSaved(player.controller);
            }
        }
        if (startDialog(dialogType.ControllerRecovery, player, _playerManager.players, false, detailedMsg)) {
            if (player.isPaired && player.controller.isSignedIn) {
                player.controller.SignOut();
            }
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Closes the dialog only for a controller that may answer it; any other controller is signed
    /// out and false is returned.
    /// </summary>
    private bool stopControllerRecovery(Controller controller) {
        if (_dialogState == dialogType.ControllerRecovery) {
            if (checkDialogController(controller)) {
                stopDialog();
                return true;
            } else {
                Debug.Log("Trying to cancel controller recovery with the wrong controller!");
                controller.SignOut();
            }
        }
        return false;
    }

    public bool StartUserRecovery(Player player, bool detailedMsg = true) {
        // No allowed list is passed, so only the owner's controller may answer user recovery.
        return startDialog(dialogType.UserRecovery, player, null, false, detailedMsg);
    }

    private bool stopUserRecovery(Controller controller) {
        if (_dialogState == dialogType.UserRecovery) {
            if (checkDialogController(controller)) {
                stopDialog();
                return true;
            } else {
                Debug.Log("Trying to cancel user recovery with the wrong controller!");
                controller.SignOut();
            }
        }
        return false;
    }

    public bool StartProgressNotSaved(Player player, bool error = false) {
        if (_gameManager.inDemoMode) {
            return false;
        } else {
            return false;
        }
    }

    private bool stopProgressNotSaved(Controller controller) {
        return false;
    }

    /// <summary>
    /// Records the player only when the system menu accepts the sign-in request; a refusal clears
    /// any earlier pending player.
    /// </summary>
    public bool StartUserSwitch(Player player) {
        if (_gameGUI.systemMenu.RequestUserSignIn(player.controller, player)) {
            _userSwitchPlayer = player;
            return true;
        } else {
            Debug.Log("User switch not available for " + player.controller.name + ", " + player.name);
            _userSwitchPlayer = null;
            return false;
        }
    }

    private void stopUserSwitch() {
        _userSwitchPlayer = null;
    }

    /// <summary>
    /// Does anything only in the constrained or resuming state. On resume it drops any pending
    /// switch and closes every dialog except initial sign-in. Each paired joined player is then
    /// checked. A player with a null user leaves, or the game restarts at the first level if it is
    /// the last player. A changed connection or pairing is skipped for a pending switch, handled at
    /// once for guests, skipped for dialog participants, and otherwise queued for recovery and
    /// unpaired.
    /// </summary>
    public void CheckUserControllerPairing() {
        if (_pauseManager.executionState == PauseManager.ExecutionState.Constrained || _pauseManager.executionState == PauseManager.ExecutionState.Resuming) {
            Debug.Log("CheckUserControllerPairing: " + _pauseManager.executionState);
            if (_pauseManager.executionState == PauseManager.ExecutionState.Resuming) {
                stopUserSwitch();
                if (_dialogState != dialogType.InitialSignIn) {
                    stopDialog();
                }
            }
            // A stack, so queued players are recovered in reverse order of detection.
            Stack<PlayerToRecover> playersToRecover = new Stack<PlayerToRecover>();
            for (int i = 0; i < _playerManager.joinedPlayers.Count; i++) {
                Player player = _playerManager.joinedPlayers[i];
                if (player.isPaired) {
                    bool connectionChanged = player.controller.ConnectionStatusChanged();
                    bool pairingChanged = player.controller.UserPairingChanged();
                    if (player.user == null) {
                        Debug.LogWarning(player.name + " corrupted! Removing from game!");
                        if (_playerManager.joinedPlayers.Count > 1) {
                            player.Leave();
                        } else {
                            Debug.LogWarning("No players left! Resetting game!");
                            _sceneManager.GoToFirstLevel(SceneManager.TransitionEffect.FadeToBlack);
                            return;
                        }
                    } else if (connectionChanged || pairingChanged) {
                        if (pairingChanged && _userSwitchPlayer == player) {
                            Debug.Log(player.name + " is expecting a user switch. Ignoring for now.");
                        } else if (pairingChanged && player.user.isGuest) {
                            Debug.Log(player.name + " is no longer paired to an unknown user. Switching users right now.");
                            handleUserSwitch(player.controller, player, player.controller.pairedUserId);
                        } else if (_dialogState != dialogType.None && _dialogPlayers.Contains(player)) {
                            Debug.Log(player.name + " is expecting result from a dialog: " + _dialogState + ". Ignoring for now.");
                        } else {
                            Debug.Log(player.name + " controller " + (connectionChanged ? "connection status" : "pairing") + " changed. Looking for alternative controllers.");
                            // The snapshot is pushed before Unpair so that the recovery loop still
                            // has the player's previous controller and user.
                            playersToRecover.Push(new PlayerToRecover(player));
                            player.Unpair();
                        }
                    }
                }
            }
            // Cleared after the scan, so the pending switch shields its player only during this
            // one pass.
            stopUserSwitch();
            // Connection status is refreshed after the per-player changes have been read and
            // before alternative controllers are looked up.
            _controllerManager.RefreshConnectionStatus();
            // Example: a player whose user has exactly one alternative controller that pairs stays
            // in the game. Zero or several alternatives remove the player while others remain
            // joined. The last player instead gets controller recovery with the short message
            // (detailedMsg false).
            while (playersToRecover.Count > 0) {
                PlayerToRecover player = playersToRecover.Pop();
                List<Controller> alternativeControllers = player.player.GetAlternativeControllers(player.user.id);
                if (alternativeControllers.Count == 1 && player.player.Pair(alternativeControllers[0])) {
                    Debug.Log("Found alternative controller " + player.player.controller.name + " for " + player.player.name + ".");
                } else if (_playerManager.joinedPlayers.Count > 1) {
                    Debug.Log("Found " + alternativeControllers.Count + " alternative controllers for " + player.player.name + ". Removing from game.");
                    player.player.Leave();
                } else {
                    Debug.Log("Found " + alternativeControllers.Count + " alternative controllers for " + player.player.name + ". Starting controller recovery.");
                    StartControllerRecovery(player.player, false);
                }
            }
            // Display info is refreshed once, after all removals and re-pairings.
            _playerManager.RefreshDisplayInfo();
        } else {
            Debug.LogWarning("CheckUserControllerPairing not allowed in execution state: " + _pauseManager.executionState);
        }
    }

    /// <summary>
    /// Runs only while resuming. It checks progress for each cached user; the guest is not in
    /// _users, so its progress is not checked here.
    /// </summary>
    public void CheckUserProgress() {
        if (_pauseManager.executionState == PauseManager.ExecutionState.Resuming) {
            Debug.Log("CheckUserProgress: " + _pauseManager.executionState + ", " + _users.Count);
            foreach (KeyValuePair<ulong, User> user in _users) {
                user.Value.progress.Check();
            }
        }
    }
}
