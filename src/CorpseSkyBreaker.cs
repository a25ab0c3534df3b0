/*
 * Lets a wreck's rigidbody pieces sink slowly: on the first LateUpdate each gets velocity (0,-3,1)
 * with gravity off, then a small constant torque is added every frame until lifeSpan*60 frames
 * (360 by default) pass and the object is destroyed.
 */
using UnityEngine;

public class CorpseSkyBreaker : MonoBehaviour {

	public Vector3 hurtDir;
	public Vector3 hurtPos;
	public Vector3 vel;

	Rigidbody[] list;
	int endFrame;
	int frameCount = 0;
	public float lifeSpan = 6;


	// Use this for initialization
	void Start () {
		transform.parent = MapManager.rootRoom.transform;
	}
	
	// Update is called once per frame
	void LateUpdate () {

		frameCount++;
		if( frameCount == 1 ){
			endFrame = Common.FrameCount() + (int)(lifeSpan*60.0f);
			list = GetComponentsInChildren<Rigidbody>();
			for( int i = 0; i < list.Length; i++ ){
				list[i].useGravity = false;
				list[i].drag = 0.1f;
				list[i].velocity = Vector3.down * 3.0f + Vector3.forward * 1.0f;
			}
		}

		for( int i = 0; i < list.Length; i++ ){
			list[i].AddTorque( new Vector3(0.016f,0,0.03f) );
		}

		if( Common.FrameCount() > endFrame ){
			Destroy( gameObject );
		}
	}
}
