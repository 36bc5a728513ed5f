/*
 * Rebuilds a grid of prefab copies under this object. Tile first destroys every existing child,
 * then places horizontalNum by verticalNum instances at fixed spacing from startX and startY. Each
 * instance can get random position jitter, mirroring and a random sprite.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BackgroundTiler : MonoBehaviour
{
    public GameObject prefab;
    public int horizontalNum = 10;
    public int verticalNum = 1;
    public float startX;
    public float startY;
    public float horizontalDistance = 2;
    public float verticalDistance;
    public float xRandomOffset;
    public float yRandomOffset;
    public bool randomMirrorX;
    public bool randomMirrorY;
    public bool randomSprite;

    public void Tile()
    {
        // Children are gathered into a list first and destroyed afterwards, so the transform is
        // not changed while it is being iterated; DestroyImmediate removes them at once rather
        // than at the end of the frame.
        List<GameObject> destroyObjects = new List<GameObject>();

        foreach (Transform child in transform)
        {
            destroyObjects.Add(child.gameObject);
        }

        destroyObjects.ForEach(element =>
        {
            DestroyImmediate(element);
        });

        for (int x = 0; x < horizontalNum; x++)
        {
            for (int y = 0; y < verticalNum; y++)
            {
                GameObject piece = (GameObject)Instantiate(prefab);
                piece.transform.parent = this.transform;

                // Jitter is centred on the grid point: with xRandomOffset 1 a piece moves by up to
                // half a unit either way.
                float xRandOffset = UnityEngine.Random.Range(-xRandomOffset / 2, xRandomOffset / 2);
                float yRandOffset = UnityEngine.Random.Range(-yRandomOffset / 2, yRandomOffset / 2);

                // Example: startX 0, horizontalDistance 2 and x 3 give local x 6 before jitter; z
                // is always 0.
                piece.transform.localPosition = new Vector3(startX + x * horizontalDistance + xRandOffset, startY + y * verticalDistance + yRandOffset, 0);

                // Random.Range with int bounds excludes the upper bound, so this is a 50% coin
                // flip; mirroring sets the axis scale to exactly -1 rather than negating it.
                if (randomMirrorX && UnityEngine.Random.Range(0, 2) == 1)
                {
                    piece.transform.localScale = new Vector3(-1, piece.transform.localScale.y, piece.transform.localScale.z);
                }

                if (randomMirrorY && UnityEngine.Random.Range(0, 2) == 1)
                {
                    piece.transform.localScale = new Vector3(piece.transform.localScale.x, -1, piece.transform.localScale.z);
                }

                if (randomSprite && piece.GetComponent<tk2dSprite>() != null)
                {
                    tk2dSprite sprite = piece.GetComponent<tk2dSprite>();
                    // Picks a uniform random index across every sprite definition in the sprite's
                    // collection.
                    int numSprites = sprite.Collection.spriteDefinitions.Length;
                    piece.GetComponent<tk2dSprite>().SetSprite(UnityEngine.Random.Range(0, numSprites));
                }
            }
        }
    }
}
