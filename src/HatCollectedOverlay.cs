/*
 * Plays a hat-collected animation for each hat number passed to ShowCollect, one run at a time
 * from a queue. Each run is chained through delayed calls and tween callbacks. The popup scales in
 * showing the hat, then the hat is swapped for the collected hat's icon with a small explosion,
 * then the popup scales out and a shine shrinks away. Only after that is the busy flag cleared and
 * the next queued number started.
 */
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

public class HatCollectedOverlay : MonoBehaviour
{
    public GameObject popup, hat;
    public tk2dSprite hatIcon;
    public tk2dSpriteAnimator smallExplosion, shine;
    private CallDelayer _callDelayer;
    /// <summary>
    /// Hat numbers waiting to play; each is used directly as the icon's sprite id.
    /// </summary>
    private Queue<int> _showCollect = new Queue<int>();
    private bool _isBusy;

    public Camera camera
    {
        set 
        {
            foreach (tk2dCameraAnchor ca in GetComponentsInChildren<tk2dCameraAnchor>())
                ca.AnchorCamera = value;
        }
    }
	
    private void Awake()
    {
        // Created before Reset, which cancels through it.
        _callDelayer = new CallDelayer();
		Reset ();
    }
	
	public void ShowCollect (int hatNum) 
    {
        // While a run is busy the number only waits here; shineDone starts it when the current run
        // ends.
        _showCollect.Enqueue(hatNum);
        if (!_isBusy)
            showCollect();
	}
    
    private void showCollect()
    {
        _isBusy = true;
        hatIcon.SetSprite(_showCollect.Dequeue());
        show();
    }
    
    private void show()
    {
        smallExplosion.gameObject.SetActive(false);
        popup.transform.localScale = new Vector3(0, 0, 1);
        hat.gameObject.SetActive(true);
        hatIcon.gameObject.SetActive(false);
        HOTween.To(popup.transform, 0.5f, new TweenParms().Delay(0.5f)
            .Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack));
        // Two seconds after the start, so the 0.5 s delay plus 0.5 s scale-in are over before the
        // swap.
        _callDelayer.DelayCall(explode, 2f);
    }
    
    private void explode()
    {
        smallExplosion.gameObject.SetActive(true);
        smallExplosion.PlayFromFrame(0);
        hat.gameObject.SetActive(false);
        hatIcon.gameObject.SetActive(true);
        _callDelayer.DelayCall(hide, 3f);
    }
    
    private void hide()
    {
        HOTween.To(popup.transform, 0.5f, new TweenParms().Delay(0.5f)
            .Prop("localScale", new Vector3(0, 0, 1))
            .Ease(EaseType.EaseInBack).OnComplete(playShine));
    }
    
    private void playShine()
    {
        shine.transform.localScale = new Vector3(1, 1, 1);
        shine.gameObject.SetActive(true);
        shine.PlayFromFrame(0);
        HOTween.To(shine.transform, 1.5f, new TweenParms()
            .Prop("localScale", new Vector3(0, 0, 1)).Ease(EaseType.EaseInQuad));
        // Shine shrinks for 1.5 s; the 2 s wait leaves it finished before the next run starts.
        _callDelayer.DelayCall(shineDone, 2f);
    }
    
    private void shineDone()
    {
        _isBusy = false;
        if (_showCollect.Count > 0)
            showCollect();
    }
	
    /// <summary>
    /// Tweens and delayed calls are stopped before the busy flag is cleared. The queue is kept, so
    /// leftover numbers play ahead of newer ones on the next ShowCollect.
    /// </summary>
    public void Reset()
    {
        HOTween.Kill(popup.transform);
        HOTween.Kill(shine.transform);
        _callDelayer.Cancel();
        _isBusy = false;
        smallExplosion.gameObject.SetActive(false);
        popup.transform.localScale = new Vector3(0, 0, 1);
        shine.gameObject.SetActive(false);
    }
}
