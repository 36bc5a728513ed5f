/*
 * Empty component; its Start and Update do nothing.
 */
using UnityEngine;

public class PortalClock : MonoBehaviour
{
	void Start () {
	}
	
	
	void Update () {
	}
}
