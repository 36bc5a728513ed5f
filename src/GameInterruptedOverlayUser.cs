/*
 * Shows one user's name and a checkmark sprite in a row, and switches the row off when it has no
 * user. The row is refreshed on every user assignment and every frame. The checkmark is on when
 * the user belongs to a joined player.
 */
using System;
using UnityEngine;

public class GameInterruptedOverlayUser : MonoBehaviour
{
    private PlayerManager _playerManager;
    private tk2dTextMesh _textMesh;
    private tk2dSprite _sprite;

    private Boolean _isInitialized;

    private User _user;
    public User user
    {
        get
        {
            return _user;
        }
        set
        {
            _user = value;
            showUser();
        }
    }

    private void Awake()
    {
        initialize();
        showUser();
    }

    private void Update()
    {
        showUser();
    }

    /// <summary>
    /// Lazy, so that the user setter works before Awake, which Unity does not run on an inactive
    /// object.
    /// </summary>
    private void initialize()
    {
        if (!_isInitialized)
        {
            _isInitialized = true;
            _playerManager = ObjectPool.playerManager;
            _textMesh = GetComponentInChildren<tk2dTextMesh>();
            _sprite = GetComponentInChildren<tk2dSprite>();
        }
    }

    private void showUser()
    {
        String text;
        String sprite = "checkmark_off";

        if (!_isInitialized)
            initialize();
        if (_user == null)
        {
            // Once the row is inactive Update no longer runs, so it comes back only through the
            // user setter.
            gameObject.SetActive(false);
            text = String.Empty;
        }
        else
        {
            gameObject.SetActive(true);
            text = _user.niceName;
            for (Int32 i = 0; i < _playerManager.joinedPlayers.Count; i++)
                if (_playerManager.joinedPlayers[i].user == _user)
                {
                    sprite = "checkmark_on";
                    break;
                }
        }
        // Commits only when the text changes, so the mesh is not rebuilt every frame.
        if (_textMesh.text != text)
        {
            _textMesh.text = text;
            _textMesh.Commit();
        }
        _sprite.SetSprite(sprite);
    }
}
