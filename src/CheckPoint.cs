/*
 * Marks a checkpoint saved when the player passes it or when the shared checkpoint ID reaches its
 * parent CameraBound's ID. Upward checkpoints test the player's height, and the others test x
 * position. Saving copies the damage totals, plays a sound and shows the saved marker. Only a save
 * made by passing sends the checkpoint.
 */
using UnityEngine;

public class CheckPoint : MonoBehaviour {

	public bool isUp;
	
	CameraBound camBound;
	bool isTriggered;

	// Use this for initialization
	void Start () {
		camBound=GetComponentInParent<CameraBound>();
	}
	
	void FixedUpdate () {
		// This covers an ID raised elsewhere, for example by a later checkpoint, and sends
		// nothing.
		if(!isTriggered && GameUI.checkPointID>=camBound.camBoundID){
			isTriggered=true;
			GameUI.accuDamage=GameUI.damageDone;
			GameUI.accuDamageTotal=GameUI.damageTotal;
			print("accuDamage="+GameUI.accuDamage+" "+GameUI.accuDamageTotal);
			Common.PlayForcedSound("checkpoint");
			transform.Find("checkpointSaved").gameObject.SetActive(true);
			transform.Find("checkpointNotSaved").gameObject.SetActive(false);
		}
		Player p=Player.GetMyPlayer();
		if(isUp && p){
			// It fires from 2 units below; at y 10 it fires once the player passes y 8.
			if(p.pos.y>transform.position.y-2f) {
				if(camBound && GameUI.checkPointID<camBound.camBoundID && GameUI.state==GameUI.ST_GAME){
					isTriggered=true;
					GameUI.checkPointID=camBound.camBoundID;
					Common.PlayForcedSound("checkpoint");
					GameUI.accuDamage=GameUI.damageDone;
					GameUI.accuDamageTotal=GameUI.damageTotal;
					print("accuDamage="+GameUI.accuDamage+" "+GameUI.accuDamageTotal);
					transform.Find("checkpointSaved").gameObject.SetActive(true);
					transform.Find("checkpointNotSaved").gameObject.SetActive(false);
					Common.GetInstance().sendCheckPoint();
				}	
			}
		}
		if(!isUp && p){
			if(p.pos.x>transform.position.x-2f) {
				// The ID only moves up, so a bound at or below the current ID never saves again.
				if(camBound && GameUI.checkPointID<camBound.camBoundID && GameUI.state==GameUI.ST_GAME){
					isTriggered=true;
					GameUI.checkPointID=camBound.camBoundID;
					GameUI.accuDamage=GameUI.damageDone;
					GameUI.accuDamageTotal=GameUI.damageTotal;
					print("accuDamage="+GameUI.accuDamage+" "+GameUI.accuDamageTotal);
					Common.PlayForcedSound("checkpoint");
					transform.Find("checkpointSaved").gameObject.SetActive(true);
					transform.Find("checkpointNotSaved").gameObject.SetActive(false);
					Common.GetInstance().sendCheckPoint();
				}	
			}
		}
	}
}
