/*
 * Plays the jewel-landing tick when a 2D collision hits this object.
 */
using UnityEngine;

public class SpinFlippter : MonoBehaviour {

	void OnCollisionEnter2D (Collision2D coll) {
		SoundManager.current.PlayJewelLandSound ();
	}

}
