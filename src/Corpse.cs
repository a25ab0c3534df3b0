/*
 * Throws a dead body's rigidbody pieces away from the hit on its first LateUpdate, then pulls them
 * down with its own per-frame gravity and destroys the object once Common.FrameCount passes
 * lifeSpan*60 frames.
 */
using UnityEngine;

public class Corpse : MonoBehaviour {
	public float lifeSpan = 10.0f;
	public Vector3 hurtDir;
	public Vector3 hurtPos;
	public Vector3 vel;
	public float velZ = 30.0f;
	public float velY;
	public float gravY = -0.8f;
	public float rndVel = 5.0f;
	public float torque = 100.0f;
	public float hurtVelRatio = 1.0f;
	private Rigidbody[] list;
	private int endFrame;
	private int frameCount = 0;

	// Use this for initialization
	void Start () {
		transform.parent = MapManager.rootRoom.transform;
	}
	
	// Update is called once per frame
	void LateUpdate () {

		frameCount++;
		// Setup runs once, on the first LateUpdate; the gravity loop below depends on list being
		// filled here.
		if( frameCount == 1 ){
			// Example: hurtDir (1,0,0), hurtVelRatio 1, velZ 30 and velY 0 give vel (40,0,30).
			vel = hurtDir * 40.0f * hurtVelRatio;
			vel += Vector3.forward * velZ;
			vel += Vector3.up * velY;
			endFrame = Common.FrameCount() + (int)(lifeSpan*60.0f);
			list = GetComponentsInChildren<Rigidbody>();
			if( list.Length == 0 ){
				list = GetComponents<Rigidbody>();
			}
			for( int i = 0; i < list.Length; i++ ){
				Vector3 pieceVel = vel;
				if( this.rndVel > 0.0f ){
					// Each axis is shifted by -rndVel plus Common.Rnd(rndVel*2), so the pieces
					// spread around the shared vel.
					pieceVel.x += -this.rndVel + Common.Rnd( this.rndVel*2.0f );
					pieceVel.y += -this.rndVel + Common.Rnd( this.rndVel*2.0f );
					pieceVel.z += -this.rndVel + Common.Rnd( this.rndVel*2.0f );
				}
				if( torque > 0.0f ){
					list[i].AddTorque( pieceVel * torque );
				}
				list[i].velocity = pieceVel;
				// Built-in gravity is off; gravY is added to velocity once per LateUpdate instead.
				list[i].useGravity = false;
				list[i].drag = 0.1f;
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
