/*
 * Moves a bullet along an outward spiral around its starting local position; a negative start time
 * holds it at the center as a delay.
 */
using UnityEngine;

public class BulletHellBullet : MonoBehaviour 
{
	float _x = 0.0f;
	float _y = 0.0f;
	
	Vector2 _center;
	
	float _rotation = 0.0f;
	
	public float rotation = 0.0f;
	
	float _time = 0.0f;
	public float time = 0.0f;
	
	void Start()
	{
		_center = transform.localPosition;
		_rotation = rotation;
		_time = time;
	}
	
	void Update()
	{
	 	_time += Time.deltaTime * 0.75f;
		if (_time >= 0.0f)
		{
			// Radius grows 8 units and angle 35 degrees per unit of _time, which runs at 0.75 of
			// real time; e.g. _time 2 gives radius 16 at rotation + 70 degrees.
			_rotation = rotation + 35.0f * _time;
			
			_x = _time * 8.0f * Mathf.Cos(_rotation * Mathf.PI / 180.0f);
			_y = _time * 8.0f * Mathf.Sin(_rotation * Mathf.PI / 180.0f);
		}
		else
		{
			_x = 0.0f;
			_y = 0.0f;
		}
		
		transform.localPosition = new Vector3(_center.x + _x, _center.y + _y, transform.localPosition.z);
	}
	
	public void Destroy()
	{
		Destroy(gameObject);
	}
}
