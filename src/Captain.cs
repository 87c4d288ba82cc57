/*
 * Drives the captain's face and voice. Each public line or reaction plays a clip through this
 * object's AudioSource or the SoundManager, then either runs Animator triggers for a timed stretch
 * or hands a mouth script to Spell. Spell turns the Animator off and sets talking or laughing
 * sprites by hand, and Idle turns the Animator back on afterward. Idle, Talk and Spell stop every
 * coroutine on the component first, so the newest of those calls takes over. Init fetches
 * whichever of the Animator and AudioSource is missing and must run before either is used.
 */
using UnityEngine;
using System.Collections;

public class Captain : MonoBehaviour {
	
 	public Animator anim;
	AudioSource audioSource;
	
	public AudioClip[] LaughSounds;
	
	public AudioClip[] AngrySounds;
	
	public AudioClip[] Mumbles;
	
	public AudioClip Hurray;
	public AudioClip Incredible;
	public AudioClip JollyGood;
	public AudioClip LandLover;
	public AudioClip ShiverMeTimbers;
	public AudioClip Sigh;
	public AudioClip SuchSkill;
	public AudioClip Good;
	public AudioClip Right;
	public AudioClip AhoyThere;
	public AudioClip WellThen;
	
	public AudioClip[] Aha;
	
	public AudioClip AhLetsGo;
	public AudioClip OffWeGoNow;
	
	public GameObject[] Blinks;
		
	SpriteRenderer spriteRenderer;
	
	public Sprite[] TalkingSprites;
	public Sprite[] LaughingSprites;
	
	void Awake(){
		Init();	
	}	 

	// Use this for initialization
	void Start () {
		
	}
	
	void OnDestroy(){
		if(audioSource.isPlaying){
			audioSource.Stop();	
		}
	}
	
	void Init(){
		if(anim == null){
			anim = GetComponent<Animator>();
		}
		// The sprite renderer is fetched only along with the audio source, so a non-null
		// audioSource means spriteRenderer was also looked up. Dividing by 100 gives, for example,
		// a volume of 0.8 for a SoundVolume of 80.
		if(audioSource == null){
			spriteRenderer = GetComponent<SpriteRenderer>();
			audioSource = GetComponent<AudioSource>();
			audioSource.volume = SoundManager.current.SoundVolume / 100f;
		}
	}
	
	/// <summary>
	/// Says "Ah, let's go" after two seconds, then two seconds later runs the two-star reaction.
	/// </summary>
	IEnumerator Demo(){
		
		yield return new WaitForSeconds(2);	
		SayAhLetsGo();
		yield return new WaitForSeconds(2);	
		OnLevelCompleted(2);
		
		yield return null;
	}
	
	public void Spell(string input, bool laugh){
		StopAllCoroutines();
		anim.speed = 1f;
		anim.ResetTrigger("talk");
		anim.ResetTrigger("idle");
		// While the Animator is off, it does not drive the renderer, so the sprites _Spell sets
		// stay in place until Idle enables it again.
		anim.enabled = false;
		StartCoroutine(_Spell(input, laugh));
	}
	
	IEnumerator _Spell(string input, bool laugh){		
		// input is a space-separated mouth script of two-character tokens, a letter then a digit;
		// "e1 a5" shows the e sprite for 0.1 s, then the a sprite for 0.5 s.
		string[] dialogue = input.Split(" "[0]);

		for(int i = 0; i < dialogue.Length; i++){
			
			// Tokens of any other length are skipped. A letter other than s, a, u, e or o, such as
			// b in a Mumble script, matches no branch and adds no wait.
			if(dialogue[i].Length == 2){
				
				for(int j = 0; j < Blinks.Length; j++){
					Blinks[j].SetActive(false);
				}
				
				string character = dialogue[i].Substring(0, 1);
				int length = JMUtil.StrToInteger(dialogue[i].Substring(1, 1), 0);
				
				// A length of 0 skips the token.
				if(length > 0){
					
 					// For an s token the Animator's idle state plays during the pause, then the
 					// Animator is switched off again for the next token.
 					if(character == "s"){
						anim.enabled = true;
						anim.ResetTrigger("idle");
						anim.ResetTrigger("talk");
						anim.ResetTrigger("laugh");
						anim.SetTrigger("idle");
						yield return new WaitForSeconds(length / 10f);
						anim.enabled = false;
					}
					else if(character == "a"){
						anim.enabled = false;
 						// In laugh mode a, u and e use LaughingSprites 0 to 2. o always uses
 						// TalkingSprites[4], and TalkingSprites[0] is never set here.
 						if(laugh == true){
							spriteRenderer.sprite = LaughingSprites[0];
						} else {
						
							spriteRenderer.sprite = TalkingSprites[1];
						}
						
						yield return new WaitForSeconds(length / 10f);
						//a
					}
					else if(character == "u"){
						anim.enabled = false;
						if(laugh == true){
							spriteRenderer.sprite = LaughingSprites[1];
						} else {
						
							spriteRenderer.sprite = TalkingSprites[2];
						}
						yield return new WaitForSeconds(length / 10f);
						//u
					}
					else if(character == "e"){
						anim.enabled = false;
  						if(laugh == true){
							spriteRenderer.sprite = LaughingSprites[2];
						} else {
						
							spriteRenderer.sprite = TalkingSprites[3];
						}
						yield return new WaitForSeconds(length / 10f);
						//e
					}
					else if(character == "o"){
						anim.enabled = false;
						spriteRenderer.sprite = TalkingSprites[4];
						yield return new WaitForSeconds(length / 10f);
						//o
					}
				}
			}
		}
		
		// Idle re-enables the Animator at speed 1. It also ends this coroutine, because it stops
		// every coroutine on the component.
		anim.enabled = true;
		Idle();
		yield return null;
	}
	
