// Stand-in for 2D Toolkit's tk2dSpriteCollectionData: the sprites of a collection, found by index or name.
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

	/// <summary>The index of the first sprite with that name, or -1.</summary>
	public int GetSpriteIdByName(string name)
	{
		for (int i = 0; spriteDefinitions != null && i < spriteDefinitions.Length; i++)
		{
			if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name)
			{
				return i;
			}
		}
		return -1;
	}
}
