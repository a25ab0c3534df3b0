/*
 * Sets up a breakable with zero health whose hurt state is death; crates sink slowly and, on
 * dying, play a sound, spawn their first spawn object and leave the map.
 */
using UnityEngine;
using System;

public class Breakable : GameObj {

	void Start () {
		base.Start();
		
		hp=0;
		teamID=20;
		hurtState=S_DIE;
		dieState=S_DIE;
		damage=baseDamage=0;
		
		// Keeps the text before any '(', '_' or ' ', so "crate_2 (1)" becomes "crate".
		name=name.Split('(')[0];
		name=name.Split('_')[0];
		name=name.Split(' ')[0];
		
		state=0;
		if(name=="crate"){
			state=S_CRATE;
			dieState=S_CRATEDIE;
		}
		
		if(objectID==string.Empty){
			// The ID comes from the position; x 12.7 and z -3.2 give "br12_-3".
			objectID="br"+(int)transform.position.x+"_"+(int)transform.position.z;
			MapManager.addObjectID(objectID, this);
		}
	}

	void doCrate(){
		vel.y=-0.03f;
	}
	
	void doCrateDie(){
		Common.PlaySound("breakwood");
		GameObject obj=(GameObject)Instantiate(objSpawn[0], transform.position, objSpawn[0].transform.rotation);
		obj.transform.parent=transform.parent;
		setState(S_DIE);
		MapManager.removeObject(this);
	}

	void FixedUpdate () {
		if(state==S_CRATE)  doCrate();
		if(state==S_CRATEDIE)  doCrateDie();
	}
}