	// "Aha"
	public void SayAha(int index){
		
		// Only indexes 0 and 1 do anything; any other index is ignored.
		if(index == 0){
			SoundManager.current.PlaySound(Aha[0]);
			Spell("e1 a5", false);
		}
		
		if(index == 1){
			SoundManager.current.PlaySound(Aha[1]);
			Spell("e1 a9", false);	
		}
		
	}
	
	// "Tee Hee!"
	public void RandomLaugh(){
		anim.enabled = true;
		// Random.Range with int arguments excludes the upper bound, so rnd is 0 to 3 and each
		// laugh has a one-in-four chance.
		int rnd = Random.Range(0, 4);
		if(rnd == 0){		
			LaughShort(); 
		}else if(rnd == 1){			
			LaughLong(); 
		} else if(rnd == 2){
			LaughHarHarHar();
		} else if(rnd == 3){
			LaughHoHo();
		}
	}
	
	public void LaughShort(){
		// The laugh lengths of 0.6, 1 and 1.6 seconds set how long the laugh trigger runs before
		// Idle.
		PlaySound(LaughSounds[0]);
		StartCoroutine(_Laugh(0.6f));
	}
	
	// High Pitched laugh
	public void LaughLong(){
		PlaySound(LaughSounds[1]);
		StartCoroutine(_Laugh(1f));
	}
	
	public void LaughHarHarHar(){
		PlaySound(LaughSounds[2]);
		StartCoroutine(_Laugh(1.6f));
	}
	
	public void LaughHoHo(){
		PlaySound(LaughSounds[3]);
		Spell("a1 u2 e5", true);
	}
	
	// "Ah, let's go!"
	public void SayAhLetsGo(){
		PlaySound(AhLetsGo);
		Spell("a3 e2 u6", false);
	}
	
	// "Off we go, now!"
	public void SayOffWeGoNow(){
		PlaySound(OffWeGoNow);
		Spell("a1 e2 u4 o3 s2", false);
	}
	
	
	// "Well, then..."
	public void SayWellThen(){
		PlaySound(WellThen);
		Spell("u2 e4", false);
	}
	
	// "Ahoy there!"
	public void SayAhoyThere(){
		PlaySound(AhoyThere);
		Spell("a2 u2 e3", false);
	}
	
	// "Right-o!"
	public void SayRight(){
		PlaySound(Right);
		Spell("e1 a4 e1", false);
	}
	
	/// <summary>
	/// StopAllCoroutines ends any running Spell or laugh so that its closing Idle can't cut this
	/// one short; the Animator a stopped Spell left off is turned back on.
	/// </summary>
	void Talk(float duration){
		
		Init();
		
		StopAllCoroutines();
		anim.enabled = true;
		anim.speed = 1f;
		anim.ResetTrigger("idle");
		StartCoroutine(_Talk(duration));
	}
	
	IEnumerator _Talk(float duration){
		Init();
		anim.SetTrigger("talk");
		yield return new WaitForSeconds(duration);
		anim.ResetTrigger("talk");
		anim.ResetTrigger("idle");
		Idle();
		yield return null;
	}
	
	IEnumerator _Laugh(float duration){
		Init();
		anim.SetTrigger("laugh");
		yield return new WaitForSeconds(duration);
		Idle();
		yield return null;
	}
	
	public void Idle(){
		StopAllCoroutines();
		Init();
		anim.enabled = true;
		anim.speed = 1f;
		anim.ResetTrigger("idle");
		anim.ResetTrigger("talk");
		anim.ResetTrigger("angry");
		anim.SetTrigger("idle");
	}
	
