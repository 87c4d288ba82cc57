/*
 * A ghost enemy that, on a random timer, either moves or charges a fire attack. The attack grows
 * and spins two fireballs, then flies a third to a target cell, where it adds a fire item and
 * hides that cell's jewel. StopFlame then resets the fireballs. A hit during the charge cancels
 * it. Health goes from 3 to 2 to 1 with break-up effects, and the next hit calls Explode.
 */
using UnityEngine;
using System.Collections;

public class PurpleGhost : BlackGhost {

	public GameObject[] Fireballs;
	/// <summary>
	/// Degrees per frame applied to Fireballs 0 and 1 in Update. ThrowFlame drives it from -1 down
	/// to -9.1 during the growth phase and -13.2 after the hold, and StopFlame zeroes it.
	/// </summary>
	float rotationSpeed;
	public GameObject SmokeEffect;
	bool isThrowingFlame;
	public bool IsInferno, IsBlaze;
	public Sprite[] InfernoFire;
	public Sprite[] BlazeFire;

	void Awake () {
		SmokeEffect.GetComponent<ParticleSystem> ().GetComponent<Renderer> ().sortingLayerName = "Ghost";
		SmokeEffect.GetComponent<ParticleSystem> ().GetComponent<Renderer> ().sortingOrder = 40;
	}

	// Use this for initialization
	void Start () {
		// The first action waits MoveInterval plus 0 to 5.5 seconds.
		NextMove = MoveInterval + Random.Range (0f, 5.5f);
		if (IsInferno) {
			// Needs at least three Fireballs and three sprites in the chosen set. If both flags
			// are set, Blaze sprites win because they are applied last.
			for (int i = 0; i < 3; i++) {
				Fireballs [i].GetComponent<SpriteRenderer> ().sprite = InfernoFire [i];
			}
		}
		if (IsBlaze) {
			for (int i = 0; i < 3; i++) {
				Fireballs [i].GetComponent<SpriteRenderer> ().sprite = BlazeFire [i];
			}
		}
	}

	void Update () {
		if (GameManager.current.GameMode != GameManager.GameModes.Play) {
			return;
		}
		if (!GameManager.current.AllowMove) {
			return;
		}
		NextMove -= Time.deltaTime;
		// NextMove keeps falling while the board has not landed or the ghost is moving, so the
		// action fires on the first eligible frame. The integer Random.Range excludes 2, giving a
		// 50/50 choice.
		if (NextMove <= 0 && GameManager.current.IsLanded && !isMoving) {
			if (Random.Range (0, 2) == 1) {
				isMoving = true;
				StartCoroutine (ThrowFlame ());
			} else {
				MoveAround ();
			}
			NextMove = MoveInterval + Random.Range (0f, 5.5f);
		}
		// Runs every play frame, and does nothing visible once rotationSpeed is back to 0.
		Fireballs [0].transform.Rotate (new Vector3 (0f, 0f, rotationSpeed));
		Fireballs [1].transform.Rotate (new Vector3 (0f, 0f, rotationSpeed));
	}

	public override void OnHit (int powerup) {
		// While isMoving is set without a flame charge, hits are ignored.
		if (isMoving && !isThrowingFlame) {
			return;
		}
		if ((isDestroyed) || (powerup != 1 && powerup != 2)) {
			return;
		}
		// Hits within 0.4 seconds of the last counted hit are dropped.
		if (LastHitTime > Time.time - 0.4f) {
			return;
		}
		LastHitTime = Time.time;

		// Stopping the coroutine first keeps it from touching the fireballs after StopFlame has
		// reset them.
		if (isThrowingFlame) {
			StopAllCoroutines ();
			SmokeEffect.SetActive (true);
			StopFlame ();
		}

		if (HitPoints == 3) {
			for (int i = 0; i < FirstHits.Length; i++) {
				FirstHits [i].gameObject.SetActive (true);
			}
			for (int i = 0; i < 2; i++) {
				// Uses SecondHits 4 and 5 as spawn points, so SecondHits needs at least six
				// entries.
				GameObject GhostHit = Instantiate (GhostHitEffect, SecondHits [i + 4].transform.position, Quaternion.identity);
				GhostHit.GetComponent<ParticleSystem> ().GetComponent<Renderer> ().sortingLayerName = "GameHeader";
				foreach (Transform child in GhostHit.transform) {
					if (child.GetComponent<ParticleSystem> () != null) {
						child.GetComponent<ParticleSystem> ().GetComponent<Renderer> ().sortingLayerName = "GameHeader";
					}
				}
			}
			SoundManager.current.PlaySound (HitSounds [1]);
			HitPoints = 2;
		} else if (HitPoints == 2) {
			for (int i = 0; i < 4; i++) {
				// Each of the first four pieces is detached and made physical, then pushed up with
				// force 60 applied one unit below its centre.
				SecondHits [i].GetComponent<Rigidbody2D> ().isKinematic = false;
				SecondHits [i].GetComponent<PolygonCollider2D> ().enabled = true;
				SecondHits [i].transform.parent = null;
				SecondHits [i].GetComponent<Rigidbody2D> ().AddForceAtPosition (new Vector2 (0f, 60f), new Vector2 (SecondHits [i].transform.position.x, SecondHits [i].transform.position.y - 1f));
			}
			for (int i = 4; i < 6; i++) {
				SecondHits [i].SetActive (true);
			}
			for (int i = 0; i < 2; i++) {
				GameObject GhostHit = Instantiate (GhostHitEffect, SecondHits [i + 4].transform.position, Quaternion.identity);
				GhostHit.GetComponent<ParticleSystem> ().GetComponent<Renderer> ().sortingLayerName = "GameHeader";
				foreach (Transform child in GhostHit.transform) {
					if (child.GetComponent<ParticleSystem> () != null) {
						child.GetComponent<ParticleSystem> ().GetComponent<Renderer> ().sortingLayerName = "GameHeader";
					}
				}
			}
			SoundManager.current.PlaySound (HitSounds [1]);
			HitPoints = 1;
		} else {
			// Any value other than 3 or 2, normally 1, destroys the ghost.
			Explode ();
		}
	}

