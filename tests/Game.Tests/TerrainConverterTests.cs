using UnityEngine;
using Xunit;

/// <summary>
/// The editor tool that turns an old (Flash) level layout into a terrain's tiles.
/// </summary>
public class TerrainConverterTests : GameTest
{
	[Fact]
	public void FlashTileCodesBecomeTilesOfTheirShapes()
	{
		GameObject go = new GameObject("Terrain");
		TerrainConverter converter = go.AddComponent<TerrainConverter>();
		// Rows run from the top of the level down; concrete (19) is left out.
		converter.flashLevelData = "[[0,16,17,20],[1,2,3,4],[19,2,2,2]]";
		converter.usePrimaryTiles = true;
		converter.useSecondaryTiles = true;
		converter.useWaterTiles = true;
		converter.Convert();

		TerrainGenerator terrain = go.GetComponent<TerrainGenerator>();
		Assert.Equal(4, terrain.width);
		Assert.Equal(3, terrain.height);
		TerrainTile.Shape[,] expected = {
			{ TerrainTile.Shape.Empty, TerrainTile.Shape.Full, TerrainTile.Shape.Full, TerrainTile.Shape.Full },
			{ TerrainTile.Shape.Full, TerrainTile.Shape.Full, TerrainTile.Shape.TopSlopeDown, TerrainTile.Shape.TopSlopeUp },
			{ TerrainTile.Shape.Empty, TerrainTile.Shape.BottomSlopeUp, TerrainTile.Shape.BottomSlopeDown, TerrainTile.Shape.Full }
		};
		for (int y = 0; y < 3; y++) {
			for (int x = 0; x < 4; x++) {
				TerrainTile tile = terrain.GetTile(x, y);
				Assert.Equal(expected[y, x], tile.shape);
				Assert.Equal(new Vector2(x, y), new Vector2(tile.x, tile.y));
			}
		}

		// Built, each tile is solid where its shape is: a floor slope fills its lower half.
		bool built = false;
		terrain.onBuildComplete += t => built = true;
		terrain.Initialize(null, converter);
		Assert.True(EngineHost.RunUntil(() => built, 120));
		Assert.NotNull(Physics2D.OverlapPoint(new Vector2(1.5f, 0.5f)));
		Assert.Null(Physics2D.OverlapPoint(new Vector2(0.5f, 0.5f)));
		Assert.NotNull(Physics2D.OverlapPoint(new Vector2(2.2f, 1.2f)));
		Assert.Null(Physics2D.OverlapPoint(new Vector2(2.8f, 1.8f)));
		Assert.NotNull(Physics2D.OverlapPoint(new Vector2(3.8f, 1.2f)));
		Assert.Null(Physics2D.OverlapPoint(new Vector2(3.2f, 1.8f)));
	}
}
