/*
 * Restarts every child particle system on enable: it stops and clears them at once, then plays
 * them again one frame later from a coroutine.
 */
using UnityEngine;
using System.Collections;

public class CFX_ShurikenThreadFix : MonoBehaviour {
	ParticleSystem[] systems;

	void OnEnable() {
		systems = GetComponentsInChildren<ParticleSystem>();
		foreach(ParticleSystem sys in systems) {
			sys.Stop(true);
			sys.Clear(true);
		}
		StartCoroutine("WaitFrame");
	}

	IEnumerator WaitFrame() {
		yield return null;
		foreach(ParticleSystem sys in systems) {
			sys.Play(true);
		}
	}
}
