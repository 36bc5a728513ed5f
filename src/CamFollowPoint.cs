using UnityEngine;

/// <summary>
/// A point that follow cams keep in view: its hero's position while it has one, otherwise its own
/// transform's. A keepWithinRect with a size limits the point to that rect.
/// </summary>
public class CamFollowPoint : MonoBehaviour {
	public Hero hero;
	public bool isActive = true;
	public Rect keepWithinRect;

	/// <summary>
	/// HOTween tweens these two by name ("positionX", "positionY").
	/// </summary>
	public float positionX {
		get { return GetPosition().x; }
		set { SetPosition(new Vector2(value, transform.position.y)); }
	}
	public float positionY {
		get { return GetPosition().y; }
		set { SetPosition(new Vector2(transform.position.x, value)); }
	}

	public Vector2 GetPosition() {
		Vector2 position = hero != null ? (Vector2)hero.transform.position : (Vector2)transform.position;
		return keepWithin(position);
	}

	/// <summary>
	/// Moves the transform, keeping its z.
	/// </summary>
	public void SetPosition(Vector2 position) {
		position = keepWithin(position);
		transform.position = new Vector3(position.x, position.y, transform.position.z);
	}

	private Vector2 keepWithin(Vector2 position) {
		if (keepWithinRect.width > 0 && keepWithinRect.height > 0) {
			position.x = Mathf.Clamp(position.x, keepWithinRect.xMin, keepWithinRect.xMax);
			position.y = Mathf.Clamp(position.y, keepWithinRect.yMin, keepWithinRect.yMax);
		}
		return position;
	}
}
