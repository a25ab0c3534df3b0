/*
 * Plays a timed explosion burst on a boss by counting physics frames, playing explosion sounds in
 * bursts and spawning randomly scaled effects, then destroys itself; on character select it is
 * removed at once.
 */
using UnityEngine;

public class BossBubbling : MonoBehaviour {

	public float duration=20;
	int stateFrame=0;

	void Start () {
		if(GameUI.state==GameUI.ST_CHARSELECT){
			Destroy(gameObject);
			return;
		}
		transform.parent=MapManager.rootRoom.transform;
	}
	
	void FixedUpdate () {
		stateFrame++;
		// Sounds fire on frames 1, 7 and 13 of each 24-frame cycle, then stay silent for the rest.
		if(stateFrame%6==1 && stateFrame%24<18){
			Common.PlayDieSound("explode"+(1+Common.Rnd(2)));
		}
		// Low quality spawns an effect every 6 frames instead of every 3.
		int interval=GameUI.qualityLevel<=0? 6:3;
		if(stateFrame%interval==1){
			Vector3 pos=Vector3.zero;
			pos.x+=Common.Rnd(1f)-0.5f;
			pos.y+=Common.Rnd(1f)-0.5f;
			pos.z+=Common.Rnd(1f)-0.5f;
			GameObject obj=MapManager.Inst(MapManager.GetInstance().fxList[0], transform.position, Quaternion.identity);
			obj.transform.parent=transform;
			obj.transform.localPosition=pos;
			obj.transform.LookAt(MyCamera.getInstance().transform.position);
			// After facing the camera, the effect moves 20 units toward it, then is reparented to
			// the room so it stops following the boss.
			obj.transform.position+=obj.transform.forward*20f;
			obj.transform.parent=MapManager.rootRoom.transform;
			obj.transform.localScale=Vector3.one*GameUI.camBound.transform.localScale.y*(1.5f+Common.Rnd(1.5f));
		}
		// The end is duration*50 frames; the default 20 gives 1000 frames.
		if(stateFrame>duration*50){
			Destroy(gameObject);
		}
	}
}
