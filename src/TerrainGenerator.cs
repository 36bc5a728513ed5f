using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns a grid of TerrainTiles into terrain: one mesh on this object's MeshFilter (drawn with
/// whatever material the object has) and 2D colliders on one child object a row. Cell (x, y) spans
/// x..x+1 and y..y+1 in this object's space, and the grid is kept row by row from the bottom-left,
/// so a cell's index is x + y * width.
/// Solid terrain collides on the "SolidGround" layer. Water and acid are triggers that the hero's
/// collider triggers pick up (water on the "Water" layer, acid on this object's own layer); a grid
/// is drawn only. The build lifecycle is the one ItemsGenerator and SafeSpotsGenerator share.
/// </summary>
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class TerrainGenerator : MonoBehaviour
{
	public delegate void BuildCompleteDelegate(TerrainGenerator terrainGenerator);
	public event BuildCompleteDelegate onBuildComplete;

	/// <summary>
	/// The look of the tiles, one or two a world (see UserGeneratedLevel).
	/// </summary>
	public enum TileType
	{
		Grass,
		Rocks,
		Snow,
		SnowRocks,
		Cave,
		Caketown,
		Choco,
		SpaceShip,
		SpaceShipShade,
		Lair,
		Guts,
		GutsRocks,
		Final,
		Bricks
	}

	public bool isAcid;
	public bool isWater;
	public bool isGrid;

	[SerializeField] private int _width;
	[SerializeField] private int _height;
	[SerializeField] private List<TerrainTile> _tiles = new List<TerrainTile>();
	[SerializeField] private TileType _tileType = TileType.Grass;

	private bool _abortBuilding;
	private float _loadSpeed = 1;

	// Raised by destroy, so a build still running on its coroutine host stops.
	private int _buildId;
	private bool _built;
	private Mesh _mesh;
	// The collider object of each row, null for a row with nothing solid.
	private List<GameObject> _rowColliders = new List<GameObject>();

	public int width { get { return _width; } }
	public int height { get { return _height; } }

	public List<TerrainTile> tiles
	{
		get { return _tiles; }
		set { _tiles = value ?? new List<TerrainTile>(); }
	}

	public TileType tileType { get { return _tileType; } }

	public bool abortBuilding { set { _abortBuilding = value; } }

	/// <summary>
	/// Rows built a frame, less one; clamped as ItemsGenerator clamps it.
	/// </summary>
	public float loadSpeed { set { _loadSpeed = Mathf.Max(0.1f, value); } }

	public static int GetTileIndex(int x, int y, int width)
	{
		return x + y * width;
	}

	/// <summary>
	/// Placeholder art: the tile type tints the object's material, when it has one.
	/// </summary>
	public void SetTileType(TileType tileType)
	{
		_tileType = tileType;

		Renderer tileRenderer = GetComponent<Renderer>();
		if (tileRenderer != null && tileRenderer.sharedMaterial != null)
		{
			tileRenderer.material.color = tileColor(tileType);
		}
	}

	private static Color tileColor(TileType tileType)
	{
		switch (tileType)
		{
			case TileType.Grass: return new Color(0.35f, 0.6f, 0.25f);
			case TileType.Rocks: return new Color(0.45f, 0.42f, 0.4f);
			case TileType.Snow: return new Color(0.92f, 0.95f, 1f);
			case TileType.SnowRocks: return new Color(0.6f, 0.65f, 0.72f);
			case TileType.Cave: return new Color(0.4f, 0.3f, 0.25f);
			case TileType.Caketown: return new Color(0.95f, 0.75f, 0.8f);
			case TileType.Choco: return new Color(0.4f, 0.25f, 0.15f);
			case TileType.SpaceShip: return new Color(0.7f, 0.72f, 0.78f);
			case TileType.SpaceShipShade: return new Color(0.45f, 0.47f, 0.52f);
			case TileType.Lair: return new Color(0.35f, 0.2f, 0.4f);
			case TileType.Guts: return new Color(0.7f, 0.25f, 0.3f);
			case TileType.GutsRocks: return new Color(0.5f, 0.2f, 0.22f);
			case TileType.Final: return new Color(0.2f, 0.2f, 0.25f);
			default: return new Color(0.6f, 0.3f, 0.2f);
		}
	}

	/// <summary>
	/// Resizes the grid from the bottom-left corner: cells keep their coordinates, cells beyond the
	/// new width or height are dropped and new cells are empty. Nothing is rebuilt; Crop does that.
	/// </summary>
	public void SetDimensions(int width, int height)
	{
		width = Mathf.Max(0, width);
		height = Mathf.Max(0, height);

		List<TerrainTile> tiles = new List<TerrainTile>(width * height);
		for (int i = 0; i < width * height; i++)
		{
			TerrainTile tile = new TerrainTile();
			tile.x = i % width;
			tile.y = i / width;
			tiles.Add(tile);
		}

		foreach (TerrainTile tile in _tiles)
		{
			if (tile != null && tile.x >= 0 && tile.x < width && tile.y >= 0 && tile.y < height)
			{
				tiles[GetTileIndex(tile.x, tile.y, width)] = tile;
			}
		}

		_width = width;
		_height = height;
		_tiles = tiles;
	}

	public bool HasTile(int x, int y)
	{
		return x >= 0 && x < _width && y >= 0 && y < _height && GetTileIndex(x, y, _width) < _tiles.Count;
	}

	/// <summary>
	/// A cell outside the grid reads as an empty tile that belongs to no grid.
	/// </summary>
	public TerrainTile GetTile(int x, int y)
	{
		if (HasTile(x, y))
		{
			return _tiles[GetTileIndex(x, y, _width)];
		}

		TerrainTile outside = new TerrainTile();
		outside.x = x;
		outside.y = y;
		return outside;
	}

	public TerrainTile GetTile(int tileIndex)
	{
		if (tileIndex >= 0 && tileIndex < _tiles.Count)
		{
			return _tiles[tileIndex];
		}
		return new TerrainTile();
	}

	/// <summary>
	/// Sets the shape of one cell; an index outside the grid is ignored. buildNow rebuilds the
	/// cell's row of colliders and the mesh at once.
	/// </summary>
	public void AddTile(Level level, int tileIndex, TerrainTile.Shape shape, bool buildNow)
	{
		if (tileIndex < 0 || tileIndex >= _tiles.Count)
		{
			return;
		}

		TerrainTile tile = _tiles[tileIndex];
		bool changed = tile.shape != shape;
		tile.shape = shape;

		// Painting repeats the same edit every physics step; an unchanged cell of a built
		// terrain needs no rebuild.
		if (buildNow && (changed || !_built))
		{
			buildRow(tile.y);
			buildMesh();
		}
	}

	/// <summary>
	/// Moves every cell, wrapping around the grid's edges as ItemsGenerator.Translate does.
	/// </summary>
	public void Translate(int translateX, int translateY, bool buildNow)
	{
		if (_width > 0 && _height > 0)
		{
			List<TerrainTile> tiles = new List<TerrainTile>(_tiles);
			foreach (TerrainTile tile in tiles)
			{
				tile.x = ((tile.x + translateX) % _width + _width) % _width;
				tile.y = ((tile.y + translateY) % _height + _height) % _height;
			}
			foreach (TerrainTile tile in tiles)
			{
				_tiles[GetTileIndex(tile.x, tile.y, _width)] = tile;
			}
		}

		if (buildNow)
		{
			buildAll();
		}
	}

	/// <summary>
	/// Called after a resize moved the named edges. SetDimensions has already dropped the cells
	/// beyond them, so the mesh and colliders are rebuilt to the cropped grid.
	/// </summary>
	public void Crop(Level level, bool cropLeft, bool cropRight, bool cropTop, bool cropBottom)
	{
		buildAll();
	}

	/// <summary>
	/// Builds the whole terrain a few rows a frame on the given host's coroutine (this object may
	/// be inactive), then raises onBuildComplete.
	/// </summary>
	public void Initialize(Level level, MonoBehaviour coroutineHost)
	{
		coroutineHost.StartCoroutine(build());
	}

	private IEnumerator build()
	{
		int buildId = _buildId;

		// give a chance for clean to execute first
		yield return new WaitForSeconds(0.1f);
		if (buildId != _buildId || this == null) yield break;

		_built = false;
		clearColliders();

		float counter = 0;
		for (int y = 0; y < _height; y++)
		{
			if (_abortBuilding) break;

			buildRow(y);

			counter++;
			if (counter > _loadSpeed)
			{
				counter = 0;
				yield return null;
				if (buildId != _buildId || this == null) yield break;
			}
		}

		if (!_abortBuilding)
		{
			buildMesh();
			_built = true;
		}

		if (onBuildComplete != null)
		{
			// Delay before announcing completion.
			yield return new WaitForSeconds(0.25f);
			if (buildId != _buildId || this == null) yield break;

			onBuildComplete(this);
		}
	}

	private void buildAll()
	{
		clearColliders();
		for (int y = 0; y < _height; y++)
		{
			buildRow(y);
		}
		buildMesh();
		_built = true;
	}

	/// <summary>
	/// Replaces the row's colliders: one box a run of full cells, one triangle a sloped cell.
	/// </summary>
	private void buildRow(int y)
	{
		if (y < 0)
		{
			return;
		}
		while (_rowColliders.Count <= y)
		{
			_rowColliders.Add(null);
		}
		removeRowColliders(y);

		if (isGrid || y >= _height)
		{
			return;
		}

		GameObject row = null;
		int x = 0;
		while (x < _width)
		{
			TerrainTile.Shape shape = GetTile(x, y).shape;

			if (shape == TerrainTile.Shape.Full)
			{
				int start = x;
				while (x < _width && GetTile(x, y).shape == TerrainTile.Shape.Full)
				{
					x++;
				}
				BoxCollider2D box = getRowObject(ref row, y).AddComponent<BoxCollider2D>();
				box.size = new Vector2(x - start, 1f);
				box.center = new Vector2((start + x) / 2f, y + 0.5f);
				box.isTrigger = isWater || isAcid;
				continue;
			}

			if (shape != TerrainTile.Shape.Empty)
			{
				PolygonCollider2D triangle = getRowObject(ref row, y).AddComponent<PolygonCollider2D>();
				triangle.points = corners(shape, x, y);
				triangle.isTrigger = isWater || isAcid;
			}
			x++;
		}

		_rowColliders[y] = row;
	}

	private GameObject getRowObject(ref GameObject row, int y)
	{
		if (row == null)
		{
			row = new GameObject("Terrain row " + y);
			row.layer = colliderLayer();
			row.transform.parent = transform;
			row.transform.localPosition = Vector3.zero;
			row.transform.localRotation = Quaternion.identity;
			row.transform.localScale = Vector3.one;
		}
		return row;
	}

	private int colliderLayer()
	{
		int layer = -1;
		if (isWater)
		{
			layer = LayerMask.NameToLayer("Water");
		}
		else if (!isAcid)
		{
			layer = LayerMask.NameToLayer("SolidGround");
		}
		return layer >= 0 ? layer : gameObject.layer;
	}

	private void removeRowColliders(int y)
	{
		GameObject row = _rowColliders[y];
		if (row != null)
		{
			// Out of the physics at once; the object itself goes at the end of the frame.
			row.SetActive(false);
			Destroy(row);
		}
		_rowColliders[y] = null;
	}

	private void clearColliders()
	{
		for (int y = 0; y < _rowColliders.Count; y++)
		{
			removeRowColliders(y);
		}
		_rowColliders.Clear();
	}

	/// <summary>
	/// The cell's corners counter-clockwise: a full cell's four, a slope's three.
	/// </summary>
	private static Vector2[] corners(TerrainTile.Shape shape, int x, int y)
	{
		Vector2 bottomLeft = new Vector2(x, y);
		Vector2 bottomRight = new Vector2(x + 1, y);
		Vector2 topRight = new Vector2(x + 1, y + 1);
		Vector2 topLeft = new Vector2(x, y + 1);

		switch (shape)
		{
			case TerrainTile.Shape.TopSlopeUp: return new Vector2[] { bottomLeft, bottomRight, topRight };
			case TerrainTile.Shape.TopSlopeDown: return new Vector2[] { bottomLeft, bottomRight, topLeft };
			case TerrainTile.Shape.BottomSlopeUp: return new Vector2[] { bottomLeft, topRight, topLeft };
			case TerrainTile.Shape.BottomSlopeDown: return new Vector2[] { bottomRight, topRight, topLeft };
			default: return new Vector2[] { bottomLeft, bottomRight, topRight, topLeft };
		}
	}

	/// <summary>
	/// One mesh of every non-empty cell, with UVs of the cell's own 0..1 square.
	/// </summary>
	private void buildMesh()
	{
		MeshFilter meshFilter = GetComponent<MeshFilter>();
		if (meshFilter == null)
		{
			return;
		}

		List<Vector3> vertices = new List<Vector3>();
		List<Vector2> uv = new List<Vector2>();
		List<int> triangles = new List<int>();

		foreach (TerrainTile tile in _tiles)
		{
			if (tile == null || tile.shape == TerrainTile.Shape.Empty)
			{
				continue;
			}

			int first = vertices.Count;
			Vector2[] points = corners(tile.shape, tile.x, tile.y);
			foreach (Vector2 point in points)
			{
				vertices.Add(new Vector3(point.x, point.y, 0f));
				uv.Add(new Vector2(point.x - tile.x, point.y - tile.y));
			}

			// Clockwise, the front face towards a camera looking along +z.
			for (int i = 1; i < points.Length - 1; i++)
			{
				triangles.Add(first);
				triangles.Add(first + i + 1);
				triangles.Add(first + i);
			}
		}

		if (_mesh == null)
		{
			_mesh = new Mesh();
			_mesh.name = "Terrain";
		}
		_mesh.Clear();
		_mesh.vertices = vertices.ToArray();
		_mesh.uv = uv.ToArray();
		_mesh.triangles = triangles.ToArray();
		_mesh.RecalculateNormals();
		_mesh.RecalculateBounds();
		meshFilter.sharedMesh = _mesh;
	}

	private void OnDestroy()
	{
		destroy();
	}

	/// <summary>
	/// Stops a running build and removes the built mesh and colliders; the tiles stay.
	/// </summary>
	public void Destroy()
	{
		destroy();
	}

	private void destroy()
	{
		_buildId++;
		_built = false;
		clearColliders();

		if (_mesh != null)
		{
			MeshFilter meshFilter = GetComponent<MeshFilter>();
			if (meshFilter != null && meshFilter.sharedMesh == _mesh)
			{
				meshFilter.sharedMesh = null;
			}
			Destroy(_mesh);
			_mesh = null;
		}
	}
}
