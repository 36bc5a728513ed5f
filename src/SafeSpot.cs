/*
 * Marks a grid position where a hero can respawn. Its trigger notifies any hero that touches it.
 * canRespawn accepts the spot only while nothing is inside the trigger, the spot data is enabled,
 * and its screen rotation (and optionally its group) matches the request. SetPosition and
 * SetSafeSpotData must be called before the position or data are read.
 */
using UnityEngine;

[RequireComponent(typeof(ColliderTrigger))]
public class SafeSpot : MonoBehaviour
{
	private ColliderTrigger _colliderTrigger;
	private Hero _hero;

	private int _x;
	private int _y;

	private SafeSpotsGenerator.SafeSpotData _safeSpotData;

	void Awake()
	{
		_colliderTrigger = GetComponent<ColliderTrigger>();

		_colliderTrigger.onTrigger += handleOnTrigger;
	}

	void OnDestroy()
	{
		_colliderTrigger.onTrigger -= handleOnTrigger;
	}

	void Update()
	{
	}

	void handleOnTrigger(Collider2D otherCollider)
	{
		// Only objects carrying a Hero are reported, though the last lookup is kept in _hero even
		// when it is null.
		_hero = otherCollider.gameObject.GetComponent<Hero>();

		if (_hero != null)
		{
			_hero.OnSafeSpotColliderTrigger(this);
		}
	}

	public void SetPosition(int x, int y)
	{
		_x = x;
		_y = y;
	}

	public void SetSafeSpotData(SafeSpotsGenerator.SafeSpotData safeSpotData)
	{
		_safeSpotData = safeSpotData;
	}

	public Level.ScreenRotation screenRotation
	{
		get { return _safeSpotData.screenRotation; }
	}

	public int x
	{
		get { return _x; }
	}

	public int y
	{
		get { return _y; }
	}


	public bool isWithinCamBoundaries(Camera camera)
	{
		bool isWithinBoundaryX = false;
		bool isWithinBoundaryY = false;
		bool isWithin = false;
		// Projects the spot at depth 1 into screen pixels. Both checks are strict, so a point on
		// an edge, such as x 0, counts as outside.
		Vector2 point = (Vector2) camera.WorldToScreenPoint(new Vector3(transform.position.x, transform.position.y, 1));
		if (point.x > 0 && point.x < camera.pixelWidth)
		{
			isWithinBoundaryX = true;
		}
		if (point.y > 0 && point.y < camera.pixelHeight)
		{
			isWithinBoundaryY = true;
		}

		if (isWithinBoundaryX && isWithinBoundaryY)
		{
			isWithin = true;
		}

		return isWithin;
	}

	public bool canRespawn(Level.ScreenRotation screenRotation, SafeSpotsGenerator.SafeSpotData.SafeSpotGroup safeSpotGroup)
	{
		return (!_colliderTrigger.isTriggered &&
			_safeSpotData.isEnabled &&
			_safeSpotData.screenRotation == screenRotation &&
			_safeSpotData.safeSpotGroup == safeSpotGroup);
	}

	public bool canRespawn(Level.ScreenRotation screenRotation)
	{
		return (!_colliderTrigger.isTriggered &&
		        _safeSpotData.isEnabled &&
		        _safeSpotData.screenRotation == screenRotation);
	}

	public void enable(bool enabled = true)
	{
		_safeSpotData.isEnabled = enabled;
	}

	void OnDrawGizmos()
	{
	}
}
