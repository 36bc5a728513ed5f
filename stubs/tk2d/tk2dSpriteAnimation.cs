// Stand-in for 2D Toolkit's tk2dSpriteAnimation: a library of clips that animators play from.
using UnityEngine;

public class tk2dSpriteAnimation : MonoBehaviour
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

	/// <summary>The first clip with that name, or null.</summary>
	public tk2dSpriteAnimationClip GetClipByName(string name)
	{
		int id = GetClipIdByName(name);
		return id >= 0 ? clips[id] : null;
	}

	/// <summary>The index of the first clip with that name, or -1.</summary>
	public int GetClipIdByName(string name)
	{
		for (int i = 0; clips != null && i < clips.Length; i++)
		{
			if (clips[i] != null && clips[i].name == name)
			{
				return i;
			}
		}
		return -1;
	}
}
