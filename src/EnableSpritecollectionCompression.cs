/*
 * Holds editor-set targets for texture compression, physics engine and maximum atlas wastage, with
 * no behaviour of its own.
 */
using UnityEngine;

public class EnableSpritecollectionCompression : MonoBehaviour 
{
	public tk2dSpriteCollection.TextureCompression targetCompression = tk2dSpriteCollection.TextureCompression.Compressed;
	public tk2dSpriteDefinition.PhysicsEngine targetPhysicsEngine = tk2dSpriteDefinition.PhysicsEngine.Physics2D;
	public float maxAtlasWastage = 0.5f;
	
}
