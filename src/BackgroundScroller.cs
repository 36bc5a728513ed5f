using UnityEngine;

public class BackgroundScroller : MonoBehaviour
{
	public GameCam gameCam;
	public Vector2 moveScale = Vector2.one;
	
	private Camera _camera;
	private Vector2 _offset;
	
	private void Start()
	{
		_camera = gameCam.GetComponent<Camera>();
		
		// The viewport corners are sampled at depth 10, so this gives the visible world size at
		// that distance.
		Vector2 viewportToWorld = _camera.ViewportToWorldPoint(new Vector3(1, 1, 10)) - _camera.ViewportToWorldPoint(new Vector3(0, 0, 10));
		Vector2 center = _camera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 10));
		Vector2 position = Vector3.Scale(center, moveScale);
		// With moveScale (0.5, 0.5) and a 20x10 view, the offset is (5, 2.5).
		_offset = Vector2.Scale(moveScale, viewportToWorld / 2);
		transform.position = new Vector3(position.x, position.y, transform.position.z) + (Vector3)_offset;
	}
	
	private void LateUpdate()
	{
		Vector2 center = _camera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 10));
		Vector2 position = Vector3.Scale(center, moveScale);
		
		// The layer follows the camera centre scaled by moveScale, so smaller scales scroll more
		// slowly.
		transform.position = new Vector3(position.x, position.y, transform.position.z) - (Vector3)_offset;
	}
}
