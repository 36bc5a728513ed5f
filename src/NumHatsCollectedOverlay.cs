/*
 * Shows a popup with a user name and a collected/total hat count. It pops in, drifts from its
 * start along a given direction, slows, is pulled back toward the start and then shrinks away.
 * Show sets the texts and starts HOTween tweens on the transform and on this object's speed
 * fields. Update moves the popup each frame from those fields. A delayed hide scales it to zero,
 * then hidden clears the showing flag so Show works again.
 */
using UnityEngine;
using Holoville.HOTween;

public class NumHatsCollectedOverlay : MonoBehaviour
{
    public tk2dTextMesh userNameTextMesh, numCollectedTextMesh;
    
    /// <summary>
    /// Public so HOTween can tween them by name; hidden from the inspector.
    /// </summary>
    [HideInInspector]
    public float _speedX, _speedY, _backSpeed;
    
    private CallDelayer _callDelayer;
    private bool _isShowing = false;
    private Vector2 _direction, _backDirection;
    private Vector2 _position;
    
    private void Awake()
    {
        _callDelayer = new CallDelayer();
        gameObject.SetActive(false);
    }
    
    private void OnDestroy()
    {
        // Drops the pending hide.
        _callDelayer.Cancel();
    }
    
    private void Update()
    {
        if (_isShowing)
        {
            // The pull toward the start builds up in _backDirection and is added to the position
            // unscaled, so it grows into a per-frame step once _backSpeed rises after 2 s.
            _backDirection = _backDirection - _position.normalized * _backSpeed * Time.deltaTime;
            _backDirection *= Mathf.Pow(1, Time.deltaTime);
            _position += new Vector2(_direction.x * _speedX, _direction.y * _speedY) * Time.deltaTime + _backDirection;
            transform.localPosition = 
                new Vector3(_position.x, _position.y, transform.localPosition.z);
        }
    }
    
    public void Show(Vector2 direction, string userName, int hatsCollected, int totalHats)
    {   
        if (!_isShowing)
        {
            _isShowing = true;
            userNameTextMesh.text = userName;
            userNameTextMesh.Commit();
            numCollectedTextMesh.text = 
                hatsCollected.ToString() + "/" + totalHats.ToString();
            numCollectedTextMesh.Commit();
            _position = Vector2.zero;
            _direction = direction;
            HOTween.Kill(transform);
            transform.localPosition =
                new Vector3(0, 0, transform.localPosition.z);
            transform.localScale = new Vector3(0, 0, 0);
            HOTween.To(transform, 0.5f, new TweenParms().Prop("localScale", Vector3.one)
                .Ease(EaseType.EaseOutBack));
            HOTween.Kill(this);
            // x drift stops after 2 s and y drift after 1 s, curving the path.
            _speedX = _speedY = 6f;
            HOTween.To(this, 2f, new TweenParms().Prop("_speedX", 0f).Ease(EaseType.EaseOutQuad));
            HOTween.To(this, 1f, new TweenParms().Prop("_speedY", 0f).Ease(EaseType.EaseOutQuad));
            _backSpeed = 0f;
            _backDirection = Vector2.zero;
            HOTween.To(this, 2f, new TweenParms().Delay(2).Prop("_backSpeed", 1f).Ease(EaseType.EaseInQuad));
            gameObject.SetActive(true);
            _callDelayer.DelayCall(hide, 3f);
        }
    }
    
    private void hide()
    {
        if (_isShowing)
        {        
            HOTween.To(transform, 1f, new TweenParms().Prop("localScale", new Vector3(0, 0, 1))
                .Ease(EaseType.EaseInBack).OnComplete(hidden));
        }
    }
    
    private void hidden()
    {
        if (_isShowing)
        {
            _isShowing = false;
        } 
    }
}
