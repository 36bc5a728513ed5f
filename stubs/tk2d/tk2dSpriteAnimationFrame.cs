// Stand-in for 2D Toolkit's tk2dSpriteAnimationFrame: one frame of a clip (the sprite it shows and the event it carries).
using System;

[Serializable]
public class tk2dSpriteAnimationFrame
{
	public tk2dSpriteCollectionData spriteCollection;
	public int spriteId;
	public bool triggerEvent;
	public string eventInfo = "";
}
