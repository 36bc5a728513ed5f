/*
 * Reports player presence, game progress, stats, help context, level completion and achievement
 * status, logging each report, and on the Steam target unlocks achievements once progress values
 * reach set thresholds. Presence follows the pause manager: pausing starts a timer that, after
 * AWAY_DELAY seconds of time-scale-independent time, reports every joined player as Away, and
 * resuming cancels that timer and resends each player's stored presence. SetActivity turns a
 * level's scene name into a world_level activity key and, when the key changes, sets every joined
 * player to CurrentActivity. Every outgoing report first passes canSend, so guest users are never
 * reported.
 */
using System;
using UnityEngine;
using Holoville.HOTween;
using tinyAPI;

public class EventManager : MonoBehaviour
{
    /// <summary>
    /// Seconds of continuous pause before players are reported Away; it is counted with
    /// TimeScaleIndependentUpdate, so it still elapses if the time scale is zero.
    /// </summary>
    private const float AWAY_DELAY = 10;
    
    /// <summary>
    /// Steam achievement identifiers passed to PlatformTools.SteamUnlockAchievement by
    /// SendGameProgress.
    /// </summary>
    private const string STEAM_ACHIEVEMENT_THAT_WAS_IT = "That was it.";
    private const string STEAM_ACHIEVEMENT_HATSAMINGO = "Hatsamingo";
    private const string STEAM_ACHIEVEMENT_HATSAMUNGOJUNGO = "Hatsamungojungo";


    private PlayerManager _playerManager;
    private PauseManager _pauseManager;


    /// <summary>
    /// Holds the pending Away timer started by handlePause; handleResume, handlePauseAway and
    /// OnDestroy cancel it.
    /// </summary>
    private CallDelayer _callDelayer;
    /// <summary>
    /// Activity key built by SetActivity, e.g. "01_004" or "01_004_intro"; it stays empty until a
    /// scene name parses.
    /// </summary>
    private string _currentActivity = string.Empty;


    /// <summary>
    /// Caches shared managers from ObjectPool and subscribes to pause events; OnDestroy removes the
    /// same handlers so the pause manager stops calling a destroyed component.
    /// </summary>
    private void Awake()
    {
        _playerManager = ObjectPool.playerManager;
        _pauseManager = ObjectPool.pauseManager;

        _callDelayer = new CallDelayer();

        if (Platform.host == Platform.XboxOne)
        {
        }

        _pauseManager.onPause += handlePause;
        _pauseManager.onResume += handleResume;
    }

    private void OnDestroy()
    {
        // Cancelled first so a pending Away call cannot fire after this component is gone.
        _callDelayer.Cancel();

        if (Platform.host == Platform.XboxOne)
        {
        }

        _pauseManager.onPause -= handlePause;
        _pauseManager.onResume -= handleResume;
    }


    /// <summary>
    /// Runs when the Away timer fires. It sends Away without changing player.presence, so
    /// handleResume can restore each player's real presence afterwards.
    /// </summary>
    private void handlePauseAway()
    {
        _callDelayer.Cancel();

        // Trigger presence away events for all players

        for (int i = 0; i < _playerManager.joinedPlayers.Count; i++)
        {
            sendPresence(_playerManager.joinedPlayers[i], Player.Presence.Away);
        }
    }


    private void handlePause()
    {
        // A resume within AWAY_DELAY seconds cancels this call, so short pauses never report Away.
        _callDelayer.DelayCall(handlePauseAway, AWAY_DELAY, UpdateType.TimeScaleIndependentUpdate);
    }


    private void handleResume()
    {
        // Cancelled first so an Away still pending from the pause cannot arrive after players are
        // reported back.
        _callDelayer.Cancel();

        // Trigger presence active events for all players

        for (int i = 0; i < _playerManager.joinedPlayers.Count; i++)
        {
            // Resends the stored presence, which SetPresence kept updating during the pause
            // without sending it.
            sendPresence(_playerManager.joinedPlayers[i], _playerManager.joinedPlayers[i].presence);
        }
    }


    /// <summary>
    /// Result callback for a presence request; only failures are logged, with their result code.
    /// </summary>
    private void handlePresenceSet(bool wasSetOk, int resultCode)
    {
        if (wasSetOk == false)
            Debug.LogWarning("Failed to set presence: " + resultCode);
    }


    /// <summary>
    /// A null user makes this throw a NullReferenceException rather than return false.
    /// </summary>
    private bool canSend(Player player)
    {
        return (player.user.isGuest == false);
    }


    private void sendPresence(Player player, Player.Presence presence)
    {
        if (canSend(player))
        {
            Debug.Log("SendPresence: " + player.name + ", " + player.user.niceName + ", " + _currentActivity + ", " + presence);

            if (Platform.host == Platform.XboxOne)
            {
            }
        }
    }
    
