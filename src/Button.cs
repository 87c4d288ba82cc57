/*
 * Pulses the button's x and y scale around its Awake size while Pulse is set; ShowClickEffect
 * plays a bounce that pauses the pulse until it finishes.
 */
using UnityEngine;
using System.Collections;

public class Button : MonoBehaviour {
	
	public bool Pulse = false;
	public float PulseSpeed = 1f;
	public float PulseScale = 10f;
	
	Vector3 defaultSize = Vector3.zero;
	
	bool isShowingClickEffect = false;
	
	float frameNo = 0f;
	
	void Awake(){
		defaultSize = transform.localScale;	
	}
	
	void Update(){
		
		if(Pulse && !isShowingClickEffect){
			frameNo += PulseSpeed;			
		
			// The phase spans 0 to just under 3 radians, so the sine runs from 0 up to 1 and back
			// near 0.14, adding at most 0.1 at PulseScale 10.
			float currentScaleAmount = Mathf.Sin(frameNo % 60 / 20);
		
			transform.localScale = new Vector3(defaultSize.x + currentScaleAmount / PulseScale, defaultSize.y + currentScaleAmount / PulseScale, defaultSize.z);
		}
		
	}
	
	public void ShowClickEffect(){
		
		StartCoroutine(ClickEffect());	
		
	}
	
	
	IEnumerator ClickEffect(){
		
		isShowingClickEffect = true;
		float stepSize = 0.02f;
		
		for(int j = 0; j < 3; j++){
			stepSize /= 1.8f;
			
			// Eight steps up followed by four double steps down cancel out, so each round returns
			// to its starting scale.
			for(int i = 0; i < 8; i++){
				transform.localScale += new Vector3(stepSize, stepSize, 0); 
				yield return null;
			}
						
			for(int i = 0; i < 4; i++){
				transform.localScale -= new Vector3(stepSize * 2, stepSize * 2, 0); 
				yield return null;
			}
		}
		isShowingClickEffect = false;
		yield return null;
		
	}
	
}
