/*
 * Each physics step clears any upward y velocity on this object's Rigidbody, so it can fall or
 * slide but not rise.
 */
using UnityEngine;

public class CrushinatorRigidbody : MonoBehaviour {

	Rigidbody rigidbody;

	// Use this for initialization
	void Start () {
		rigidbody = gameObject.GetComponent<Rigidbody>();
	}
	
	void FixedUpdate () {
		Vector3 vel = rigidbody.velocity;
		if( vel.y > 0.0f ){
			vel.y = 0.0f;
		}
		rigidbody.velocity = vel;
	}
}
