using UnityEngine;

/// <summary>
/// The backdrop of a user level: it holds the level's world and, as a blank placeholder for the
/// world's art, draws one quad over the level's area with this object's material.
/// </summary>
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class UserLevelBackground : MonoBehaviour
{
	[SerializeField] private LevelData.Environment _environment = LevelData.Environment.Forest;

	private Mesh _mesh;

	public LevelData.Environment environment
	{
		get { return _environment; }
		set { _environment = value; }
	}

	/// <summary>
	/// Sizes the quad to the level, from (0, 0) to (levelWidth, levelHeight).
	/// </summary>
	public void Build(UserGeneratedLevel level)
	{
		MeshFilter meshFilter = GetComponent<MeshFilter>();
		if (meshFilter == null)
		{
			return;
		}

		float width = level.levelWidth;
		float height = level.levelHeight;

		if (_mesh == null)
		{
			_mesh = new Mesh();
			_mesh.name = "UserLevelBackground";
		}
		_mesh.Clear();
		_mesh.vertices = new Vector3[] {
			new Vector3(0f, 0f, 0f),
			new Vector3(width, 0f, 0f),
			new Vector3(width, height, 0f),
			new Vector3(0f, height, 0f)
		};
		_mesh.uv = new Vector2[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(1f, 1f), new Vector2(0f, 1f) };
		_mesh.triangles = new int[] { 0, 2, 1, 0, 3, 2 };
		_mesh.RecalculateNormals();
		_mesh.RecalculateBounds();
		meshFilter.sharedMesh = _mesh;
	}

	private void OnDestroy()
	{
		if (_mesh != null)
		{
			Destroy(_mesh);
		}
	}
}
