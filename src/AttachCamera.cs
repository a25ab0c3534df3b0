/*
 * Shifts this object every physics step by the map scroll velocity.
 */
using UnityEngine;

public class AttachCamera : MonoBehaviour {
	
	void FixedUpdate () {
		transform.position+=MapManager.scrollVel;
	}
}
