using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class Boss : MonoBehaviour 
{
	protected SceneManager _sceneManager;
	protected SoundManager _soundManager;
	protected GameCam _gameCam;
	protected Level _level;

	private Hero _closestTarget;
	private float _closestTargetTimer = 1;

	
	protected virtual void Awake()
	{
		_sceneManager = ObjectPool.sceneManager;
		_soundManager = ObjectPool.soundManager;
	}
	
	protected virtual void OnDestroy()
	{
	}
	
	protected virtual void Start()
	{
		_level = _sceneManager.currentLevelLoader.level;
		_gameCam = _level.gameCam;
	}
	
	protected virtual void Update()
	{
		updateClosestTarget();
	}

	protected virtual void FixedUpdate()
	{
	}
	
	private void updateClosestTarget()
	{
		List<Hero> heroes = _level.heroes;

		// Clears the target when there are no heroes or the current one is inactive, forcing a new
		// search this frame.
		if (heroes.Count <= 0 || (_closestTarget != null && !_closestTarget.gameObject.activeSelf || _closestTarget != null && _closestTarget.gameObject == null))
		{
			_closestTarget = null;
			_closestTargetTimer = 0;
		}

		// Re-searches at most about once per second while a target exists, so a closer hero is not
		// picked up at once.
		if (_closestTarget == null || _closestTargetTimer >= 1)
		{
			for (int i = 0; i < heroes.Count; ++i)
			{
				if (heroes[i].gameObject.activeSelf == false)
					continue;

				// Inactive heroes are skipped, so the target stays null when none are active.
				if (_closestTarget == null || Vector2.Distance(transform.position, heroes[i].transform.position) < Vector2.Distance(transform.position, _closestTarget.transform.position))
				{
					_closestTarget = heroes[i];
					_closestTargetTimer = 0;
				}
			}
		}

		_closestTargetTimer += Time.deltaTime;
	}
	
	protected Transform findClosestTarget()
	{
		// Reacts at once if the target was deactivated since the last Update.
		if (_closestTarget != null && _closestTarget.gameObject != null && !_closestTarget.gameObject.activeSelf)
		{
			// The targeted hero was deactivated.
			// Find a new target immediately.
			updateClosestTarget();
		}

		return _closestTarget == null ? null : _closestTarget.transform;
	}
	
	protected Transform findRandomTarget()
	{
        // Only active heroes are candidates; returns null when none are active.
        List<Hero> heroes = _level.heroes.FindAll(hero => hero.gameObject.activeSelf);
        if (heroes.Count > 0)
        {
            return heroes[UnityEngine.Random.Range(0, heroes.Count)].transform;
        }
        return null;
	}
	
	protected Vector3 findGround(Vector3 origin, LayerMask solidGround)
	{
		Ray2D ray = new Ray2D(origin, new Vector2(0, -1));
		RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction, Mathf.Infinity, solidGround);
		if (hit.collider != null)
		{
			return hit.point;
		}
		// With no ground below, the world origin is returned, so callers cannot tell a miss from a
		// hit at the origin.
		return Vector3.zero;
	}
	
	protected Vector3 getPosition(Vector3 pos)
	{
		// Keeps this object's own z so moves never change its depth.
		return new Vector3(pos.x, pos.y, transform.position.z);
	}
	
	protected void setPosition(Vector3 pos)
	{
		transform.position = getPosition(pos); 
	}

	protected Vector3 getPosition(Transform transformX, Transform transformY = null)
	{
		// x comes from transformX and y from transformY when given; z always stays this object's
		// own.
		return new Vector3(transformX.position.x, transformY != null ? transformY.position.y : transformX.position.y, transform.position.z);
	}

	protected void setPosition(Transform transformX, Transform transformY = null)
	{
		transform.position = getPosition(transformX, transformY);
	}
	
	protected PlugVector3Path createPath(Transform[] controlPoints, float zPos)
	{
		Vector3[] controlPoses = new Vector3[controlPoints.Length];
		
		for (int i = 0; i < controlPoints.Length; ++i)
		{
			// All control points are flattened onto the given z plane.
			controlPoses[i] = new Vector3(controlPoints[i].position.x, controlPoints[i].position.y, zPos);
		}
		
		return new PlugVector3Path(controlPoses, PathType.Curved);
	}
	
	public virtual void BeingHitWithBeam(BeamTarget otherBeamTarget, HeroBeamAnimator otherBeamAnimator)
	{
	}
}