	public void StopSounds(){
		audioSource.Stop();	
	}
	
	public void Angry(){
		// Only the trigger and the clip are set here; nothing returns the face to idle until Idle
		// is called, which also resets the angry trigger.
		Init();
		StartCoroutine(_Angry());
	}
	
	IEnumerator _Angry(){
		anim.ResetTrigger("idle");
		anim.SetTrigger("angry");
		SoundManager.current.PlaySound(AngrySounds[0]);
		yield return null;
	}
	
	public void OnLevelCompleted(int stars){
 		Init();
		StartCoroutine(_OnLevelCompleted(stars));
	}
	
	/// <summary>
	/// stars picks the reaction: 1 gives a sigh or the land-lover line, 2 gives a laugh or a
	/// hurray, and 3 gives one of five lines followed by a laugh. Any other value only sets idle.
	/// </summary>
	IEnumerator _OnLevelCompleted(int stars){
		anim.ResetTrigger("idle");
		if(stars == 1){
			anim.SetTrigger("talk");
			// Random.Range(0, 2) returns 0 or 1, an even split.
			int rnd = Random.Range(0, 2);
			if(rnd == 0){
				// Slowing the talk animation to 0.2 gives the sigh a drawn-out mouth. The speed
				// has to be reset to 1, or later animations stay slow; Spell, Talk and Idle reset
				// it too when they stop this wait.
				anim.speed = 0.2f;
				yield return new WaitForSeconds(0.4f);
				PlaySound(Sigh);
				yield return new WaitForSeconds(1.5f);
				anim.speed = 1f;
			} else {
				PlaySound(LandLover);
				yield return new WaitForSeconds(1.2f);
			}
		}
		
		if(stars == 2){
			int rnd = Random.Range(0, 2);
			if(rnd == 0){
				anim.SetTrigger("laugh");
				PlaySound(LaughSounds[0]);
				yield return new WaitForSeconds(0.7f);
			}
			if(rnd == 1){
				anim.SetTrigger("hurray");
				PlaySound(Hurray);
				yield return new WaitForSeconds(0.8f);
			}
		}
		
		if(stars == 3){
			// There are five outcomes, 0 to 4. Whichever one plays, every three-star result then
			// ends with the long laugh for 1.5 s.
			int rnd = Random.Range(0, 5);
			if(rnd == 0){
				anim.SetTrigger("talk");
				PlaySound(Incredible);
				yield return new WaitForSeconds(1f);
			}
			if(rnd == 1){
				anim.SetTrigger("talk");
				PlaySound(JollyGood);
				yield return new WaitForSeconds(1.3f);	
			}
			if(rnd == 2){
				anim.SetTrigger("talk");
				PlaySound(ShiverMeTimbers);
				yield return new WaitForSeconds(1.3f);	
			}
			if(rnd == 3){
				anim.SetTrigger("talk");
				PlaySound(SuchSkill);
				yield return new WaitForSeconds(1f);
			}
			if(rnd == 4){
				anim.SetTrigger("talk");
				// Normal talk runs for 0.2 s, then slows tenfold while the clip plays.
				yield return new WaitForSeconds(0.2f);
				anim.speed = 0.1f;
				PlaySound(Good);
				yield return new WaitForSeconds(1.1f);
				anim.speed = 1f;
			}
			PlaySound(LaughSounds[2]);
			anim.SetTrigger("laugh");
			yield return new WaitForSeconds(1.5f);
		}

		anim.SetTrigger("idle");
		yield return null;
	}
	
	public void Mumble(int sound){
		// An index past the end falls back to the last clip; with seven clips, an index of 9 plays
		// clip 6 and takes that case's 1.8 s.
		if(sound >= Mumbles.Length){
			sound = Mumbles.Length - 1;
		}
		SoundManager.current.PlaySound(Mumbles[sound]);
		
		// Indexes without a case keep this 1 second default. Case 3 uses a mouth script instead of
		// the talk animation and returns before Talk is called.
		float duration = 1f;
		switch(sound){
		case 0:
			duration = 1.5f;
			break;
		case 1:
			duration = 1f;
			break;
		case 2:
			duration = 1.6f;
			break;
		case 3:
			Spell("e1 a3 o2 e1 b3 e4 s5 e1 a8", false);
			return;
		case 4:
			duration = 2.5f;
			break;
		case 5:
			duration = 2.5f;
			break;
		case 6:
			duration = 1.8f;
			break;
		}
		
		Talk(duration);
	}
	
	public void PlaySound(AudioClip sound){
		// Volume is re-read on each play, so a changed SoundVolume applies to the next clip.
		audioSource.volume = SoundManager.current.SoundVolume / 100f;
		audioSource.clip = sound;
		audioSource.Play();
	}
	
}
