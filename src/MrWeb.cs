/*
 * Gives MrWeb a talking, laughing or surprised face. Laugh and Mumble play a clip and loop sprites
 * forward and back in a coroutine until a deadline. Idle then stops all coroutines and returns to
 * TalkSprites[0], while Surprise switches to one sprite and leaves it there.
 */
using UnityEngine;
using System.Collections;

public class MrWeb : MonoBehaviour {
	
	SpriteRenderer spriteRenderer;
	AudioSource audioSource;
	
	public Sprite[] TalkSprites;
	public Sprite[] LaughSprites;
	
	public AudioClip[] Mumbles;
	
	public AudioClip LaughSound;
	
	public Sprite SurpriseSprite;
	
	void Awake(){
		spriteRenderer = GetComponent<SpriteRenderer>();
		audioSource = GetComponent<AudioSource>();	
		audioSource.volume = SoundManager.current.SoundVolume / 100f;
	}
	
	public void Surprise(){
		spriteRenderer.sprite = SurpriseSprite;
	}
	
	public void Idle(){
		StopAllCoroutines();
		spriteRenderer.sprite = TalkSprites[0];				
	}
	
	public void Laugh(){
		audioSource.clip = LaughSound;
		audioSource.Play();
		
		// The laugh animation always lasts 1 s, whatever the length of the clip.
		StartCoroutine(_Laugh(1f));
	}
	
	IEnumerator _Laugh(float delay){
		
		float starttime = Time.time;
		
		while(Time.time - starttime < delay){
		
			for(int i = 0; i < LaughSprites.Length; i++){
				if(Time.time - starttime < delay){
					spriteRenderer.sprite = LaughSprites[i];
					yield return new WaitForSeconds(0.04f);				
				}
			}
			
			for(int i = LaughSprites.Length; i > 0; i--){
				if(Time.time - starttime < delay){
					spriteRenderer.sprite = LaughSprites[i - 1];
					yield return new WaitForSeconds(0.04f);				
				}
			}
		}
		
		Idle();
		yield return null;
	}
	
	public void Mumble(int index){
		
		audioSource.clip = Mumbles[index];
		audioSource.Play();
		
		// Durations per index run from 1.6 to 2.7 s; an index without a case plays its clip but
		// leaves the face unchanged.
		switch(index){
		case 0:
			StartCoroutine(_Mumble(1.6f));
			break;
		case 1:
			StartCoroutine(_Mumble(1.8f));
			break;
		case 2:
			StartCoroutine(_Mumble(2.5f));
			break;
		case 3:
			StartCoroutine(_Mumble(2.7f));
			break;
		case 4:
			StartCoroutine(_Mumble(1.8f));
			break;
		}
		
	}
	
	IEnumerator _Mumble(float delay){
		
		float starttime = Time.time;
		
		while(Time.time - starttime < delay){
		
			// Talk frames hold for 0.08 s, running from index 1 up and back down to 0. Four
			// sprites make a 0.56 s pass, so a 2.7 s mumble runs about five passes.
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
