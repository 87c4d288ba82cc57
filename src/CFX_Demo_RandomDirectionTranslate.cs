/*
 * Moves the object each frame along a random direction chosen at Start, masked by axis and offset
 * by baseDir, at speed units per second, optionally adding gravity.
 */
using UnityEngine;

public class CFX_Demo_RandomDirectionTranslate : MonoBehaviour
{
	public bool gravity = false;
	private Vector3 dir;
	public float speed = 30f;
	public Vector3 baseDir = Vector3.zero;
	public Vector3 axis = Vector3.forward;

	void Start()
	{
		dir = new Vector3(Random.Range(0f, 360f), Random.Range(0f, 360f), Random.Range(0f, 360f)).normalized;
		dir.Scale(axis);
		dir += baseDir;
	}
	
	// Update is called once per frame
	void Update ()
	{
		transform.Translate(dir*speed*Time.deltaTime);
		if (gravity) transform.Translate(Physics.gravity*Time.deltaTime);
	}
}
