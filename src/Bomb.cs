/*
 * A bomb jewel with a seven-part fuse that burns down and, unless the jewel is destroyed first,
 * ends the level as failed. CountDown lights every fuse part and starts the Explode coroutine.
 * Explode waits out the level's BombPhase, then walks the sparkle along the fuse, halting whenever
 * the game leaves Play mode. OnHit clears the fuse and spawns a pooled shatter effect. The Jewel
 * component's IsDestroyed flag decides whether the explosion still happens.
 */
using UnityEngine;
using System.Collections;

public class Bomb : MonoBehaviour
{
	public SpriteRenderer spriteRenderer;
	public Sprite[] BombSprites;
	public GameObject[] FuesParts;
	public GameObject Sparkle;
	public GameObject ExplosionEffectPrefab;
	/// <summary>
	/// Read from the level in OnEnable, so a reused bomb picks up the current level's value; it is
	/// the number of one-second waits before the fuse starts burning.
	/// </summary>
	int explosionDelay;
	Jewel jewelRef;

	void Awake(){
		jewelRef = GetComponent<Jewel> ();
	}

	void OnEnable(){
		explosionDelay = GameManager.current.getLevel ().BombPhase;
	}

	public void CountDown(){
		// Seven parts are assumed here and in Explode, so FuesParts needs at least seven entries.
		for (int i = 0; i < 7; i++) {
			FuesParts [i].SetActive (true);
		}
		Sparkle.SetActive (true);
		Sparkle.transform.localPosition = FuesParts [0].transform.localPosition;
		StartCoroutine (Explode ());
	}

	public void OnHit(){
		Sparkle.SetActive (false);
		for (int i = 0; i < 7; i++) {
			FuesParts [i].SetActive (false);
		}
		GameObject jewelShatter = PoolManager.current.GetPooledJewelShatter (tag);
		if (jewelShatter) {
			jewelShatter.transform.position = transform.position;
			jewelShatter.SetActive (true);
		}
	}

	/// <summary>
	/// Indexes 0 to 5 follow the order blue, red, green, pink, yellow, white; any other string
	/// leaves the sprite unchanged.
	/// </summary>
	public void SetColor(string color){
		switch (color) {
		case "blue":
			this.spriteRenderer.sprite = BombSprites [0];
			break;
		case "red":
			this.spriteRenderer.sprite = BombSprites [1];
			break;
		case "green":
			this.spriteRenderer.sprite = BombSprites [2];
			break;
		case "pink":
			this.spriteRenderer.sprite = BombSprites [3];
			break;
		case "yellow":
			this.spriteRenderer.sprite = BombSprites [4];
			break;
		case "white":
			this.spriteRenderer.sprite = BombSprites [5];
			break;
		}

	}

	IEnumerator Explode(){
		// Negative steps are the one-second delay. With BombPhase 2, i runs -2 and -1 (two
		// seconds), then 0 to 6 burn, each taking ten half-second steps, so 37 seconds of Play
		// time in all.
		int i = 0 - explosionDelay;
		while (i < 7) {
			if (i >= 0) {
				Vector3 startPos = Sparkle.transform.localPosition;
				for (int j = 0; j < 10; j++) {
					while(GameManager.current.GameMode != GameManager.GameModes.Play){
						yield return new WaitForSeconds (0.1f);
					}
					// j/10 only reaches 0.9, so the sparkle stops short of the part being burnt,
					// and the next part starts from there.
					Sparkle.transform.localPosition = Vector3.Lerp (startPos, FuesParts [i].transform.localPosition, (float)j / 10.0f);
					yield return new WaitForSeconds (0.5f);
				}
				FuesParts [i].SetActive (false);
			} else {
				yield return new WaitForSeconds (1f);
			}
			i++;
		}
		// A pause at the end of the burn is waited out as in the burn. If the bomb was cleared,
		// the coroutine ends without exploding.
		while(GameManager.current.GameMode != GameManager.GameModes.Play){
			yield return new WaitForSeconds (0.1f);
		}
		if (!jewelRef.IsDestroyed && GameManager.current.GameMode == GameManager.GameModes.Play) {
			SoundManager.current.PlayBombExplosionSound ();
			jewelRef.IsDestroyed = true;
			// Leaving Play mode here also stalls any other bomb's Explode in its pause loops.
			GameManager.current.GameMode = GameManager.GameModes.MissionFailed;
			GameObject ExplosionEffect = Instantiate (ExplosionEffectPrefab, transform.position, Quaternion.identity);
			ExplosionEffect.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameHeader";
			// Only the root and its direct children are moved to the "GameHeader" sorting layer.
			foreach (Transform child in ExplosionEffect.transform) {
  				child.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameHeader";
			}
			ExplosionEffect.SetActive (true);
			GetComponent<Renderer> ().enabled = false;
			Sparkle.SetActive (false);
			yield return new WaitForSeconds (1.5f);
			GameManager.current.OnMissionFailed (true);
			gameObject.SetActive (false);
		}
		yield return null;
	}
}
