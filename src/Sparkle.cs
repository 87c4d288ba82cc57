/*
 * Hides the sprite, waits StartDelay seconds, then repeatedly flashes it: 20 steps grow its scale
 * from 0.3 to 0.87 while turning 4 degrees each, then it hides for a random 3 to 8.4 seconds.
 */
using UnityEngine;
using System.Collections;

public class Sparkle : MonoBehaviour {
	
	private float SparkleSize = 0.3f;
	public float StartDelay;
	
	void Start () {
		GetComponent<Renderer>().enabled = false;
		StartCoroutine(Spark());
	}
	
	IEnumerator Spark(){
		yield return new WaitForSeconds(StartDelay);
		
		while(gameObject.activeSelf){
			transform.localScale = new Vector3(SparkleSize,SparkleSize,1);
			GetComponent<Renderer>().enabled = true;
			for(int i = 0; i<20; i++){
				transform.localScale = new Vector3(SparkleSize+(i*0.03f),SparkleSize+(i*0.03f),1);
				transform.Rotate(new Vector3(0,0,4));
				yield return new WaitForSeconds(0.01f);
			}	
			GetComponent<Renderer>().enabled = false;
			yield return new WaitForSeconds(Random.Range(3f,8.4f));
		}
		
		yield return null;
		
	}
	
}
