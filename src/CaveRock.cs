using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

public class CaveRock : Boss
{
	private tk2dSprite _sprite;
	public AudioClip rubbleSound;

    protected override void Awake()
    {
        base.Awake();
		_sprite = GetComponent<tk2dSprite>();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

	protected override void Start()
	{
		base.Start();
        // Integer Range excludes the max, so shapes 1 to 7; the sprite name assumes a single
        // digit.
        setShape(Random.Range(1, 8));
    }

	protected override void Update()
	{
		base.Update();
	}

    private void setShape(int shape)
    {
		_sprite.SetSprite("Weasel_Boss_Caverock_0000" + shape);
    }

	private void destroy()
	{
		Destroy(gameObject);
	}
}
