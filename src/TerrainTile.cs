using System;

/// <summary>
/// One cell of a TerrainGenerator's grid. The cell spans x..x+1 and y..y+1 in the generator's
/// space. A slope's name says where its sloped edge is (Top: a floor, Bottom: a ceiling) and which
/// way that edge runs from left to right (Up: rising, Down: falling); TopSlopeUp and BottomSlopeUp
/// fill a cell together, as do TopSlopeDown and BottomSlopeDown.
/// </summary>
[Serializable]
public class TerrainTile
{
	/// <summary>
	/// The numbers are the digits that a user level's saved grid holds (see UserGeneratedLevel).
	/// </summary>
	public enum Shape
	{
		Empty = 0,
		None = Empty,
		Full = 1,
		TopSlopeUp = 2,
		TopSlopeDown = 3,
		BottomSlopeDown = 4,
		BottomSlopeUp = 5
	}

	public int x;
	public int y;
	public Shape shape = Shape.Empty;
}
