/*
 * Gives each blurry background sprite a random image from its collection every time its mover
 * repositions it.
 */
using UnityEngine;

public class ScrollingLevelBackground : MonoBehaviour 
{
	public SpriteMover[] blurrySpriteMovers;

	void Start () 
	{
		foreach (SpriteMover spriteMover in blurrySpriteMovers)
		{
			spriteMover.onReposition += onRepositionSpriteMover;
		}
	}
	
	void onRepositionSpriteMover (SpriteMover spriteMover) 
	{
		tk2dSprite sprite = spriteMover.gameObject.GetComponent<tk2dSprite>();
		// Random.Range with int arguments excludes the max, so every definition index can be
		// picked.
		sprite.SetSprite(Random.Range(0, sprite.Collection.spriteDefinitions.Length));
	}
	
	void Update () 
	{
	
	}
}
