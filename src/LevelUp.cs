/*
 * Shows a short effect at the camera target that grows and rises, drifts with the map scroll, and
 * is destroyed after 120 fixed steps.
 */
using UnityEngine;

public class LevelUp : MonoBehaviour {
	private int stateFrame;
	// Use this for initialization
	void Start () {
	
	}
	
	void FixedUpdate () {
		stateFrame++;
		
		if(stateFrame==1)transform.position = MapManager.targetCamPos;
		if(stateFrame<20){
			transform.localScale += Vector3.one*0.02f;
			transform.position += Vector3.up * 0.1f;
		}
		if(stateFrame>120)Destroy(gameObject); 
		transform.position += MapManager.scrollVel;
	}
}
