/*
 * Keeps mines on a 5-unit grid in a static table keyed "x_y", so each cell holds one mine and a
 * newer mine replaces the older one. Each mine registers itself in Start, and at most once every
 * 30 frames registration also removes mines that have fallen behind the left edge of the camera
 * range.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class Mine : Enemy
{
	
	public static int removeMineFrame = 0;
	/// <summary>
	/// Collects the mines first and removes them afterward, so the table is not changed while it is
	/// being enumerated.
	/// </summary>
	public static void checkRemoveMines ()
	{
		ArrayList removeList = new ArrayList ();
		foreach (DictionaryEntry entry in mineMap) {
			Mine mine = (Mine)entry.Value;
			if (mine) {
				if (mine.transform.position.x < MapManager.targetCamPos.x - MapManager.camRangeX) {
					removeList.Add (mine);
				}
			}
		}
		
		for (int i=0; i<removeList.Count; i++) {
			MapManager.removeObject ((GameObj)removeList [i]);
			removeMine ((Mine)removeList [i]);
		}
	}
	
	public static Hashtable mineMap = new Hashtable ();
	
	public static void addMine (Mine mine)
	{
		// Snapping example: x 7.4 gives 1.48, which rounds to 1 and becomes 5; y -2 gives -0.4,
		// which rounds to 0, so the key is "5_0".
		int x = Mathf.RoundToInt (mine.transform.position.x / 5) * 5;
		int y = Mathf.RoundToInt (mine.transform.position.y / 5) * 5;
		mine.pos.x = x;
		mine.pos.y = y;
		mine.transform.position = mine.pos;
		string key = x + "_" + y;
		Mine mineBefore = (Mine)mineMap [key];
		// A different mine already in the cell is sent through removeObject before this one takes
		// its place.
		if (mineBefore && mineBefore != mine) {
			MapManager.removeObject (mineBefore);
		}
		if (mineMap.ContainsKey (key)) {
			mineMap.Remove (key);
		}
		mineMap.Add (key, mine);
		// removeMineFrame limits culling to once per 30 frames.
		if (Common.FrameCount () > removeMineFrame) {
			removeMineFrame = Common.FrameCount () + 30;
			checkRemoveMines ();
		}
	}
	
	public static void removeMine (Mine mine)
	{
		int x = Mathf.RoundToInt (mine.transform.position.x / 5) * 5;
		int y = Mathf.RoundToInt (mine.transform.position.y / 5) * 5;
		string key = x + "_" + y;
		if (mineMap.ContainsKey (key)) {
			mineMap.Remove (key);
		}
	}
	
	public static Mine getMine (Vector3 pos)
	{
		int x = Mathf.RoundToInt (pos.x / 5) * 5;
		int y = Mathf.RoundToInt (pos.y / 5) * 5;
		
		string key = x + "_" + y;
		return (Mine)mineMap [key];
	}
	
	
	/// <summary>
	/// Does nothing on the character select screen. Otherwise it sets team 3 and scales damage and
	/// hp by the AI ratios. Mines named enemymine1 get no die state and an invulnerability frame
	/// 99999 frames ahead, and their hp is added to damageTotal.
	/// </summary>
	public void Start ()
	{
		if (GameUI.state == GameUI.ST_CHARSELECT) {
			return;
		}
		
		
		if (fxDie == null) {
			fxDie = MapManager.GetInstance ().fxList [0];
		}
		teamID = 3;
		rewardRatio = 1;
		initFlash ();
		addMine (this);
		damage = baseDamage = 20*GameUI.aiDamageRatio;
		hp = 1.5f *GameUI.aiHPRatio;
		dieState = GameObj.S_DIE;
		if (name.StartsWith ("enemymine1")) {
			dieState = 0;
			invFrame = Common.FrameCount () + 99999;
			GameUI.damageTotal += hp;
		}
	}
}
