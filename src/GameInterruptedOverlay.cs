/*
 * Shows a panel that scales in, lists one user per child row and pauses the level while it is up.
 * Pressing delete while no user pause is active sends the game to level select and shuts the
 * panel. Show and an unforced Hide act only while the overlay is enabled, and _isShowing prevents
 * a second Show. The delete handler is subscribed on Show and removed on Hide and on destroy.
 */
using System;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

public class GameInterruptedOverlay : MonoBehaviour
{
    private const Single TWEEN_DURATION = 0.5f;

    public tk2dSprite deleteButton;

    private SceneManager _sceneManager;
    private PauseManager _pauseManager;
    private ControllerManager _controllerManager;
    private GameGUI _gameGUI;

    private GameInterruptedOverlayUser[] _users;

    /// <summary>
    /// _isEnabled gates Show and unforced Hide; _isShowing tracks whether the panel is currently
    /// up.
    /// </summary>
    private Boolean _isEnabled;
    private Boolean _isShowing;

    public Boolean isEnabled { get { return _isEnabled; } }
    public Boolean isShowing { get { return _isShowing; } }

    /// <summary>
    /// Write-only: points every camera anchor and every full-screen quad under this object at the
    /// given camera.
    /// </summary>
    public Camera camera
    {
        set
        {
            tk2dCameraAnchor[] tk2dCameraAnchors = GetComponentsInChildren<tk2dCameraAnchor>();
            foreach (tk2dCameraAnchor c in tk2dCameraAnchors)
                c.AnchorCamera = value;

            FullScreenQuad[] fullScreenQuads = GetComponentsInChildren<FullScreenQuad>();
            foreach (FullScreenQuad c in fullScreenQuads)
                c.camera = value;
        }
    }

    private void Awake()
    {
        _sceneManager = ObjectPool.sceneManager;
        _pauseManager = ObjectPool.pauseManager;
        _controllerManager = ObjectPool.controllerManager;
        _gameGUI = ObjectPool.gameGUI;
        // Inactive rows too: a row without a user switches itself off in its own Awake, which may
        // come first.
        _users = GetComponentsInChildren<GameInterruptedOverlayUser>(true);
        Reset();
    }

    private void OnDestroy()
    {
        setupControls(true);
    }

    /// <summary>
    /// Delete is wired up only while the panel is showing. Removing with a fresh delegate works
    /// because delegates with the same target and method compare equal, and removing one that is
    /// not subscribed does nothing.
    /// </summary>
    private void setupControls(Boolean cancel = false)
    {
        if (_gameGUI.controls != null)
        {
            if (cancel)
                _gameGUI.controls.onButtonDown[(int)Controls.ControlType.MenuDelete] -= new Controls.ButtonEventDelegate(handleMenuDelete);
            else
                _gameGUI.controls.onButtonDown[(int)Controls.ControlType.MenuDelete] += new Controls.ButtonEventDelegate(handleMenuDelete);
        }
    }

    private void handleMenuDelete(Controller controller)
    {
        // Ignored while the user pause is active. Hide has to run before Disable because an
        // unforced Hide does nothing once the overlay is disabled.
        if (!_pauseManager.isPaused(PauseManager.PauseType.User))
        {
            _sceneManager.GoToLevelSelect(SceneManager.TransitionEffect.FadeToBlack);
            Hide(false, 1.0f);
            Disable();
        }
    }

    public void Show(List<User> users, Single delay = 0.0f)
    {
        if (_isEnabled && !_isShowing)
        {
            _isShowing = true;
            gameObject.SetActive(true);
            deleteButton.SetSprite(_controllerManager.hasKeyboard ? "xkey" : "xb1xbutton");
            setupControls();
            // Rows past the end of the list get null, which hides them; users beyond the number of
            // rows are not shown.
            for (Int32 i = 0; i < _users.Length; i++)
                _users[i].user = (i < users.Count) ? users[i] : null;
            // Starts at zero scale, keeping z, and grows to full size after the delay. Kill first
            // stops any running show or hide tween on this transform so that two tweens do not
            // drive the scale at once. The time-scale-independent update keeps the tween moving
            // even when Time.timeScale is zero.
            transform.localScale = new Vector3(0.0f, 0.0f, transform.localScale.z);
            HOTween.Kill(transform);
            HOTween.To(transform, TWEEN_DURATION, new TweenParms()
                .Delay(delay)
                .Prop("localScale", new Vector3(1.0f, 1.0f, transform.localScale.z))
                .UpdateType(UpdateType.TimeScaleIndependentUpdate)
                .Ease(EaseType.EaseOutQuad));
            _pauseManager.Pause(PauseManager.PauseType.Level, false);
        }
    }

    public void Hide(Boolean force = false, Single delay = 1.0f)
    {
        if ((_isEnabled && _isShowing) || force)
        {
            setupControls(true);
            // A forced call made while nothing is showing has nothing to animate, so the resume
            // and deactivation happen at once.
            if (_isShowing)
            {
                transform.localScale = new Vector3(1.0f, 1.0f, transform.localScale.z);
                HOTween.Kill(transform);
                HOTween.To(transform, TWEEN_DURATION, new TweenParms()
                    .Delay(delay)
                    .Prop("localScale", new Vector3(1.25f, 1.25f, transform.localScale.z))
                    .UpdateType(UpdateType.TimeScaleIndependentUpdate)
                    .Ease(EaseType.EaseOutQuad)
                    .OnComplete(hideDone));
            }
            else
                hideDone();
            _isShowing = false;
        }
    }

    /// <summary>
    /// Runs when the hide tween ends, or directly from a forced Hide: lifts the level pause with a
    /// delayed resume and deactivates the panel.
    /// </summary>
    private void hideDone()
    {
        _pauseManager.Resume(PauseManager.PauseType.Level, PauseManager.ResumeType.Delayed);
        gameObject.SetActive(false);
    }

    public void Reset()
    {
        // Forced, so it runs even while the overlay is disabled or hidden, and leaves the panel
        // inactive.
        Hide(true);
        _isShowing = false;
    }

    public void Enable()
    {
        if (!_isEnabled)
            _isEnabled = true;
    }

    public void Disable()
    {
        if (_isEnabled)
            _isEnabled = false;
    }
}
