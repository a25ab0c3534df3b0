/*
 * Moves one ending-scene character through a small state machine run each FixedUpdate: hovering
 * near a drifting spawn point, escaping up-left, falling down-right, or coming back before
 * hovering again. Scroll velocity is added to positions so the character keeps pace with the
 * scene.
 */
using UnityEngine;

public class EndingChar : GameObj {

	public static int END_FLY = 1;
	public static int END_ESCAPE = 2;
	public static int END_DIE = 3;
	public static int END_COMEBACK = 4;


	// Use this for initialization
	void Start () {
		spawnPos = transform.position;
		euler = transform.eulerAngles;
		startEulerZ = euler.z;

		setState (END_FLY);
		transform.parent = MapManager.rootRoom.transform;
	}
	
	void FixedUpdate () {

		stateFrame++;

		// Both anchors move with the scroll so hover targets keep pace with the scene.
		targetPos += MapManager.scrollVel;
		spawnPos += MapManager.scrollVel;
		pos = transform.position;
		if( state == END_FLY ){

			if( stateFrame%60 == 1 ){
				targetPos.y = spawnPos.y + (-3+Common.Rnd(6.0f));
			}
			if( stateFrame%110 == 1 ){
				targetPos.x = spawnPos.x + (-1+Common.Rnd(2.0f));
			}
			// Steers toward targetPos only while more than 0.2 away, adding 0.004 on x and 0.006
			// on y per step.
			if( Common.getDist3( pos-targetPos ) > 0.2f ){
				if( pos.x < targetPos.x ){
					vel.x += 0.004f ;
				}
				if( pos.x > targetPos.x ){
					vel.x -= 0.004f ;
				}
				if( pos.y < targetPos.y ){
					vel.y += 0.006f ;
				}
				if( pos.y > targetPos.y ){
					vel.y -= 0.006f ;
				}
			}
			// Roll follows vertical speed: vel.y 0.05 turns z by -6 degrees from the start angle.
			euler.z = startEulerZ + vel.y*-120 ;
			pos += vel + MapManager.scrollVel;

			vel *= 0.9f;

			// Adds Common.Rnd(110) on the first step so the 60- and 110-step retarget timers
			// differ between characters.
			if( stateFrame == 1 ){
				stateFrame += Common.Rnd(110);
			}
		}
		if( state == END_ESCAPE ){
			vel.y += 0.001f;
			vel.x -= 0.001f;

			transform.LookAt( transform.position + (vel*3.0f + MapManager.scrollVel) );

			pos += vel + MapManager.scrollVel;
		}

		if( state == END_DIE ){
			vel.y -= 0.001f;
			vel.x += 0.001f;
			pos += vel + MapManager.scrollVel;
			// After 110 steps its own velocity is zeroed and it only follows the scroll.
			if( stateFrame > 110 ){
				vel.x = vel.y = 0;
			}
		}

		if( state == END_COMEBACK ){
			// Rises up and left for 110 steps, then returns to hovering.
			if( stateFrame < 110 ){

				vel.y += 0.001f;
				vel.x -= 0.001f;
			}else{
				setState (END_FLY);
			}
			pos += vel + MapManager.scrollVel;
		}

		transform.eulerAngles = euler;
		transform.position = pos;
	}
}
