/*
 * An AI hero is driven through AIControls by three self-rescheduling timers: walking toward the
 * target's x, picking a new downward aim, and switching fire on and off in random bursts.
 * _isAttacking gates all of them, so each stops rescheduling once it is false. StopAttacking
 * cancels pending calls and releases movement and fire, and StartAttacking does nothing if attacks
 * are already running.
 */
using UnityEngine;

public class World5Hero : MonoBehaviour
{
	AIControls _aiControls;
	bool _isAttacking = false;
	
	CallDelayer _fireDelayer;
	CallDelayer _walkDelayer;
	CallDelayer _aimDelayer;
	
	public GameObject target;
	
	Vector2 _aimTarget = Vector2.right;
	
	void Awake()
	{
		_aiControls = GetComponent<AIControls>();
		_fireDelayer = new CallDelayer();
		_walkDelayer = new CallDelayer();
		_aimDelayer = new CallDelayer();
	}
	
	void OnDestroy()
	{
		StopAttacking();
	}

	// Update is called once per frame
	void Update()
	{
		if(_isAttacking)
		{
			_aiControls.SetAim(_aimTarget, 1, 1);
		}
	}
	
	void setWalkDirection()
	{
		if(_isAttacking)
		{
			if(transform.position.x < target.transform.position.x)
			{
				_aiControls.SetHorMove(1, 1);
			}
			else
			{
				_aiControls.SetHorMove(-1, 1);
			}
			
			_walkDelayer.DelayCall(setWalkDirection, Random.Range(1f,2f));
		}
		else
		{
			_aiControls.SetHorMove(0, 0);
		}
	}
	
	void setAimTarget()
	{
		if(_isAttacking)
		{
			if(transform.position.x < target.transform.position.x)
			{
				_aimTarget = new Vector2(Random.Range(-1f, -0.1f), -1).normalized;
			}
			else
			{
				_aimTarget = new Vector2(Random.Range(0.1f, 1f), -1).normalized;
			}
			_aimDelayer.DelayCall(setAimTarget, Random.Range(0.5f,2f));
		}
	}
	
	void startFire()
	{
		if(_isAttacking)
		{
			_aiControls.SetButton(Controls.Button.Fire, true);
			_fireDelayer.DelayCall(stopFire, Random.Range(0.25f,3f));
		}
	}
	
	void stopFire()
	{
		_aiControls.SetButton(Controls.Button.Fire, false);
		
		if(_isAttacking)
		{
			_fireDelayer.DelayCall(startFire, Random.Range(0.25f,1f));
		}
	}
	
	public void StartAttacking()
	{
		if(!_isAttacking)
		{
			_isAttacking = true;
			setAimTarget();
			setWalkDirection();
			// The first fire uses a separate delayer that StopAttacking does not cancel; startFire
			// checks _isAttacking itself.
			new CallDelayer().DelayCall(startFire, 1f);
		}
	}
	
	public void StopAttacking()
	{
		if(_isAttacking)
		{
			_isAttacking = false;
			_fireDelayer.Cancel();
			_walkDelayer.Cancel();
			_aimDelayer.Cancel();
			setWalkDirection();
			stopFire();
		}
	}
}
