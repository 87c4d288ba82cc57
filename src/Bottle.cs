/*
 * Slides the object horizontally at Speed units per second, wrapping it to the far side when Loop
 * is set, and optionally bobs it up and down in 0.01-unit steps every 0.05 seconds.
 */
using UnityEngine;
using System.Collections;

public class Bottle : MonoBehaviour {
	
	public bool AllowMove;
	public bool AllowFloat;
	/// <summary>
	/// When positive, the first rise starts at this step instead of 0, shortening it; it is cleared
	/// after one use, so later cycles are full.
	/// </summary>
	public int FloatSeed;
	
	public bool LeftDirection = true;
	public bool Loop = true;
	public float Speed = 1;
	
	void Start () {
		if(AllowFloat){
			StartCoroutine(Float());
		}
	}
			
	// Update is called once per frame
	void Update () {
		if(AllowMove){
			if(LeftDirection){
				if(transform.position.x>-7f){
					transform.position = new Vector3(transform.position.x - Speed*Time.deltaTime,transform.position.y,transform.position.z);		
				} else if(Loop){
					transform.position = new Vector3(12,transform.position.y,transform.position.z);		
				}
			} else {
				if(transform.position.x<7f){
					transform.position = new Vector3(transform.position.x + Speed*Time.deltaTime,transform.position.y,transform.position.z);		
				} else if(Loop){
					transform.position = new Vector3(-12,transform.position.y,transform.position.z);		
				}
								
			}
		
		}
	}
	
	IEnumerator Float(){
		bool floating = true;
		while(floating){
			int StartPos = 0;
			if(FloatSeed>0){
				StartPos = FloatSeed;
				FloatSeed = 0;
			}
			for(int i = StartPos;i<10;i++){
				transform.position = new Vector3(transform.position.x,transform.position.y+0.01f,transform.position.z);		
				yield return new WaitForSeconds(0.05f);
			}
			for(int i = 0;i<10;i++){
				transform.position = new Vector3(transform.position.x,transform.position.y-0.01f,transform.position.z);		
				yield return new WaitForSeconds(0.05f);
			}
		}
		yield return null;
	}
	
}
