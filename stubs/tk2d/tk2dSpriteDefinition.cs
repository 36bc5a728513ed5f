// Stand-in for 2D Toolkit's tk2dSpriteDefinition: one sprite of a collection (its name; the art is not here).
using System;

[Serializable]
public class tk2dSpriteDefinition
{
	public enum PhysicsEngine
	{
		Physics3D,
		Physics2D
	}

	public string name = "";
}
