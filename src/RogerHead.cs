/*
 * Animates a talking head by swapping SpriteRenderer sprites while an AudioSource plays a clip.
 * Mumble and Hurray each start a clip and a coroutine. Idle stops every coroutine on this
 * component and shows TalkSprites[0], the resting frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RogerHead : MonoBehaviour {

    private SpriteRenderer spriteRenderer;

	private AudioSource audioSource;

	public Sprite[] TalkSprites;

	public AudioClip[] Mumbles;

	public AudioClip HurraySound;

    void Awake()  {
		spriteRenderer = GetComponent<SpriteRenderer> ();
		audioSource = GetComponent<AudioSource> ();
		// The volume is divided by 100, so a SoundVolume of 75 gives 0.75.
		audioSource.volume = SoundManager.current.SoundVolume / 100f;
	}

    public void Idle()
    {
        StopAllCoroutines();
        spriteRenderer.sprite = TalkSprites[0];
    }

    public void Mumble(int index) {
		audioSource.clip = Mumbles[index];
		audioSource.Play ();

		// The index sets the animation length in seconds; an index outside 0 to 4 still plays its
		// clip but starts no animation.
		switch (index) {
		case 0:
			StartCoroutine (_Mumble (1.1f));
			break;
		case 1:
			StartCoroutine (_Mumble (1.2f));
			break;
		case 2:
			StartCoroutine (_Mumble (2.5f)); 
			break;
		case 3:
			StartCoroutine (_Mumble (1.6f));
			break;
		case 4:
			StartCoroutine (_Mumble (2.6f));
			break;
		}
	}

    public void Hurray()
    {
        audioSource.clip = HurraySound;
        audioSource.Play();
        StartCoroutine(_Hurray());
    }

    IEnumerator _Hurray()
    {
        spriteRenderer.sprite = TalkSprites[1];
        // Frame 1 shows for 0.2 s and frame 2 for 0.6 s, then the resting frame returns: 0.8 s in
        // all.
        yield return new WaitForSeconds(0.2f);
        spriteRenderer.sprite = TalkSprites[2];
        yield return new WaitForSeconds(0.6f);
        spriteRenderer.sprite = TalkSprites[0];
        yield return null;
    }

	IEnumerator _Mumble(float delay){
		var starttime = Time.time;

		// Steps up through frames 1 to last, then back down from last to 0, at 0.08 s each.
		// Checking the time before each frame lets a pass stop partway once delay has elapsed.
		while (Time.time - starttime < delay) {
			for (int i = 1; i < TalkSprites.Length; i++) {
				if (Time.time - starttime < delay) {
					spriteRenderer.sprite = TalkSprites [i];
					yield return new WaitForSeconds (0.08f);
				}
			}

			for (int i = TalkSprites.Length; i > 0; i--) {
				if (Time.time - starttime < delay) {
					spriteRenderer.sprite = TalkSprites [i - 1];
					yield return new WaitForSeconds (0.08f);
				}
			}
		}
        Idle();
        yield return null;
	}
}
