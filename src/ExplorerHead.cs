/*
 * Animates the explorer's head while a mumble clip plays. Mumble starts the clip and a coroutine
 * that cycles through TalkSprites for a time set per index, then Idle stops the coroutines and
 * shows TalkSprites[0].
 */
using UnityEngine;
using System.Collections;

public class ExplorerHead : MonoBehaviour {
	
	
	SpriteRenderer spriteRenderer;
	AudioSource audioSource;
	
	public Sprite[] TalkSprites;
	
	public AudioClip[] Mumbles;
	
	
	void Awake(){
		spriteRenderer = GetComponent<SpriteRenderer>();
		audioSource = GetComponent<AudioSource>();	
		audioSource.volume = SoundManager.current.SoundVolume / 100f;
	}
	
	public void Idle(){
		StopAllCoroutines();
		spriteRenderer.sprite = TalkSprites[0];				
	}
	
	public void Mumble(int index){
		
		// A mumble still running would end in Idle and cut this one short.
		StopAllCoroutines();
		audioSource.clip = Mumbles[index];
		audioSource.Play();
		
		// Indexes past 4 play only the clip and start no animation.
		switch(index){
		case 0:
			StartCoroutine(_Mumble(1.1f));
			break;
		case 1:
			StartCoroutine(_Mumble(1.2f));
			break;
		case 2:
			StartCoroutine(_Mumble(2.5f));
			break;
		case 3:
			StartCoroutine(_Mumble(1.6f));
			break;
		case 4:
			StartCoroutine(_Mumble(2f));
			break;
		}
		
	}
	
	
	
	IEnumerator _Mumble(float delay){
		
		float starttime = Time.time;
		
		while(Time.time - starttime < delay){
		
			// Each sprite holds for 0.08 s. With four sprites a pass shows 1,2,3,3,2,1,0, so a 1.1
			// s mumble runs about two passes before Idle.
			for(int i = 1; i < TalkSprites.Length; i++){
				if(Time.time - starttime < delay){
					spriteRenderer.sprite = TalkSprites[i];
					yield return new WaitForSeconds(0.08f);				
				}
			}
			
			for(int i = TalkSprites.Length; i > 0; i--){
				if(Time.time - starttime < delay){
					spriteRenderer.sprite = TalkSprites[i - 1];
					yield return new WaitForSeconds(0.08f);				
				}
			}
		}
		
		Idle();
		yield return null;
	}
	
	
}
