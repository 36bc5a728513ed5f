/*
 * Tilts the object about z from its horizontal speed, measured from the x change since the last
 * frame. Rightward motion tilts negatively, the tilt is clamped to ±maxAngle, and the angle moves
 * toward it at swingSpeed degrees per second.
 */
using UnityEngine;

public class GutsBossAxe : Boss
{
    public float maxAngle = 75f;
    public float quickness = 2f;
    public float swingSpeed = 250f;
    
    private float _lastX;
    
    private float _velocity;
    private float _rotation;
    private float _targetRotation;
    
    protected override void Awake()
    {
        base.Awake();
        
        _lastX = transform.position.x;
    }
    
    protected override void Update()
    {
        base.Update();
        
        _velocity = (transform.position.x - _lastX) / Time.deltaTime;
        
        _lastX = transform.position.x;
        
        // At 20 units/s with quickness 2 the target is -40°; at 50 units/s it would be -100°,
        // clamped to -75°.
        _targetRotation = Mathf.Clamp(-_velocity * quickness, -maxAngle, maxAngle);
        
        _rotation = Mathf.MoveTowards(_rotation, _targetRotation, swingSpeed * Time.deltaTime);
        
        transform.localEulerAngles = new Vector3(0f, 0f, _rotation);
    }
}
