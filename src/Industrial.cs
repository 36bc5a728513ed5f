using UnityEngine;
using System;

[RequireComponent(typeof(tk2dSprite))]
[ExecuteInEditMode]
public class Industrial : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
		// Picks one of the first three sprites; this also runs in the editor.
		GetComponent<tk2dSprite>().SetSprite( UnityEngine.Random.Range(0, 3) );
	}
}
