/*
 * Destroys this object on Escape, or turns a click or single-finger tap into a 2D point test: a
 * collider named CloseUpdate destroys it, one named UpdateButton opens URLManager.GetUpdateURL.
 */
using UnityEngine;

public class UpdateManager : MonoBehaviour {
	
	void Awake () {
	}
	
	void Update () {
		if(Input.GetKeyDown(KeyCode.Escape)){
			Destroy(gameObject);
		}
		
		bool hit = false;
		Vector3 tapPosition = new Vector3(0f,0f,0f);
		if(Input.GetMouseButtonDown(0)){
			tapPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition); 
			hit = true;
		}
		// A touch beginning in the same frame overrides the mouse position; two or more touches
		// are ignored.
		if (Input.touchCount == 1) {
			if (Input.GetTouch (0).phase == TouchPhase.Began) {
				tapPosition = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position); 
				hit = true;
			}
		}
		
		if(hit){
			
			Collider2D collider = Physics2D.OverlapPoint (new Vector2 (tapPosition.x,tapPosition.y));                
			if(collider != null){
				
				if(collider.gameObject.name=="CloseUpdate"){
					Destroy(gameObject);
				}
				
				if(collider.gameObject.name == "UpdateButton"){
						Application.OpenURL(URLManager.GetUpdateURL());
				}
				
				
			}
		}
		
		
	}
}