	void StopFlame () {
		Fireballs [0].SetActive (false);
		Fireballs [1].SetActive (false);
		Fireballs [2].SetActive (false);
		// Fireballs[2] is parked under Fireballs[3] at local origin with unit scale, ready for the
		// next throw.
		Fireballs [2].transform.parent = Fireballs [3].transform;
		Fireballs [2].transform.localPosition = new Vector3 (0f, 0f, 0f);
		Fireballs [2].transform.localScale = new Vector3 (1f, 1f, 1f);
		rotationSpeed = 0;
		isMoving = false;
		isThrowingFlame = false;
	}

	IEnumerator ThrowFlame () {
		isThrowingFlame = true;
		Fireballs [0].transform.localScale = new Vector3 (0.1f, 0.1f, 1f);
		Fireballs [1].transform.localScale = new Vector3 (0.1f, 0.1f, 1f);
		Fireballs [0].gameObject.SetActive (true);
		rotationSpeed = -1;
		// i runs 0 to 80, so growth lasts 81 frames. Scale goes from 0.1 to 0.1 + 81 × 0.02 =
		// 1.72.
		for (int i = 0; i <= 80; i++) {
			Fireballs [0].transform.localScale += new Vector3 (0.02f, 0.02f, 0);
			Fireballs [1].transform.localScale += new Vector3 (0.02f, 0.02f, 0);
			rotationSpeed -= 0.1f;
			yield return null;
		}

		Fireballs [1].gameObject.SetActive (true);
		Fireballs [0].gameObject.SetActive (false);

		for (int i = 0; i <= 40; i++) {
			rotationSpeed -= 0.1f;
			yield return null;
		}

		SmokeEffect.SetActive (true);
		Vector2 destination = GetDestination ();
		Jewel jewel = PoolManager.current.GetJewelAtLocation (Mathf.FloorToInt (destination.x), Mathf.FloorToInt (destination.y));
		// Only a live, unlocked, movable, non-bomb jewel whose PowerUp is not 3 is replaced.
		// Otherwise only smoke shows before StopFlame.
		if (jewel && !jewel.IsBomb && jewel.PowerUp != 3 && !jewel.IsDestroyed && !jewel.IsLocked () && jewel.AllowMove) {
			// Example: a target one column right in the same row gives about -90, then -360, then
			// +360, so about 0 degrees.
			float degree = -Mathf.Atan2 (destination.x - column, destination.y - row) * 180 / 3.14f;
			degree -= 270;
			if (degree < 0f) {
				degree += 360;
			}
			Fireballs [2].SetActive (true);
			Fireballs [2].transform.parent = null;
			Fireballs [2].transform.localRotation = Quaternion.Euler (0f, 0f, degree);
			Fireballs [2].transform.position = transform.position;
			Fireballs [2].transform.localScale = new Vector3 (2f, 2f, 1f);
			// Lerp clamps t at 1, so the fireball reaches the target at step 10 and stays there
			// for the last four frames.
			for (int i = 0; i < 15; i++) {
				Fireballs [2].transform.position = Vector3.Lerp (transform.position, new Vector3 (destination.x, destination.y, transform.position.z), i / 10f);
				yield return null;
			}
			Fireballs [2].transform.position = destination;

			if (IsInferno) {
				GameManager.current.AddItem ("Inferno", Mathf.FloorToInt (destination.x), Mathf.FloorToInt (destination.y));
			} else if (IsBlaze) {
				GameManager.current.AddItem ("Blaze", Mathf.FloorToInt (destination.x), Mathf.FloorToInt (destination.y));
			} else {
				GameManager.current.AddItem ("Fire", Mathf.FloorToInt (destination.x), Mathf.FloorToInt (destination.y));
			}
			SoundManager.current.PlayCreateFireSound (0);
			jewel.gameObject.SetActive (false);
		}

		StopFlame ();
		yield return null;
	}
}
