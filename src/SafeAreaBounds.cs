/*
 * Holds the safe-area rectangle, drawn in green every frame, also in the editor. A zero width or
 * height is replaced at Start with one sized from the terrain generators.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SafeAreaBounds : MonoBehaviour
{
	public Rect bounds;

	private void Start()
	{
		if (bounds.width == 0 || bounds.height == 0)
		{
			Debug.LogWarning("SafeAreaBounds are not set! Game will set them automatically", this);

			bounds.x = 1;
			bounds.y = 1;

			TerrainGenerator[] terrainGenerators = FindObjectsOfType<TerrainGenerator>();

			float width = 1;
			float height = 1;

			for (int i = 0, j = terrainGenerators.Length; i < j; ++i)
			{
				TerrainGenerator terrainGenerator = terrainGenerators[i];

				// Size is the largest generator width and height minus 2, at least 1. For example,
				// generators 40x30 and 50x20 give 48 by 28, and no generators give 1 by 1.
				width = Mathf.Max(width, (terrainGenerator.width - 2));
				height = Mathf.Max(height, (terrainGenerator.height - 2));
			}
			
			bounds.width = width;
			bounds.height = height;
		}
	}

	private void Update()
	{
		DebugDraw2D.Rect(bounds, Color.green, 0);
	}
}
