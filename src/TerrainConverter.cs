/*
 * Parses a JSON array of rows of integer tile codes and replaces the sibling TerrainGenerator's
 * size and tile list with one TerrainTile per cell. Each flag enables a group of codes that map to
 * shapes; codes that are not enabled or not listed leave the tile Empty.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

[RequireComponent(typeof(TerrainGenerator))]
public class TerrainConverter : MonoBehaviour
{
	[SerializeField] public string	flashLevelData;
	[SerializeField] public bool		usePrimaryTiles		= false;
	[SerializeField] public bool		useSecondaryTiles	= false;
	[SerializeField] public bool		useConcreteTiles		= false;
	[SerializeField] public bool		useWaterTiles			= false;
	
	// convert from flash level data to tile data
	public void Convert()
	{
		TerrainGenerator	terrainGenerator = GetComponent<TerrainGenerator>();
		
		// parse json
		JSONNode dataParsed = JSON.Parse(flashLevelData);
		
		// setup dimensions
		int height = dataParsed.Count;
		// Width is taken from the first row, so every row is read as that long.
		int	width	= dataParsed[0].Count;
		
		terrainGenerator.SetDimensions(width, height);
		
		// create level
		List<TerrainTile> tiles = new List<TerrainTile>();
		
		// import tiles
		for (int y = height - 1; y >= 0; y--)
		{
			for (int x = 0; x < width; x++)
			{
				// create tile
				TerrainTile tile = new TerrainTile();
				
				tile.x = x;
				// JSON row 0 is the top row: with height 5, JSON row 4 becomes tile row 0, and
				// tiles are added bottom row first.
				tile.y = height - y - 1;
				
				tile.shape = TerrainTile.Shape.Empty;
				
				// The code groups do not overlap, so enabling several flags never makes one group
				// override another.
				int	tileType = dataParsed[y][x].AsInt;
				
				if (usePrimaryTiles)
				{
					// set primary tiles
					if (tileType == 2)
						tile.shape = TerrainTile.Shape.Full;
					
					if (tileType == 3)
						tile.shape = TerrainTile.Shape.TopSlopeDown;
					
					if (tileType == 4)
						tile.shape = TerrainTile.Shape.TopSlopeUp;
				}
				
				if (useSecondaryTiles)
				{
					// set secondary tiles
					if (tileType == 1)
						tile.shape = TerrainTile.Shape.Full;
					
					if (tileType == 16)
						tile.shape = TerrainTile.Shape.BottomSlopeUp;
					if (tileType == 17)
						tile.shape = TerrainTile.Shape.BottomSlopeDown;
				}
				
				if (useConcreteTiles)
				{
					if (tileType == 19)
						tile.shape = TerrainTile.Shape.Full;
				}
				
				if (useWaterTiles)
				{
					if (tileType == 20)
						tile.shape = TerrainTile.Shape.Full;
				}
				
				// add to list
				tiles.Add(tile);
			}
		}
		
		// Replaces the generator's whole tile list rather than merging into it.
		terrainGenerator.tiles = tiles;
		
	}
}
