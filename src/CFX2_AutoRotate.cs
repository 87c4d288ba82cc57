using UnityEngine;

public class CFX2_AutoRotate : MonoBehaviour
{
	public Vector3 speed = new Vector3(0,40,0);
	
	// Update is called once per frame
	void Update ()
	{
		// speed is degrees per second per axis; the default spins 40 around Y.
		transform.Rotate(speed*Time.deltaTime);
	}
}
