/*
 * Shows loading with a sprite animation: Show fades the sprite in over half a second, Hide waits
 * 1.5 seconds then shrinks and fades it out over half a second, and Reset leaves it invisible at
 * zero scale. _isShowing guards Show and Hide so repeated calls are ignored, and both kill running
 * tweens first. Optional completion actions travel in the tween's OnComplete parameters and are
 * invoked by the completion handlers.
 */
using UnityEngine;
using System;
using Holoville.HOTween;

public class LoadIcon : MonoBehaviour
{
    public tk2dSpriteAnimator animator;

    private bool _isShowing = false;
    public bool isShowing { get { return _isShowing; } }


    /// <summary>
    /// Write-only; points every child camera anchor at the given camera.
    /// </summary>
    public Camera camera { set { foreach (tk2dCameraAnchor anchor in GetComponentsInChildren<tk2dCameraAnchor>()) anchor.AnchorCamera = value; } }


    void Awake()
    {
        Reset();
    }

    void killTweens()
    {
        HOTween.Kill(animator.transform);
        HOTween.Kill(animator.Sprite);
    }

    public void ShowPercentage(float perc)
    {
        // Clamps to 0..1 and maps onto frames 0..49: 0.5 gives RoundToInt(24.5) = 24, 1.0 gives
        // 49.
        int i = Mathf.RoundToInt(Mathf.Clamp(perc, 0.0f, 1.0f) * (48 + 1));
        animator.SetFrame(i);
    }

    public void Show(Action actionOnComplete = null)
    {
        if (!_isShowing)
        {
            _isShowing = true;
            killTweens();
            // Scale is restored to one because Reset and Hide leave it at zero.
            animator.transform.localScale = Vector3.one;
            animator.Sprite.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            animator.renderer.enabled = _isShowing;
            float animTime = 0.5f;
            HOTween.To(animator.Sprite, animTime, new TweenParms().Prop("color", new Color(1.0f, 1.0f, 1.0f, 1.0f)).OnComplete(onShowComplete, actionOnComplete));
        }
    }

    void onShowComplete(TweenEvent e)
    {
        // parms is the array holding actionOnComplete, passed in through OnComplete.
        Action action = (Action)((object[])e.parms)[0];
        if (action != null) action();
    }

    public void Hide(Action actionOnComplete = null)
    {
        if (_isShowing)
        {
            _isShowing = false;
            killTweens();
            animator.transform.localScale = Vector3.one;
            animator.Sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            float animTime = 0.5f;
            float delay = 1.5f;
            HOTween.To(animator.transform, animTime, new TweenParms().Delay(delay).Prop("localScale", Vector3.zero).Ease(EaseType.EaseInBack).OnComplete(onHideComplete, actionOnComplete));
            // The colour tween has no callback; the scale tween's completion alone finishes the
            // hide.
            HOTween.To(animator.Sprite, animTime, new TweenParms().Delay(delay).Prop("color", new Color(1.0f, 1.0f, 1.0f, 0.0f)));
        }
    }

    void onHideComplete(TweenEvent e)
    {
        Action action = (Action)((object[])e.parms)[0];
        // Disabled only after the shrink ends so the fade-out stays visible; a Show in between
        // kills the tween, so this never runs then.
        animator.renderer.enabled = _isShowing;
        if (action != null) action();
    }

    public void Reset()
    {
        killTweens();
        _isShowing = false;
        animator.renderer.enabled = _isShowing;
        animator.transform.localScale = Vector3.zero;
        animator.Sprite.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
    }
}
