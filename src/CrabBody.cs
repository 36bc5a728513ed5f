/*
 * Walks the crab body toward the closest target, or its starting position when there is none, once
 * StartMoving is called. It integrates x and y speeds by hand each frame. X speed accelerates
 * toward targets farther than TargetDistance and brakes otherwise, is clamped to MaxSpeed, and
 * drives the leg walkers and wobble. Y speed springs toward GroundDistance above the ground found
 * by a downward raycast. FallDown tweens the tuning fields down and switches y to a direct
 * approach.
 */
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

public class CrabBody : Boss {
	
	public LayerMask solidGround;
	
	public float MoveSpeed = 2f;
	public float MoveOffsetSpeed = 1.5f;
	public float MoveOffsetTime = 2.5f;
	public float TargetDistance = 4f;
	public float GroundDistance = 3.5f;
	public float YSpeed = 4f;
	public float YDamp = 0.1f;
	public float MaxSpeed = 5f;
	public CrabLegWalker[] legWalkers;

	private float _xSpeed;
	private float _ySpeed;
	private float _goalY;
	private float _xPos;
	private float _yPos;
	private Wobble _wobble;
	private bool _movingStarted = false;
	private bool _fallingDown = false;
	
	private Vector2 _baseTargetPosition;
	
	protected override void Awake() {
		base.Awake();
		_baseTargetPosition = transform.position;
		_wobble = GetComponent<Wobble>();
	}

	protected override void Update() {
		base.Update();
		
		Transform target = findClosestTarget();
		Vector2 targetPosition;
		
		if (target != null) {
			targetPosition = target.position;
		}
		else {
			targetPosition = _baseTargetPosition;
		}
		
		if (_movingStarted) {
			_xPos = transform.position.x;
			_yPos = transform.position.y;
			
			if (!_fallingDown) {
				// Example: a target 6 units right with TargetDistance 4 adds MoveSpeed*dt of
				// rightward speed; within 4 units, speed decays toward zero.
				if (Mathf.Abs(targetPosition.x - _xPos) > TargetDistance) {
					if (targetPosition.x > _xPos) {
						_xSpeed += MoveSpeed * Time.deltaTime;
					}
					else {
						_xSpeed -= MoveSpeed * Time.deltaTime;
					}
				}
				else {
					_xSpeed = Mathf.MoveTowards(_xSpeed, 0, MoveSpeed * Time.deltaTime);
				}
				
				// Wobble reaches 15 at full speed; it is skipped while falling, when MaxSpeed
				// heads to zero.
				_wobble.size = Mathf.Abs(15f * _xSpeed / MaxSpeed);
			}
			
			_xSpeed = Mathf.Clamp(_xSpeed, -MaxSpeed, MaxSpeed);
			
			foreach (CrabLegWalker leg in legWalkers) {
				leg.speed = _xSpeed / 2;
			}
		
			Ray2D ray = new Ray2D(transform.position, new Vector3(0, -1));
			RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction, Mathf.Infinity, solidGround);
			if (hit.collider != null) {
				// When the ray hits nothing, _goalY keeps its previous value.
				_goalY = hit.point.y + GroundDistance;
			}
			
			if (_goalY > _yPos) {
				_ySpeed += YSpeed * Time.deltaTime;
			}
			else {
				_ySpeed -= YSpeed * Time.deltaTime;
			}
			
			// Multiplying by YDamp^dt makes damping independent of frame rate; with 0.1, speed
			// shrinks to a tenth over one second.
			_ySpeed *= Mathf.Pow(YDamp, Time.deltaTime);

			_xPos += _xSpeed * Time.deltaTime;
			
			if (_fallingDown) {
				_yPos = Mathf.MoveTowards(_yPos, _goalY, 5f * Time.deltaTime);
			}
			else {
				_yPos += _ySpeed * Time.deltaTime;
			}
			
			// Local x beyond ±5 pushes speed back inward at 2.5 per second squared. While falling
			// past +5, x is instead pulled toward the parent's local x at 5 units a second.
			if (transform.localPosition.x < -5f) {
				_xSpeed += 2.5f * Time.deltaTime;
			}
			if (transform.localPosition.x > 5f) {
				if (_fallingDown) {
					_xPos = Mathf.MoveTowards(_xPos, 0 + transform.parent.localPosition.x, 5f * Time.deltaTime);
				}
				else {
					_xSpeed -= 2.5f * Time.deltaTime;
				}
			}

			transform.position = new Vector3(_xPos, _yPos, transform.position.z);
		}
	}
	
	public void StartMoving() {
		_movingStarted = true;
	}
	
	public void StopMoving() {
		_movingStarted = false;
	}
	
	public void FallDown() {
		// These fields are public so HOTween can tween them by name. MaxSpeed reaching 0 stops
		// horizontal motion through the clamp, and GroundDistance 1.5 lowers the resting height.
		HOTween.To(_wobble, 0.5f, new TweenParms()
			.Prop("size", 0f)
		);
		
		HOTween.To(this, 0.5f, new TweenParms()
			.Prop("MaxSpeed", 0f)
		);
		
		HOTween.To(this, 0.5f, new TweenParms()
			.Prop("GroundDistance", 1.5f)
		);
		
		HOTween.To(this, 0.5f, new TweenParms()
			.Prop("YSpeed", 0f)
		);
		
		_fallingDown = true;
	}
}
