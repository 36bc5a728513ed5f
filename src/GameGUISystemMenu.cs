/*
 * Holds the controller and player of a pending user sign-in and reports the outcome through three
 * events. RequestUserSignIn stores both before deciding anything, then answers false in demo mode
 * or on any host other than Xbox One, and true otherwise. Reset clears the stored pair.
 */
using System;
using tinyAPI;
using UnityEngine;

public class GameGUISystemMenu : MonoBehaviour
{
    public delegate void GameGUISystemMenuEventDelegate(Controller controller, Player player, UInt64 userId);
    public event GameGUISystemMenuEventDelegate onUserSignInComplete;
    public event GameGUISystemMenuEventDelegate onUserSignInCancelled;
    public event GameGUISystemMenuEventDelegate onUserSignInError;

    private GameManager _gameManager;
    private Controller _controller;
    private Player _player;

    public void Awake()
    {
        _gameManager = ObjectPool.gameManager;

        Reset();
    }

    public void Destroy()
    {
    }

    /// <summary>
    /// Result 1 raises the complete event, 2 the cancelled event, and any other value the error
    /// event; each passes the stored controller and player, which are null after Reset.
    /// </summary>
    private void handleUserSignInComplete(Int32 resultType, Int32 userId)
    {
        if (resultType == 1)
        {
            if (onUserSignInComplete != null)
                onUserSignInComplete(_controller, _player, (UInt64)userId);
        }
        else
            if (resultType == 2)
            {
                if (onUserSignInCancelled != null)
                    onUserSignInCancelled(_controller, _player, (UInt64)userId);
            }
            else
                if (onUserSignInError != null)
                    onUserSignInError(_controller, _player, (UInt64)userId);
    }

    public Boolean RequestUserSignIn(Controller controller, Player player)
    {
        // The pair is stored before the early returns, so it is kept even when the request is
        // refused.
        _controller = controller;
        _player = player;

        if (_gameManager.inDemoMode)
            return false;

        if (Platform.host == Platform.XboxOne)
        {
        }
        else
            return false;

        return true;
    }

    public void Reset()
    {
        _controller = null;
        _player = null;
    }
}
