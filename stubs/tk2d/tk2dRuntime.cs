// Stand-in for 2D Toolkit's tile map runtime namespace: the game names it in a using and calls nothing in it.
namespace tk2dRuntime.TileMap
{
	internal static class Placeholder
	{
	}
}
