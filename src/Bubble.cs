/*
 * Animates a rising bubble that accelerates upward each frame while drifting along a spinning
 * direction. Once its collider trigger stops reporting contact, it plays its animation and
 * destroys itself two seconds later through a CallDelayer.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(tk2dSpriteAnimator))]
[RequireComponent(typeof(ColliderTrigger))]
public class Bubble : MonoBehaviour
{
    private tk2dSpriteAnimator _animator;
    private ColliderTrigger _waterColliderTrigger;

    private CallDelayer _callDelayer;

    private Vector2 _upSpeed = Vector2.zero;
    private static Vector2 ACCELERATION = new Vector2(0, 4);

    private float _rotSpeed;
    private float _rot;

    private bool _waterColliderWasTriggered = true;

    public Bubble()
    {}

    private void Awake()
    {
        _animator = GetComponent<tk2dSpriteAnimator>();
        _waterColliderTrigger = GetComponent<ColliderTrigger>();

        _callDelayer = new CallDelayer();
        // Random scale between half and full size, a random starting angle, and a spin rate of up
        // to one turn per second either way.
        transform.localScale = Vector3.one * UnityEngine.Random.Range(0.5f, 1);
        _rot = UnityEngine.Random.Range(0f, 360f);
        _rotSpeed = UnityEngine.Random.Range(-360f, 360f);
    }

    private void OnDestroy()
    {
        // Kills any pending delayed call so destroy does not run for an object that is already
        // gone.
        _callDelayer.Cancel();
    }

    private void Update()
    {
        _upSpeed += ACCELERATION * Time.deltaTime;
        _rot += _rotSpeed * Time.deltaTime;

        // The circular drift has unit speed along _rot, so the path wobbles while _upSpeed grows
        // by 4 units per second every second.
        transform.position += new Vector3(Mathf.Cos(_rot * Mathf.Deg2Rad), Mathf.Sin(_rot * Mathf.Deg2Rad)) * 1 * Time.deltaTime;
        transform.position += (Vector3)_upSpeed * Time.deltaTime;

        // The flag starts true, so this fires once, on the first frame the trigger reports nothing
        // inside, and is then cleared to stop it repeating.
        if(_waterColliderWasTriggered && !_waterColliderTrigger.isTriggered)
        {
            _waterColliderWasTriggered = false;

            _animator.Play(false);
            _callDelayer.DelayCall(destroy, 2);
        }
    }

    private void destroy()
    {
        Destroy(gameObject);
    }
}
