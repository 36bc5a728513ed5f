/*
 * Builds and maintains respawn points on a tile grid for a level. It turns the level's terrain and
 * items into a flat list of per-cell occupancy records. It then scans that list, for each screen
 * rotation, for cells that have ground on the side counted as below, and stores the results as
 * serialisable spot data. A separate build coroutine turns each data entry into a pooled SafeSpot
 * object parented under this component, and FindClosestSafeSpot queries those objects at run time.
 * The occupancy list is shared state read by the automatic scan, AddSafeSpotData and the enabled
 * checks, so it must be filled before spots are evaluated.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class SafeSpotsGenerator : MonoBehaviour
{
	/// <summary>
	/// Serialisable record for one spot: its cell, the rotation it serves, its group and its flags.
	/// Start and block destruction rewrite only isEnabled, and only for entries with canChange set.
	/// </summary>
	[Serializable]
	public class SafeSpotData
	{
		public enum SafeSpotGroup
		{
			Default,
			Special,
		}

		public int x;
		public int y;
		public Level.ScreenRotation screenRotation;
		public SafeSpotGroup safeSpotGroup;
		public bool canChange;
		public bool isOnFloor;
		public bool isEnabled;

		public SafeSpotData( int x, int y, Level.ScreenRotation screenRotation, bool canChange = false, bool isOnFloor = false, bool isEnabled = true, SafeSpotGroup safeSpotGroup = SafeSpotGroup.Default )
		{
			this.x = x;
			this.y = y;
			this.screenRotation = screenRotation;
			this.canChange = canChange;
			this.isOnFloor = isOnFloor;
			this.isEnabled = isEnabled;
			this.safeSpotGroup = safeSpotGroup;
		}
	}

	/// <summary>
	/// One record per grid cell, produced by setOccupiedTilesData. Terrain sets both isSolid and
	/// isGround, a breakable block sets only isGround, and other items set only isSolid. isDanger
	/// marks acid in the cell or a mine beside it.
	/// </summary>
	[Serializable]
	public class TileOccupiedData
	{
		public int x;
		public int y;
		public bool isSolid;
		public bool isGround;
		public bool isDanger;

		public TileOccupiedData( int x, int y, bool isSolid, bool isGround, bool isDanger )
		{
			this.x = x;
			this.y = y;
			this.isSolid = isSolid;
			this.isGround = isGround;
			this.isDanger = isDanger;
		}
	}

	public delegate void BuildCompleteDelegate( SafeSpotsGenerator safeSpotsGenerator );

	/// <summary>
	/// Raised by build once all spot objects exist. When build yields, subscribers are called after
	/// a further 0.25 second wait.
	/// </summary>
	public event BuildCompleteDelegate onBuildComplete;
	/// <summary>
	/// Raised at the end of SetSafeSpotsAutomatically, likewise after 0.25 seconds when yielding.
	/// Neither delay happens if nobody has subscribed.
	/// </summary>
	public event BuildCompleteDelegate onSetAutomaticallyComplete;

	[SerializeField]
	private int _width;
	[SerializeField]
	private int _height;

	/// <summary>
	/// Rows scanned and kept above _height: the occupancy grid covers rows 0 to _height + 1, and
	/// SetDimensions keeps spots in those rows too.
	/// </summary>
	private const int EXTRA_HEIGHT = 2;

	/// <summary>
	/// Serialised spot definitions. build creates the scene objects in _safeSpots from these
	/// entries, in the same order.
	/// </summary>
	[SerializeField]
	private List<SafeSpotData> _safeSpotsData = new List<SafeSpotData>();
	[SerializeField]
	private List<TileOccupiedData> _occupiedTilesData = new List<TileOccupiedData>();

	[SerializeField]
	private List<SafeSpot> _safeSpots = new List<SafeSpot>();

	/// <summary>
	/// Threshold the coroutine counters must pass before yielding a frame; the setter keeps it at
	/// 0.1 or more.
	/// </summary>
	private float _loadSpeed = 1f;

	public List<SafeSpot> safeSpots
	{
		get
		{
			return this._safeSpots;
		}
	}

	/// <summary>
	/// Re-evaluates isEnabled for every changeable spot against the serialised occupancy grid, so
	/// spots start in the state the stored tiles describe.
	/// </summary>
	private void Start()
	{
		this.updateOccupiedTilesData( this._safeSpotsData.FindAll( delegate ( SafeSpotData element )
		{
			return element.canChange;
		} ).ToArray() );
	}

	private void OnDestroy()
	{
		this.destroy();
	}

	public void Destroy()
	{
		this.destroy();
	}

	/// <summary>
	/// Returns each living spot object to the pool under the same key build takes them from, then
	/// empties the list. Null entries and objects already destroyed are skipped.
	/// </summary>
	private void destroy()
	{
		foreach ( SafeSpot safeSpot in this._safeSpots )
		{
			if ( safeSpot != null && safeSpot.gameObject != null )
			{
				ObjectPool.PutResource( "SafeSpot/SafeSpot", safeSpot.gameObject );
			}
		}

		this._safeSpots.Clear();
	}

	/// <summary>
	/// Only the removed block's own cell loses its ground flag. Breakable blocks never set isSolid,
	/// so nothing else in the grid changes.
	/// </summary>
	public void OnBreakableBlockDestroyed( BreakableBlock breakableBlock )
	{
		TileOccupiedData tileOccupiedData = this._occupiedTilesData.Find( delegate ( TileOccupiedData element )
		{
			return element.x == breakableBlock.itemData.x && element.y == breakableBlock.itemData.y;
		} );
		if ( tileOccupiedData != null )
		{
			tileOccupiedData.isGround = false;
		}

		// A block affects a spot standing on it (y + 1), one in its own cell (y) and one below it
		// (y - 1). Only changeable spots in that column and those three rows are rechecked.
		this.updateOccupiedTilesData( this._safeSpotsData.FindAll( delegate ( SafeSpotData element )
		{
			return element.canChange && element.x == breakableBlock.itemData.x && ( element.y == breakableBlock.itemData.y - 1 || element.y == breakableBlock.itemData.y || element.y == breakableBlock.itemData.y + 1 );
		} ).ToArray() );
	}

	/// <summary>
	/// Requires at least one built spot, since index 0 is read unconditionally. A candidate
	/// replaces the current spot only if both x and y are strictly smaller and it uses Rotate0. For
	/// spots (3,5), (1,6) and (2,2), the first is replaced by (2,2), while (1,6) is skipped because
	/// its y is larger. The first spot is kept whatever its rotation.
	/// </summary>
	public Vector2 FindMostBottomLeftSafeSpotPosition()
	{
		SafeSpot safeSpot = this._safeSpots[ 0 ];
		for ( int i = 0; i < this._safeSpots.Count; i++ )
		{
			if ( this._safeSpots[ i ].x < safeSpot.x && this._safeSpots[ i ].y < safeSpot.y && this._safeSpots[ i ].screenRotation == Level.ScreenRotation.Rotate0 )
			{
				safeSpot = this._safeSpots[ i ];
			}
		}

		return new Vector2( ( float )safeSpot.x, ( float )safeSpot.y );
	}

	/// <summary>
	/// A spot is enabled only if its own cell is not ground, the cell below is ground, and the cell
	/// above is neither ground nor solid. A missing occupancy record for any of the three cells
	/// disables it.
	/// </summary>
	private void updateOccupiedTilesData( SafeSpotData[] changedSafeSpotsData )
	{
		foreach ( SafeSpotData safeSpotData in changedSafeSpotsData )
		{
			SafeSpotData localSafeSpotData = safeSpotData;
			safeSpotData.isEnabled = ( this._occupiedTilesData.Find( delegate ( TileOccupiedData t )
			{
				return t.x == localSafeSpotData.x && t.y == localSafeSpotData.y && !t.isGround;
			} ) != null && this._occupiedTilesData.Find( delegate ( TileOccupiedData t )
			{
				return t.x == localSafeSpotData.x && t.y == localSafeSpotData.y - 1 && t.isGround;
			} ) != null && this._occupiedTilesData.Find( delegate ( TileOccupiedData t )
			{
				return t.x == localSafeSpotData.x && t.y == localSafeSpotData.y + 1 && !t.isGround && !t.isSolid;
			} ) != null );
		}
	}

	public int width
	{
		get {
			return this._width;
		}
	}

	public int height
	{
		get {
			return this._height;
		}
	}

	public float loadSpeed
	{
		set
		{
			// Values below 0.1 are raised to 0.1. Smaller values mean the coroutines yield more
			// often.
			this._loadSpeed = Mathf.Max( 0.1f, value );
		}
	}

	public List<SafeSpotData> safeSpotsData
	{
		get
		{
			return this._safeSpotsData;
		}
	}

	public List<TileOccupiedData> occupiedTilesData
	{
		get
		{
			return this._occupiedTilesData;
		}
	}

	// Will remove safe spots out of the level's dimensions
	public void SetDimensions( int width, int height )
	{
		this._width = width;
		this._height = height;

		// Out-of-range spots are collected first and removed in a second pass, since removing
		// while indexing forward would skip the entry after each removal. Only x >= width or y >=
		// height + 2 count, so negative coordinates are kept. With width 10 and height 8, x = 10
		// or y = 10 is removed, but y = 9 stays.
		List<SafeSpotData> outOfBoundSafeSpotsData = new List<SafeSpotData>();
		for ( int i = 0; i < this._safeSpotsData.Count; i++ )
		{
			if ( this._safeSpotsData[ i ].x >= this._width || this._safeSpotsData[ i ].y >= this._height + EXTRA_HEIGHT )
			{
				outOfBoundSafeSpotsData.Add( this._safeSpotsData[ i ] );
			}
		}

		for ( int i = 0; i < outOfBoundSafeSpotsData.Count; i++ )
		{
			this._safeSpotsData.Remove( outOfBoundSafeSpotsData[ i ] );
		}
	}
	
	/// <summary>
	/// Wraps y = -1 to _height - 1, so a downward wrap never lands in the extra rows. With _height
	/// 8, a spot at y 0 moves to 7.
	/// </summary>
	public void MoveDown()
	{
		for ( int i = 0; i < this._safeSpotsData.Count; i++ )
		{
			this._safeSpotsData[ i ].y--;
			if ( this._safeSpotsData[ i ].y < 0 )
			{
				this._safeSpotsData[ i ].y = this._height - 1;
			}
		}
	}

	/// <summary>
	/// Wraps anything past _height - 1 to row 0. With _height 8, a spot in an extra row (y 8 or 9)
	/// also jumps to 0 on its next move up.
	/// </summary>
	public void MoveUp()
	{
		for ( int i = 0; i < this._safeSpotsData.Count; i++ )
		{
			this._safeSpotsData[ i ].y++;
			if ( this._safeSpotsData[ i ].y > this._height - 1 )
			{
				this._safeSpotsData[ i ].y = 0;
			}
		}
	}

	/// <summary>
	/// Wraps x = -1 to _width - 1.
	/// </summary>
	public void MoveLeft()
	{
		for ( int i = 0; i < this._safeSpotsData.Count; i++ )
		{
			this._safeSpotsData[ i ].x--;
			if ( this._safeSpotsData[ i ].x < 0 )
			{
				this._safeSpotsData[ i ].x = this._width - 1;
			}
		}
	}

	/// <summary>
	/// Wraps anything past _width - 1 back to column 0.
	/// </summary>
	public void MoveRight()
	{
		for ( int i = 0; i < this._safeSpotsData.Count; i++ )
		{
			this._safeSpotsData[ i ].x++;
			if ( this._safeSpotsData[ i ].x > this._width - 1 )
			{
				this._safeSpotsData[ i ].x = 0;
			}
		}
	}

	/// <summary>
	/// Without a level argument, exactly one Level must exist in the scene. Otherwise the method
	/// returns and leaves the old grid untouched.
	/// </summary>
	private void setOccupiedTilesData( Level level = null )
	{
		if ( level == null )
		{
			Level[] levels = FindObjectsOfType<Level>();
			if ( levels.Length == 0 || levels.Length > 1 )
			{
				return;
			}

			level = levels[ 0 ];
		}

		// The grid is rebuilt from scratch with y as the outer loop, giving (_height + 2) × _width
		// records in row order.
		this._occupiedTilesData.Clear();
		for ( int y = 0; y < this._height + EXTRA_HEIGHT; y++ )
		{
			for ( int x = 0; x < this._width; x++ )
			{
				bool isSolid = false;
				bool isGround = false;
				bool isDanger = false;

				foreach ( TerrainGenerator tGen in level.terrainGenerators )
				{
					// Water, acid and grid generators never make a cell solid. Any other generator
					// with a shaped tile makes the cell solid and ground, while acid only
					// contributes danger.
					if ( !tGen.isWater && !tGen.isAcid && !tGen.isGrid )
					{
						TerrainTile terrainTile = tGen.tiles.Find( delegate( TerrainTile element )
						{
							return element.x == x && element.y == y;
						} );
						if ( terrainTile != null && terrainTile.shape != TerrainTile.Shape.None )
						{
							isSolid = true;
							isGround = true;
						}
					}
					if ( tGen.isAcid )
					{
                        TerrainTile terrainTile = tGen.tiles.Find(delegate( TerrainTile element )
						{
							return element.x == x && element.y == y;
						} );
						if ( terrainTile != null && terrainTile.shape != TerrainTile.Shape.None )
						{
							isDanger = true;
						}
					}
				}

				ItemsGenerator.ItemData itemData = level.itemsGenerator.itemData.Find( delegate( ItemsGenerator.ItemData element )
				{
					return element.x == x && element.y == y;
				} );
				// Breakable blocks give ground only, so spots above them can be disabled when the
				// block breaks. Every other item type makes the cell solid.
				if ( itemData != null )
				{
					if ( itemData.itemType != ItemsGenerator.ItemType.BreakableBlock )
					{
						isSolid = true;
					}
					if ( itemData.itemType == ItemsGenerator.ItemType.BreakableBlock )
					{
						isGround = true;
					}
				}

				// A mine or guts mine in any of the four orthogonal neighbours marks the cell as
				// dangerous. A mine in the cell itself only makes it solid, through the item check
				// above.
				if ( !isDanger )
				{
					isDanger |= level.itemsGenerator.itemData.Find( delegate( ItemsGenerator.ItemData element )
					{
						return element.x == x + 1 && element.y == y && ( element.itemType == ItemsGenerator.ItemType.Mine || element.itemType == ItemsGenerator.ItemType.GutsMine );
					} ) != null ||
					level.itemsGenerator.itemData.Find( delegate( ItemsGenerator.ItemData element )
					{
						return element.x == x - 1 && element.y == y && ( element.itemType == ItemsGenerator.ItemType.Mine || element.itemType == ItemsGenerator.ItemType.GutsMine );
					} ) != null ||
					level.itemsGenerator.itemData.Find( delegate( ItemsGenerator.ItemData element )
					{
						return element.x == x && element.y == y + 1 && ( element.itemType == ItemsGenerator.ItemType.Mine || element.itemType == ItemsGenerator.ItemType.GutsMine );
					} ) != null ||
					level.itemsGenerator.itemData.Find( delegate( ItemsGenerator.ItemData element )
					{
						return element.x == x && element.y == y - 1 && ( element.itemType == ItemsGenerator.ItemType.Mine || element.itemType == ItemsGenerator.ItemType.GutsMine );
					} ) != null;
				}

				this._occupiedTilesData.Add( new TileOccupiedData( x, y, isSolid, isGround, isDanger ) );
			}
		}
	}
	
	/// <summary>
	/// The level size is the largest width and height over all terrain generators and the items
	/// generator. With terrain 20×12 and items 24×10, the grid is 24 wide by 12 high plus the extra
	/// rows.
	/// </summary>
	public IEnumerator SetSafeSpotsAutomatically( Level level = null, bool useYield = false )
	{
		int width = 0;
		int height = 0;

		if ( level == null )
		{
			Level[] levels = FindObjectsOfType<Level>();
			if ( levels.Length == 0 || levels.Length > 1 )
			{
				Debug.LogWarning( "no levels found?" + levels.Length );
				yield break;
			}

			level = levels[ 0 ];
		}

		foreach ( TerrainGenerator terrainGenerator in level.terrainGenerators )
		{
			width = Mathf.Max( width, terrainGenerator.width );
			height = Mathf.Max( height, terrainGenerator.height );
		}

		width = Mathf.Max( width, level.itemsGenerator.width );
		height = Mathf.Max( height, level.itemsGenerator.height );

		// SetDimensions trims old spots first, but the list is cleared right after the grid is
		// rebuilt, so every spot afterwards comes from this scan.
		this.SetDimensions( width, height );
		this.setOccupiedTilesData( level );

		this._safeSpotsData.Clear();

		if ( useYield )
		{
			yield return new WaitForSeconds( 0.1f );
		}

		float counter = 0;

		// Each cell is tested once per rotation, so a cell can gain up to one spot per rotation
		// value.
		foreach ( Level.ScreenRotation screenRotation in Enum.GetValues( typeof( Level.ScreenRotation ) ) )
		{
			for ( int i = 0; i < this._occupiedTilesData.Count; i++ )
			{
				int x = this._occupiedTilesData[ i ].x;
				int y = this._occupiedTilesData[ i ].y;

				bool isWithinBounds = false;
				// A cell counts only if it lies inside the bounds of some CamBounds component on
				// any of the level's follow cameras.
				foreach ( FollowCam followCam in level.followCams )
				{
					CamBounds[] camBoundsArray = followCam.GetComponents< CamBounds >();
					for ( int j = 0; j < camBoundsArray.Length; j++ )
					{
						if ( camBoundsArray[ j ].bounds.Contains( new Vector2( this._occupiedTilesData[ i ].x, this._occupiedTilesData[ i ].y ) ) )
						{
							isWithinBounds = true;
						}
					}
				}

				if ( isWithinBounds )
				{
					// For every rotation, the cell must be non-solid, its neighbour on the floor
					// side must be ground, and the opposite neighbour must be non-solid. Rotate0
					// uses y - 1 as the floor side, Rotate90 uses x + 1, Rotate180 uses y + 1 and
					// Rotate270 uses x - 1. Edge cells fail when the needed neighbour record does
					// not exist.
					if ( ( screenRotation == Level.ScreenRotation.Rotate0 &&
                           this._occupiedTilesData.Find(delegate( TileOccupiedData t )
						{
							return t.x == x && t.y == y && !t.isSolid;
						} ) != null &&
						this._occupiedTilesData.Find( delegate( TileOccupiedData t )
						{
							return t.x == x && t.y == y - 1 && t.isGround;
						} ) != null &&
						this._occupiedTilesData.Find( delegate( TileOccupiedData t )
						{
							return t.x == x && t.y == y + 1 && !t.isSolid;
						} ) != null )
						||
						( screenRotation == Level.ScreenRotation.Rotate90 &&
						  this._occupiedTilesData.Find( delegate( TileOccupiedData t )
						{
							return t.x == x && t.y == y && !t.isSolid;
						} ) != null &&
						this._occupiedTilesData.Find( delegate( TileOccupiedData t )
						{
							return t.x == x + 1 && t.y == y && t.isGround;
						} ) != null &&
						this._occupiedTilesData.Find( delegate( TileOccupiedData t )
						{
							return t.x == x - 1 && t.y == y && !t.isSolid;
						} ) != null )
						||
						( screenRotation == Level.ScreenRotation.Rotate180 &&
						  this._occupiedTilesData.Find( delegate( TileOccupiedData t )
						{
							return t.x == x && t.y == y && !t.isSolid;
						} ) != null &&
						this._occupiedTilesData.Find( delegate( TileOccupiedData t )
						{
							return t.x == x && t.y == y + 1 && t.isGround;
						} ) != null &&
						this._occupiedTilesData.Find( delegate( TileOccupiedData t )
						{
							return t.x == x && t.y == y - 1 && !t.isSolid;
						} ) != null )
						||
						( screenRotation == Level.ScreenRotation.Rotate270 &&
						  this._occupiedTilesData.Find( delegate( TileOccupiedData t )
						{
							return t.x == x && t.y == y && !t.isSolid;
						} ) != null &&
						this._occupiedTilesData.Find( delegate( TileOccupiedData t )
						{
							return t.x == x - 1 && t.y == y && t.isGround;
						} ) != null &&
						this._occupiedTilesData.Find( delegate( TileOccupiedData t )
						{
							return t.x == x + 1 && t.y == y && !t.isSolid;
						} ) != null ) )
					{
						// Dangerous cells are skipped. Passing false keeps AddSafeSpotData from
						// rebuilding the whole grid on every call.
						if ( this._occupiedTilesData.Find( delegate( TileOccupiedData element )
						{
							return element.x == x && element.y == y && !element.isDanger;
						} ) != null )
                        {
                            AddSafeSpotData(x, y, screenRotation, SafeSpotData.SafeSpotGroup.Default, false);
                        }
					}

					// The counter grows only for in-bounds cells. With loadSpeed 1, the coroutine
					// yields a frame after roughly every ten such cells.
					counter += 0.1f;
					if ( useYield && counter > this._loadSpeed )
					{
						counter = 0;
						yield return null;
					}
				}
			}
		}

		if ( this.onSetAutomaticallyComplete != null )
		{
			if ( useYield )
			{
				yield return new WaitForSeconds( 0.25f );
			}
			this.onSetAutomaticallyComplete( this );
		}
	}

    /// <summary>
    /// When asked, the grid is first rebuilt from the single Level in the scene. The floor and rest
    /// flags are computed only when the upright test passes, whatever screenRotation is given;
    /// otherwise both stay false.
    /// </summary>
    public void AddSafeSpotData(int x, int y, Level.ScreenRotation screenRotation, SafeSpotData.SafeSpotGroup safeSpotGroup, bool updateOccupiedTilesData = true)
    {
        if (updateOccupiedTilesData)
        {
            this.setOccupiedTilesData();
        }

        bool isOnFloor = false;
        bool isRestCandidate = false;
        if (this._occupiedTilesData.Find(delegate(TileOccupiedData element)
        {
            return element.x == x && element.y == y && !element.isSolid;
        }) != null &&
            this._occupiedTilesData.Find(delegate(TileOccupiedData element)
            {
                return element.x == x && element.y == y - 1 && element.isGround;
            }) != null &&
            this._occupiedTilesData.Find(delegate(TileOccupiedData element)
            {
                return element.x == x && element.y == y + 1 && !element.isSolid;
            }) != null)
        {
            // With ground below, isOnFloor holds when the cell itself is ground or the cell below
            // is not solid, which in this grid means a breakable block. isRestCandidate holds when
            // the cell below is solid terrain. A spot above a breakable block gets isOnFloor true
            // and isRestCandidate false; above plain terrain it is the reverse.
            isOnFloor = this._occupiedTilesData.Find(delegate(TileOccupiedData element)
            {
                return element.x == x && element.y == y && element.isGround;
            }) != null || this._occupiedTilesData.Find(delegate(TileOccupiedData element)
            {
                return element.x == x && element.y == y - 1 && !element.isSolid;
            }) != null;
            isRestCandidate = this._occupiedTilesData.Find(delegate(TileOccupiedData element)
            {
                return element.x == x && element.y == y - 1 && element.isSolid;
            }) != null;
        }

		// New spots are always enabled and appended after existing ones, with no check for a
		// duplicate cell and rotation.
		this.safeSpotsData.Add( new SafeSpotData( x, y, screenRotation, isOnFloor, isRestCandidate, true, safeSpotGroup ) );
    }

    /// <summary>
    /// Only spots whose canRespawn accepts the rotation and group compete. The smallest Euclidean
    /// distance wins, and ties keep the earlier spot. An empty list logs an error and returns null,
    /// while a list with no matching spot returns null silently.
    /// </summary>
    public SafeSpot FindClosestSafeSpot(Vector2 position, Level.ScreenRotation screenRotation, SafeSpotData.SafeSpotGroup safeSpotGroup)
	{
		if (this.safeSpots.Count > 0)
		{
            SafeSpot safeSpot = null;

            foreach (SafeSpot _safeSpot in this.safeSpots)
			{
                if (_safeSpot.canRespawn(screenRotation, safeSpotGroup))
				{
                    if (safeSpot == null ||
						Vector2.Distance(new Vector2(position.x, position.y), new Vector2(_safeSpot.x, _safeSpot.y)) < Vector2.Distance(new Vector2(position.x, position.y), new Vector2(safeSpot.x, safeSpot.y)))
					{
                        safeSpot = _safeSpot;
					}
				}
			}

            if (safeSpot != null)
            {
                // Marks the chosen spot with a yellow debug circle.
                DebugDraw2D.Circle(safeSpot.transform.position, Vector2.one * 2.5f, Color.yellow, 1f);
            }

            return safeSpot;
		}

		Debug.LogError( "No safe spots in this level!" );

		return null;
	}

	/// <summary>
	/// The caller supplies the MonoBehaviour that runs the coroutine, and build always yields on
	/// this path.
	/// </summary>
	public void Initialize( MonoBehaviour monoBehaviour )
	{
		monoBehaviour.StartCoroutine( this.build( true ) );
	}

	private IEnumerator build( bool useYield = false )
	{
		if ( useYield )
		{
			yield return new WaitForSeconds( 0.1f );
		}

		float counter = 0;

		// Existing objects are destroyed outright rather than returned to the pool as destroy()
		// does, so a rebuild never reuses them.
		if ( this._safeSpots.Count > 0 )
		{
			for ( int i = 0; i < this._safeSpots.Count; i++ )
			{
				DestroyImmediate( _safeSpots[ i ].gameObject );
			}

			this._safeSpots.Clear();
		}

		for ( int i = 0; i < this._safeSpotsData.Count; i++ )
		{
			// Each data entry takes one pooled object, and its local position is set to the centre
			// of its cell. For example, data (3,4) sits at (3.5, 4.5) relative to this generator.
			SafeSpot safeSpot = ObjectPool.GetResource( "SafeSpot/SafeSpot" ).GetComponent< SafeSpot >();
			safeSpot.SetPosition( this._safeSpotsData[ i ].x, this._safeSpotsData[ i ].y );
			safeSpot.SetSafeSpotData( this._safeSpotsData[ i ] );
			safeSpot.gameObject.name = "safespot";
			safeSpot.transform.parent = this.transform;
			safeSpot.transform.localPosition = new Vector3(this._safeSpotsData[ i ].x + 0.5f, this._safeSpotsData[ i ].y + 0.5f, 0f);

			this._safeSpots.Add( safeSpot );

			// The counter grows by one per spot, so with loadSpeed 1 a frame is yielded after
			// every second spot.
			counter++;
			if ( useYield && counter > this._loadSpeed )
			{
				counter = 0;
				yield return null;
			}
		}

		if ( this.onBuildComplete != null )
		{
			if ( useYield )
			{
				yield return new WaitForSeconds( 0.25f );
			}

			this.onBuildComplete( this );
		}
	}
}