    /// <summary>
    /// Progress fractions are logged as whole percentages, e.g. 0.756 becomes 75%. On Steam the
    /// thresholds are checked on every call, so each qualifying call requests the unlock again.
    /// </summary>
    public void SendGameProgress(Player player)
    {
        if (canSend(player))
        {
            Debug.Log("SendGameProgress: "
                      + player.name + ", "
                      + player.user.niceName + ", "
                      + Mathf.Floor(100 * player.user.progress.gameProgress) + "%, "
                      + Mathf.Floor(100 * player.user.progress.levelsProgress) + "%, "
                      + Mathf.Floor(100 * player.user.progress.hatsProgress) + "%, ");

            if (Platform.host == Platform.XboxOne)
            {
            }
            else if (Platform.target == Platform.Steam && SteamManager.Initialized == true)
            {
                // When you get to 100% on all levels you be awarded this achievement.
                if (player.user.progress.levelsProgress >= 1.0f)
                    PlatformTools.SteamUnlockAchievement(STEAM_ACHIEVEMENT_THAT_WAS_IT);
            
                // When you get 1/2 the hats you be awarded this achievement.
                if (player.user.progress.hatsProgress >= 0.5)
                    PlatformTools.SteamUnlockAchievement(STEAM_ACHIEVEMENT_HATSAMINGO);
            
                // When you get ALL the hats you be awarded this achievement.
                if (player.user.progress.hatsProgress >= 1.0f)
                    PlatformTools.SteamUnlockAchievement(STEAM_ACHIEVEMENT_HATSAMUNGOJUNGO);
            }
        }
    }

    
    /// <summary>
    /// Scene names must start with a two-digit world, one separator character and a three-digit
    /// level: "01_004_x" gives worldNum 1, levelNum 4 and key "01_004". Names shorter than six
    /// characters make Substring throw ArgumentOutOfRangeException.
    /// </summary>
    public void SetActivity(Level level, string identifier = "")
    {
        int worldNum = -1;
        int levelNum = -1;

        // The character at index 2 is skipped; the >= 0 checks reject parsed negatives such as
        // "-1".
        if (Int32.TryParse(level.sceneName.Substring(0, 2), out worldNum)
                && Int32.TryParse(level.sceneName.Substring(3, 3), out levelNum)
                && worldNum >= 0 && levelNum >= 0)
        {
            // D2 and D3 zero-pad, so world 1 and level 4 become "01_004".
            string name = string.Format("{0,2:D2}_{1,3:D3}", worldNum, levelNum);

            if (identifier.Length > 0)
                name = string.Format("{0}_{1}", name, identifier);

            // Only a changed key updates players, so re-entering the same level with the same
            // identifier sends nothing.
            if (_currentActivity != name)
            {
                _currentActivity = name;

                for (int i = 0; i < _playerManager.joinedPlayers.Count; i++)
                {
                    SetPresence(_playerManager.joinedPlayers[i], Player.Presence.CurrentActivity);
                }
            }
        }
    }
    
    
    /// <summary>
    /// The presence is always stored; while paused the send is skipped and handleResume delivers it
    /// on resume.
    /// </summary>
    public void SetPresence(Player player, Player.Presence presence)
    {
        player.presence = presence;

        if (_pauseManager.isPaused() == false)
            sendPresence(player, player.presence);
    }


    public void SetHelpContext(Player player, string helpTopic)
    {
        if (canSend(player))
        {
            Debug.Log("SetHelpContext: " + player.name + ", " + player.user.niceName + ", " + helpTopic);

            if (Platform.host == Platform.XboxOne)
            {
            }
        }
    }
    
    
    public void SendStatsUpdate(Player player)
    {
        if (canSend(player))
        {
            // Fuel used is rounded to the nearest whole number for the log.
            Debug.Log("SendStatsUpdate: "
                      + player.name + ", "
                      + player.user.niceName + ", "
                      + player.user.progress.totalTimeTravels + ", "
                      + player.user.progress.totalLivesUsed + ", "
                      + Mathf.Round(player.user.progress.totalBeamFuelUsed));

            if (Platform.host == Platform.XboxOne)
            {
            }
        }
    }

    
    /// <summary>
    /// Uses the same two-digit world and three-digit level parse as SetActivity; malformed names or
    /// guest players produce no report.
    /// </summary>
    public void SendLevelCompleted(Player player, string levelName)
    {
        int worldNum = -1;
        int levelNum = -1;
        
        if (Int32.TryParse(levelName.Substring(0, 2), out worldNum)
            && Int32.TryParse(levelName.Substring(3, 3), out levelNum)
                && worldNum >= 0 && levelNum >= 0
                && canSend(player))
        {
            Debug.Log("SendLevelCompleted: " + player.name + ", " + player.user.niceName + ", " + levelName);

            if (Platform.host == Platform.XboxOne)
            {
            }
        }
    }

    /// <summary>
    /// unlockProgress is a 0 to 1 fraction; on Steam the achievement named steamName is unlocked
    /// once it reaches 1.0.
    /// </summary>
    public void SendAchievementStatus(Player player, string name, string steamName, float totalTime, float unlockProgress)
    {
        if (canSend(player))
        {
            Debug.Log("SendAchievementStatus: "
                      + player.name + ", "
                      + player.user.niceName + ", "
                      + name + ", "
                      + totalTime + "s, "
                      + Mathf.Floor(unlockProgress * 100) + "%");

            if (Platform.host == Platform.XboxOne)
            {
            }
            else if (Platform.target == Platform.Steam && SteamManager.Initialized == true)
            {
                // Expected to be called once "Ghost Pro" is complete for a player.
                if (unlockProgress >= 1.0f)
                    PlatformTools.SteamUnlockAchievement(steamName);
            }
        }
    }
}
