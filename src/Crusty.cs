/*
 * Animates Crusty's face by swapping sprites on a timer and by showing or hiding the mouth, bubble
 * and eyebrow overlays. Sleep, Laugh and Mumble each play a clip and start a coroutine that loops
 * frames until its time is up, then call Idle. Idle stops every coroutine, hides the overlays and
 * shows TalkSprites[0], while AngryIdle does the same but shows the angry face. Awake reads two
 * eyebrow rest positions, so Eyebrows needs at least two entries.
 */
using UnityEngine;
using System.Collections;

public class Crusty : MonoBehaviour {
	
	SpriteRenderer spriteRenderer;
	AudioSource audioSource;
	
	public Sprite[] LaughingSprites;
	public Sprite[] TalkSprites;
	public Sprite[] AngryTalkSprites;
		
	public AudioClip[] Mumbles;
	public AudioClip[] LaughSounds;
	
	public AudioClip SnoreSound;
	
	public Sprite SleepSprite;	
	
	public GameObject Mouth;
	public GameObject Bubble;
	public GameObject[] Eyebrows;
	Vector3[] eyebrowPositions;
	
	public Sprite AngryFace;
	
	void Awake(){
		spriteRenderer = GetComponent<SpriteRenderer>();
		audioSource = GetComponent<AudioSource>();
		audioSource.volume = SoundManager.current.SoundVolume / 100f;
		// These rest positions let each Sleep call put the eyebrows back where they started.
		eyebrowPositions = new Vector3[] { Eyebrows[0].transform.localPosition, Eyebrows[1].transform.localPosition };
	}
		
	public void Sleep(float delay){
		StartCoroutine(_Sleep(delay));
	}
	
	IEnumerator _Sleep(float delay){
		
		Mouth.SetActive(true);
		Bubble.SetActive(true);
		Eyebrows[0].SetActive(true);
		Eyebrows[1].SetActive(true);
		Mouth.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
		Bubble.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
		Eyebrows[0].transform.localPosition = eyebrowPositions[0];
		Eyebrows[1].transform.localPosition = eyebrowPositions[1];
		
		float starttime = Time.time;
		
		// One snore cycle takes 0.5 s, then 25 frames, then 1.2 s, then 25 frames, then 1 s. The
		// deadline is checked between steps, so the last cycle can stop part-way.
		while(Time.time - starttime < delay){

			audioSource.clip = SnoreSound;			
			audioSource.Play();			
 			
			yield return new WaitForSeconds(0.5f);
			for(int i = 0; i < 25; i++){
				if(Time.time - starttime < delay){
					// The down and up loops mirror each other. If the deadline skips some up
					// steps, the eyebrows and scale keep the offset until Idle hides them. The
					// scales and eyebrow positions set at the start reset these values on the
					// next call.
					Eyebrows[0].transform.position -= new Vector3(0, 0.001f, 0f);
					Eyebrows[1].transform.position -= new Vector3(0, 0.001f, 0f);
					Mouth.transform.localScale -= new Vector3(0.01f, 0.008f, 0f);
					Bubble.transform.localScale += new Vector3(0.01f, 0.01f, 0f);
					yield return null;				
				}
			}
			yield return new WaitForSeconds(1.2f);
			for(int i = 0; i < 25; i++){
				if(Time.time - starttime < delay){
					Eyebrows[0].transform.position += new Vector3(0, 0.001f, 0f);
					Eyebrows[1].transform.position += new Vector3(0, 0.001f, 0f);
					Mouth.transform.localScale += new Vector3(0.01f, 0.008f, 0f);
					Bubble.transform.localScale -= new Vector3(0.01f, 0.01f, 0f);
					yield return null;				
				}
			}
			
			if(Time.time - starttime < delay){
				yield return new WaitForSeconds(1f);				
			}
		}
		
		// The snore is cut off once the delay has passed, even in the middle of the clip.
		audioSource.Stop();
		
		Idle();
	}
	
	public void Laugh(int index){
		audioSource.clip = LaughSounds[index];
		audioSource.Play();
		
		// Index 0 laughs for 1.6 s and indexes 1 and 2 for 1 s; any other index plays its clip
		// with no animation.
		switch(index){
		case 0:
			StartCoroutine(_Laugh(1.6f));
			break;
		case 1:
			StartCoroutine(_Laugh(1f));
			break;
		case 2:
			StartCoroutine(_Laugh(1f));
			break;
		}
		
	}
	
	 
	
