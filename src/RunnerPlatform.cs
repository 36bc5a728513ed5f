/*
 * One tile of the runner track. Its type and special choose the tile animation and which of the
 * booster, snowman and bomb children is active. Setting either property reapplies both through
 * updateSpriteAnimator. Reset clears the special and the eaten flag and resets the snowman and
 * bomb for reuse.
 */
using UnityEngine;

public class RunnerPlatform : MonoBehaviour
{
    /// <summary>
    /// Compared by the boss with the level's current floor to choose the height it follows.
    /// </summary>
    public int floor;

    private PlatformType _platformType;
    private PlatformSpecial _platformSpecial;

    public World14Level1 world14Level1;

    public tk2dSpriteAnimator spriteAnimator;
    public GameObject booster;
    public SnowMan snowMan;
    public RunnerBomb bomb;

    /// <summary>
    /// Set when the boss eats this platform; cleared in Reset.
    /// </summary>
    public bool wantsToBeDestroyed = false;

    public enum PlatformType { Grass, Cloud, Rocks };
    public enum PlatformSpecial { None, SnowMan, Booster, Bomb };

    public PlatformType platformType
    {
        get
        {
            return _platformType;
        }
        set
        {
            _platformType = value;

            updateSpriteAnimator();
        }
    }

    public PlatformSpecial platformSpecial
    {
        get
        {
            return _platformSpecial;
        }
        set
        {
            _platformSpecial = value;

            updateSpriteAnimator();
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    public void Reset(World14Level1 world14Level1)
    {
        wantsToBeDestroyed = false;

        snowMan.Reset(world14Level1);
        // Writes the backing field directly, so the sprite and child objects are not refreshed
        // until a property is set again.
        _platformSpecial = PlatformSpecial.None;
        spriteAnimator.gameObject.SetActive(true);

        bomb.Reset();
    }

    void updateSpriteAnimator()
    {
        // The base tile plays first and a special variant replaces it. Cloud has no variants, so a
        // snowman or booster on a cloud keeps the plain cloud animation, though its child object
        // is still activated below.
        if(_platformType == PlatformType.Grass)
        {
            spriteAnimator.Play("GrassTile");
            if(_platformSpecial == PlatformSpecial.SnowMan)
            {
                spriteAnimator.Play("GrassTileSnowMan");
            }
            if(_platformSpecial == PlatformSpecial.Booster)
            {
                spriteAnimator.Play("GrassTileBooster");
            }
        }

        if(_platformType == PlatformType.Cloud)
        {
            spriteAnimator.Play("CloudTile");
        }

        if(_platformType == PlatformType.Rocks)
        {
            spriteAnimator.Play("RocksTile");
            if(_platformSpecial == PlatformSpecial.SnowMan)
            {
                spriteAnimator.Play("RocksTileSnowMan");
            }
            if(_platformSpecial == PlatformSpecial.Booster)
            {
                spriteAnimator.Play("RocksTileBooster");
            }
        }

        booster.gameObject.SetActive(_platformSpecial == PlatformSpecial.Booster);
        snowMan.gameObject.SetActive(_platformSpecial == PlatformSpecial.SnowMan);
        bomb.gameObject.SetActive(_platformSpecial == PlatformSpecial.Bomb);

        // Bomb overrides every tile type's animation, so a bomb tile looks the same on grass,
        // cloud or rocks.
        if(_platformSpecial == PlatformSpecial.Bomb)
        {
            spriteAnimator.Play("Bomb");
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
