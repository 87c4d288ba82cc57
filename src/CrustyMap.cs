/*
 * Plays a sleep loop on the map for as long as the object exists. Each cycle plays the snore,
 * shrinks the mouth and chest while the bubble grows over 50 frames, waits 1 s, then reverses the
 * change over 50 frames.
 */
using UnityEngine;
using System.Collections;

public class CrustyMap : MonoBehaviour {
	
	public GameObject Chest;
	public GameObject Bubble;
	public GameObject Mouth;
	
	AudioSource snoreSound;
	// Use this for initialization
	void Awake () {
		snoreSound = GetComponent<AudioSource>();
	}
	
	void Start () {
		StartCoroutine(Sleep());
	}
	
	IEnumerator Sleep(){
		while(true){
			snoreSound.volume = SoundManager.current.SoundVolume / 100f;
			snoreSound.Play();
			
			
			
			yield return new WaitForSeconds(0.3f);
			for(int i = 0; i < 50; i++){
				
				Mouth.transform.localScale -= new Vector3(0.01f, 0.01f, 0f);
				Chest.transform.localScale -= new Vector3(0.001f, 0.001f, 0f);
				Bubble.transform.localScale += new Vector3(0.01f, 0.01f, 0f);
				yield return null;	
			}
			
			yield return new WaitForSeconds(1f);
			for(int i = 0; i < 50; i++){
				// This loop adds back the exact amounts the first loop took away, so each cycle
				// ends at the sizes it began with.
				Mouth.transform.localScale += new Vector3(0.01f, 0.01f, 0f);
				Chest.transform.localScale += new Vector3(0.001f, 0.001f, 0f);
				Bubble.transform.localScale -= new Vector3(0.01f, 0.01f, 0f);
				yield return null;				
			}
			yield return new WaitForSeconds(1f);
		}
	}
}
