/*
 * Throws a boss's rigidbody pieces on the first LateUpdate with jittered velocity and matching
 * torque, applies a per-instance random gravity each frame, and destroys the object after
 * lifeSpan*60 frames.
 */
using UnityEngine;

public class CorpseBoss : MonoBehaviour {

	public float lifeSpan = 10.0f;
	public float torqueRatio = 40;

	public Vector3 hurtDir;
	public Vector3 hurtPos;
	public Vector3 vel;
	public float gravRatio = 1.0f;
	/// <summary>
	/// Picked once per instance when the component is created, then scaled by gravRatio in Start.
	/// </summary>
	float gravY = -0.05f - Common.Rnd(0.05f);
	Rigidbody[] list;
	int endFrame;

	int frameCount = 0;


	// Use this for initialization
	void Start () {
		transform.parent = MapManager.rootRoom.transform;
		gravY *= gravRatio;
	}
	
	// Update is called once per frame
	void LateUpdate () {

		frameCount++;
		if( frameCount == 1 ){
			vel = hurtDir * 40.0f;
			endFrame = Common.FrameCount() + (int)(lifeSpan*60.0f);
			list = GetComponentsInChildren<Rigidbody>();
			for( int i = 0; i < list.Length; i++ ){
				Vector3 rndVel = vel;
				// x and z get -6 plus Common.Rnd(12); y only adds Common.Rnd(3.0f) with no
				// negative offset.
				rndVel.x += -6.0f + Common.Rnd(12);
				rndVel.y += Common.Rnd(3.0f);
				rndVel.z += -6.0f + Common.Rnd(12.0f);
				list[i].useGravity = false;
				list[i].drag = 0.1f;
				list[i].velocity = rndVel;
				list[i].AddTorque( rndVel * torqueRatio );
			}
		}
		
		for( int i = 0; i < list.Length; i++ ){
			list[i].velocity += Vector3.up * gravY;
		}

		if( Common.FrameCount() > endFrame ){
			Destroy( gameObject );
		}

	}
}
