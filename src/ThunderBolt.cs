/*
 * Puts each particle renderer on the GameHeader sorting layer at order 50 when the object wakes.
 */
using UnityEngine;

public class ThunderBolt : MonoBehaviour {

	public GameObject[] Particles;

	private void Awake() {
		for (int i=0;i<Particles.Length; i++) {
			Particles[i].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameHeader";
			Particles[i].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = 50;
		}
	}

}
