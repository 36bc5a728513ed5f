// Stand-in for 2D Toolkit's editor-side tk2dSpriteCollection: only its texture compression setting type is used.
public class tk2dSpriteCollection
{
	public enum TextureCompression
	{
		Uncompressed,
		Reduced16Bit,
		Compressed
	}
}
