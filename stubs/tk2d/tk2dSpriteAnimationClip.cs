// Stand-in for 2D Toolkit's tk2dSpriteAnimationClip: a named list of frames with a frame rate and a wrap mode.
using System;

[Serializable]
public class tk2dSpriteAnimationClip
{
	public enum WrapMode
	{
		Loop,
		// Plays the frames before loopStart once, then loops from loopStart to the end.
		LoopSection,
		Once,
		PingPong,
		// Shows the first frame only.
		Single
	}

	public string name = "";
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
	public float fps = 30f;
	public int loopStart;
	public WrapMode wrapMode = WrapMode.Loop;
	// A blank clip played for a name that the library lacks: it does not change the sprite.
	internal bool isPlaceholder;

	public tk2dSpriteAnimationFrame GetFrame(int frame)
	{
		return frames[frame];
	}
}
