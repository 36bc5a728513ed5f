/*
 * Scrolls every child sprite leftward as a wrapping field of speed lines whose opacity follows the
 * public alpha. Start collects the children and scatters them over a 32 by 18 area. Only while
 * alpha is above 0, Update moves them 50 units per second and recycles any that pass x = -16 to
 * the right side at a new random height.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpeedLines : MonoBehaviour
{
    private GameManager _gameManager;

    public List<GameObject> speedLines = new List<GameObject>();
    public float alpha = 0.0f;

    void Awake()
    {
        _gameManager = ObjectPool.gameManager;
    }

    // Use this for initialization
    void Start()
    {
        Transform[] transforms = gameObject.GetComponentsInChildren<Transform>();

        foreach(Transform transform in transforms)
        {
            // GetComponentsInChildren also returns this object's own transform, which is excluded
            // here.
            if(transform != null && transform.gameObject != null && transform.gameObject != this.gameObject)
            {
                speedLines.Add(transform.gameObject);
            }
        }

        for(int i = 0; i < speedLines.Count; i++)
        {
            Vector2 position = new Vector2(Random.Range(-16.0f, 16.0f), Random.Range(-9.0f, 9.0f));

            speedLines[i].transform.localPosition = new Vector3(position.x, position.y, 0.0f);
            speedLines[i].GetComponent<tk2dSprite>().color = new Color(1.0f, 1.0f, 1.0f, alpha);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(alpha > 0.0f)
        {
            for(int i = 0; i < speedLines.Count; i++)
            {
                speedLines[i].GetComponent<tk2dSprite>().color = new Color(1.0f, 1.0f, 1.0f, alpha);
                // Scaled by the inverse of gameplayTimeScale; with a scale of 0.5, a line moves
                // twice as far per frame.
                speedLines[i].transform.localPosition += new Vector3(-50.0f, 0.0f, 0.0f) * (Time.deltaTime/_gameManager.gameplayTimeScale);

                if(speedLines[i].transform.localPosition.x < -16.0f)
                {
                    // Wraps by the full 32-unit width: for example, x = -16.5 becomes 15.5, then
                    // gets a fresh random y.
                    speedLines[i].transform.localPosition += new Vector3(32.0f, 0.0f, 0.0f);
                    speedLines[i].transform.localPosition = new Vector3(speedLines[i].transform.localPosition.x, Random.Range(-9.0f, 9.0f), 0.0f);
                }
            }
        }
    }
}
