/*
 * Spins the object 0.1 degrees about the z axis each frame.
 */
using UnityEngine;

public class MenuSun : MonoBehaviour {
	void Start () {
		
	}
	
	void Update () {
		transform.Rotate(new Vector3(0,0,0.1f));
	}
}