	IEnumerator _Laugh(float delay){
		
		float starttime = Time.time;
		
		while(Time.time - starttime < delay){
		
			// Frames run forward and then back, with the last frame shown twice at the turn. With
			// four sprites the order is 0,1,2,3,3,2,1,0, which takes 0.24 s per pass at 0.03 s a
			// frame.
			for(int i = 0; i < LaughingSprites.Length; i++){
				if(Time.time - starttime < delay){
					spriteRenderer.sprite = LaughingSprites[i];
					yield return new WaitForSeconds(0.03f);				
				}
			}
			
			for(int i = LaughingSprites.Length; i > 0; i--){
				if(Time.time - starttime < delay){
					spriteRenderer.sprite = LaughingSprites[i - 1];
					yield return new WaitForSeconds(0.03f);				
				}
			}
		}
		
		Idle();
		yield return null;
	}
	
	/// <summary>
	/// Only the alpha is halved; the color channels keep their values.
	/// </summary>
	public void Gray(){
		Color color = spriteRenderer.color;
		color.a = 0.5f;
		spriteRenderer.color = color;	
	}
	
	public void AngryIdle(){
		StopAllCoroutines();
		Mouth.SetActive(false);
		Bubble.SetActive(false);
		Eyebrows[0].SetActive(false);
		Eyebrows[1].SetActive(false);
		
		spriteRenderer.sprite = AngryFace;
	}
	
	public void Idle(){
		StopAllCoroutines();
		Mouth.SetActive(false);
		Bubble.SetActive(false);
		Eyebrows[0].SetActive(false);
		Eyebrows[1].SetActive(false);
		spriteRenderer.sprite = TalkSprites[0];		
	}
	
	public void Mumble(int index, bool angry){
		
		audioSource.clip = Mumbles[index];
		audioSource.Play();
		
		switch(index){
		case 0:
			StartCoroutine(_Mumble(1.6f, angry));
			break;
		case 1:
			StartCoroutine(_Mumble(1.2f, angry));
			break;
		case 2:
			StartCoroutine(_Mumble(1.6f, angry));
			break;
		case 3:
			StartCoroutine(_Mumble(2.3f, angry));
			break;
		case 4:
			StartCoroutine(_Mumble(2.6f, angry));
			break;
		}
		
	}
	
	
	
	IEnumerator _Mumble(float delay, bool angry){
		
		float starttime = Time.time;
		
		while(Time.time - starttime < delay){
		
			// The forward pass starts at 1 and the backward pass ends on TalkSprites[0], the
			// sprite Idle shows, so four sprites run 1,2,3,3,2,1,0.
			for(int i = 1; i < TalkSprites.Length; i++){
				if(Time.time - starttime < delay){
					if(angry){
						// AngryTalkSprites is indexed by the length of TalkSprites, so it needs at
						// least as many entries.
						spriteRenderer.sprite = AngryTalkSprites[i];
					} else {
						spriteRenderer.sprite = TalkSprites[i];
					}
					yield return new WaitForSeconds(0.08f);				
				}
			}
			
			for(int i = TalkSprites.Length; i > 0; i--){
				if(Time.time - starttime < delay){
					if(angry){
						spriteRenderer.sprite = AngryTalkSprites[i - 1];
					} else {
						spriteRenderer.sprite = TalkSprites[i - 1];
					}
					yield return new WaitForSeconds(0.08f);				
				}
			}
		}
		
		Idle();
		yield return null;
	}
	
	/// <summary>
	/// Reads the same letter-and-digit script as the captain's Spell, a tenth of a second per
	/// digit, but uses no Animator: s shows TalkSprites[0] and a, u, e, o show sprites 1 to 4.
	/// </summary>
	IEnumerator _Spell(string input){		
		string[] dialogue = input.Split(" "[0]);
		
		for(int i = 0; i < dialogue.Length; i++){
			
			if(dialogue[i].Length == 2){
				
				string character = dialogue[i].Substring(0, 1);
				int length = JMUtil.StrToInteger(dialogue[i].Substring(1, 1), 0);
				
				if(length > 0){
					
					if(character == "s"){
						spriteRenderer.sprite = TalkSprites[0];
						yield return new WaitForSeconds(length / 10f);
					}
					else if(character == "a"){
						spriteRenderer.sprite = TalkSprites[1];
						yield return new WaitForSeconds(length / 10f);
						//a
					}
					else if(character == "u"){
						spriteRenderer.sprite = TalkSprites[2];
						yield return new WaitForSeconds(length / 10f);
						//u
					}
					else if(character == "e"){
						spriteRenderer.sprite = TalkSprites[3];
						yield return new WaitForSeconds(length / 10f);
						//e
					}
					else if(character == "o"){
						spriteRenderer.sprite = TalkSprites[4];
						yield return new WaitForSeconds(length / 10f);
						//o
					}
				}
			}
		}
		
		Idle();
	}
}
