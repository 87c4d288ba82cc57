/*
 * Scatters a broken object's pieces. At Start each child gets an upward push of ExplosionPower
 * applied one unit below the parent; a value of zero or less skips the push. After 0.2 s every
 * child's polygon collider is turned off.
 */
using System.Collections;
using UnityEngine;

public class CareDestroyBits : MonoBehaviour
{
	public int ExplosionPower = 100;
	
	private void Start()
	{
		if(ExplosionPower > 0)
		{
			foreach (Transform child in transform)
			{
				Rigidbody2D body = child.GetComponent<Rigidbody2D>();
				
				body.AddForceAtPosition(new Vector2(0, ExplosionPower), new Vector2(transform.position.x, transform.position.y - 1));
			}
		}
		StartCoroutine (DisablePhysics ());
	}

	private IEnumerator DisablePhysics()
	{
		yield return new WaitForSeconds (0.2f);
		foreach (Transform child in transform)
		{
			child.GetComponent<PolygonCollider2D>().enabled = false;
		}
		
		yield return null;
	}
}
