using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One camera target that GameCam blends with others by followPercentage. Each physics step it
/// eases its transform toward a goal: the centre of its active follow points, kept inside the
/// CamBounds on this object, plus offset. GameCam reads the transform's position and the camera's
/// orthographicSize.
/// </summary>
[RequireComponent(typeof(Camera))]
public class FollowCam : MonoBehaviour {
	/// <summary>
	/// Share of the remaining distance covered per second; at 0.02 s a step that is a tenth.
	/// </summary>
	private const float FOLLOW_SPEED = 5f;

	/// <summary>
	/// Weight in GameCam's blend; HOTween tweens it by name ("followPercentage").
	/// </summary>
	public float followPercentage;
	/// <summary>
	/// Screen roll in degrees, tweened by name ("rotation") from GameCam.Rotate. At 90 or 270 the
	/// view's world width and height swap for the bounds.
	/// </summary>
	public float rotation;
	public Vector2 offset;

	/// <summary>
	/// When set, Level hands over its own list of hero and entrance points.
	/// </summary>
	public bool followHeroCamFollowPoints = true;
	public List<CamFollowPoint> camFollowPoints = new List<CamFollowPoint>();

	public CamBounds[] camBounds { get { return GetComponents<CamBounds>(); } }

	private float _disabledTime;

	private void FixedUpdate() {
		if (_disabledTime > 0) {
			_disabledTime -= Time.deltaTime;
			return;
		}

		Vector2 position = transform.position;
		Vector2 goal = getGoalPosition();
		if (goal != position) {
			setPosition(Vector2.Lerp(position, goal, Mathf.Min(1f, FOLLOW_SPEED * Time.deltaTime)));
		}
	}

	public void SnapToGoalPosition() {
		setPosition(getGoalPosition());
	}

	/// <summary>
	/// The cam stays where it is for that many seconds; SnapToGoalPosition still moves it.
	/// </summary>
	public void TemporarilyDisable(float seconds) {
		_disabledTime = seconds;
	}

	public void Translate(int dx, int dy) {
		transform.position += new Vector3(dx, dy, 0);
	}

	private void setPosition(Vector2 position) {
		transform.position = new Vector3(position.x, position.y, transform.position.z);
	}

	/// <summary>
	/// With no active point the cam stays put. Otherwise the centre of the box around the active
	/// points goes through the bounds that contains it (the nearest bounds when none does), then
	/// the offset is added.
	/// </summary>
	private Vector2 getGoalPosition() {
		Vector2 current = transform.position;
		if (camFollowPoints == null) {
			return current;
		}

		bool found = false;
		Vector2 min = Vector2.zero;
		Vector2 max = Vector2.zero;
		foreach (CamFollowPoint camFollowPoint in camFollowPoints) {
			if (camFollowPoint == null || !camFollowPoint.isActive) {
				continue;
			}
			Vector2 p = camFollowPoint.GetPosition();
			if (!found) {
				min = max = p;
				found = true;
			} else {
				min = Vector2.Min(min, p);
				max = Vector2.Max(max, p);
			}
		}
		if (!found) {
			return current;
		}

		Vector2 goal = (min + max) * 0.5f;
		CamBounds camBounds = findCamBounds(goal);
		if (camBounds != null) {
			goal = applyBounds(camBounds, goal, current);
		}
		return goal + offset;
	}

	private CamBounds findCamBounds(Vector2 point) {
		CamBounds nearest = null;
		float nearestDistance = float.MaxValue;
		foreach (CamBounds camBounds in GetComponents<CamBounds>()) {
			Rect r = camBounds.bounds;
			if (r.Contains(point)) {
				return camBounds;
			}
			float dx = Mathf.Max(r.xMin - point.x, 0f, point.x - r.xMax);
			float dy = Mathf.Max(r.yMin - point.y, 0f, point.y - r.yMax);
			float distance = dx * dx + dy * dy;
			if (distance < nearestDistance) {
				nearestDistance = distance;
				nearest = camBounds;
			}
		}
		return nearest;
	}

	/// <summary>
	/// An axis that is not followed keeps the cam's current coordinate, and clamps act only on
	/// followed axes. A clamp keeps the view's edge inside the rect; clamped on both sides and
	/// narrower than the view, the rect is centred. Example: bounds x 0..40, half width 8, goal
	/// x 3 gives x 8.
	/// </summary>
	private Vector2 applyBounds(CamBounds camBounds, Vector2 goal, Vector2 current) {
		Rect r = camBounds.bounds;
		Vector2 halfSize = getHalfViewSize();
		Vector2 result = current;

		switch (camBounds.horizontalSnapPos) {
		case CamBounds.HorizontalSnapPos.Left:
			result.x = r.xMin + halfSize.x;
			break;
		case CamBounds.HorizontalSnapPos.Center:
			result.x = r.center.x;
			break;
		case CamBounds.HorizontalSnapPos.Right:
			result.x = r.xMax - halfSize.x;
			break;
		default:
			if (camBounds.followHorizontal) {
				result.x = clampAxis(goal.x, r.xMin, r.xMax, halfSize.x, camBounds.clampLeft, camBounds.clampRight);
			}
			break;
		}

		if (camBounds.followVertical) {
			result.y = clampAxis(goal.y, r.yMin, r.yMax, halfSize.y, camBounds.clampBottom, camBounds.clampTop);
		}
		return result;
	}

	private static float clampAxis(float value, float min, float max, float halfSize, bool clampMin, bool clampMax) {
		if (clampMin && clampMax && max - min < halfSize * 2f) {
			return (min + max) * 0.5f;
		}
		if (clampMin) {
			value = Mathf.Max(value, min + halfSize);
		}
		if (clampMax) {
			value = Mathf.Min(value, max - halfSize);
		}
		return value;
	}

	/// <summary>
	/// Half the world width and height that the view covers, turned by rotation.
	/// </summary>
	private Vector2 getHalfViewSize() {
		Camera cam = GetComponent<Camera>();
		float halfHeight = cam.orthographicSize;
		float halfWidth = halfHeight * cam.aspect;
		float cos = Mathf.Abs(Mathf.Cos(rotation * Mathf.Deg2Rad));
		float sin = Mathf.Abs(Mathf.Sin(rotation * Mathf.Deg2Rad));
		return new Vector2(cos * halfWidth + sin * halfHeight, sin * halfWidth + cos * halfHeight);
	}
}
