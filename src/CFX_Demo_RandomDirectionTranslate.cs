/*
 * Moves the object each frame along a direction chosen once at start, scaled by speed, plus an
 * optional gravity drift.
 */
using UnityEngine;

public class CFX_Demo_RandomDirectionTranslate : MonoBehaviour
{
    public float speed = 30;
    public Vector3 baseDir = Vector3.zero;
    public Vector3 axis = Vector3.forward;
    Vector3 dir;
    public bool gravity = false;

	// Use this for initialization
	void Start () {
		// The normalized random vector is masked per axis by axis, then offset by baseDir; with
		// the default axis only its z part survives.
		this.dir = new Vector3(Random.Range(0.0f, 360.0f),Random.Range(0.0f, 360.0f),Random.Range(0.0f, 360.0f)).normalized;
		this.dir.Scale(this.axis);
		this.dir += this.baseDir;
	}
	
	// Update is called once per frame
	void Update ()
    {
        transform.Translate(this.dir * this.speed * Time.deltaTime);
		
		if(this.gravity)
        {
			transform.Translate(Physics.gravity * Time.deltaTime);
		}
	}
}
