/*
 * Puts its particle effect on the GameBoard sorting layer at order 5 when it starts; Update does
 * nothing.
 */
using UnityEngine;

public class Tornado : MonoBehaviour {

	public GameObject ParticleEffect;

	void Start() {
		ParticleEffect.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameBoard";
		ParticleEffect.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = 5;
	}

	void Update () {
	}
}
