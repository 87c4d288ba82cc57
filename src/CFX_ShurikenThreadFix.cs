/*
 * On enable, turns off emission on all child particle systems, then after one frame turns it back
 * on and restarts them.
 */
using UnityEngine;
using System.Collections;

public class CFX_ShurikenThreadFix : MonoBehaviour 
{
	private ParticleSystem[] systems;
	void OnEnable()
	{
		systems = GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem ps in systems) ps.enableEmission = false;
		StartCoroutine("WaitFrame");
	}

	IEnumerator WaitFrame()
	{
		yield return null;
		foreach (ParticleSystem ps in systems) {ps.enableEmission = true; ps.Play(true);}
	}
}
