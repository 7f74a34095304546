/*
 * Orbits the object around rotationCenter about world up at speed degrees per second, while the
 * shared static rotating flag is true.
 */
using UnityEngine;

public class CFX_Demo_RotateCamera : MonoBehaviour
{
	public static bool rotating = true;
	public Transform rotationCenter;
	public float speed = 30;
	
	void Update ()
    {
		if(CFX_Demo_RotateCamera.rotating)
        {
			transform.RotateAround(rotationCenter.position, Vector3.up, this.speed * Time.deltaTime);
		}
	}
}
