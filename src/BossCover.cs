/*
 * Blows away a boss cover once the camera nears it: from camera bound 10 up, when the target
 * camera x passes 40 units before the cover, it drifts down and spins, spawning explosion effects
 * at random offsets each step, and is destroyed after 180 frames.
 */
using UnityEngine;

public class BossCover : MonoBehaviour {

	int state;
	int stateFrame=0;
	Vector3 pos, euler, vel;
	
	void Start () {
		if(GameUI.state==GameUI.ST_CHARSELECT){
			Destroy(gameObject);
			return;
		}
		euler=transform.eulerAngles;
	}
	
	void FixedUpdate () {
		pos=transform.position;
		if(state==0 && GameUI.camBound && GameUI.camBound.camBoundID>=10 && MapManager.targetCamPos.x>pos.x-40f){
			state=1;
			print("blow cover "+GameUI.camBound.camBoundID);
		}
		if(state==1){
			stateFrame++;
			vel.y=-0.17f;
			vel.x=-0.1f;
			vel.z=-0.2f;
			pos+=vel;
			euler.z+=0.1f;
			euler.y+=0.5f;
			Vector3 pos2=pos;
			pos2.x+=-20+Common.Rnd(40);
			pos2.y+=-10+Common.Rnd(20);
			GameObject obj=(GameObject)Instantiate(MapManager.GetInstance().fxList[0], pos2, Quaternion.identity);
			obj.transform.position=pos2;
			obj.transform.localScale=Vector3.one*(2f+Common.Rnd(2f));
			// Sounds play on frames 1, 7, 13, 19, 25, 31 and 37 only.
			if(stateFrame%6==1 && stateFrame<40){
				Common.PlayDieSound("explode"+(1+Common.Rnd(2)));
			}
			if(stateFrame>180){
				Destroy(gameObject);
			}
		}
		transform.position=pos;
		transform.eulerAngles=euler;
	}
}
