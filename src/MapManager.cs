/*
 * Builds a stage from a resource prefab under a fresh root object, tracks spawned game objects by
 * string ID in a shared static table, and scrolls the camera along a chain of numbered camera
 * bounds each fixed step. spawnMap must run before scrolling or spawning, since FixedUpdate,
 * spawnWeapon and spawnPlayer do nothing while no root exists. Objects leave through removeObject,
 * which either destroys them or parks them inactive in a per-name pool that Inst draws from before
 * it instantiates anything new. Most state is static, so the single instance registered in Awake
 * is reached through GetInstance for its prefab lists.
 */
using UnityEngine;
using System.Collections;


public class MapManager : MonoBehaviour
{
	public static GameObject rootRoom;
	public static GameObject recyclePool;
	/// <summary>
	/// Maps an object name to an ArrayList of inactive GameObjects waiting under recyclePool; each
	/// spawnMap replaces it with an empty table.
	/// </summary>
	public static Hashtable recycleMap;
	/// <summary>
	/// Maps object ID strings to GameObj components; the counting, targeting and nuke searches all
	/// scan this table and skip destroyed entries.
	/// </summary>
	public static Hashtable objectMap=new Hashtable();
	public GameObject[] mapList;
	public GameObject[] charList;
	public GameObject[] petList;
	public GameObject[] weaponList;
	public GameObject[] fxList;
	public GameObject[] spawnList;
	
	public GameObject lightDirection;
	public static GameObject objMap;
	public static GameObject skyBox;
	
	public static Vector3 camOffset=new Vector3(0,16,-32);
	public static Vector3 camMin=new Vector3(7,8, -25);
	public static Vector3 camMax=new Vector3(-7,11, -32);
	
	public static float maxScrollSpeed=0.1f;
	/// <summary>
	/// Current scroll speed, eased by doScroll toward the active bound's speed in steps of 1; each
	/// step moves by this value divided by 60.
	/// </summary>
	public static float scrollSpeed;
	/// <summary>
	/// Current camera distance behind the target, eased toward the active bound's offsetZ in steps
	/// of 0.5.
	/// </summary>
	public static float offsetZ;
	public static int joinFrame;
	
	/// <summary>
	/// Set of IDs passed to addDead, each stored once with the value true; Start and removeRooms
	/// reset it.
	/// </summary>
	public static Hashtable deadMap;
	void Awake()
	{
		mapManager=this;
	}
	
	// Use this for initialization
	void Start ()
	{
		deadMap=new Hashtable();
		// Destroys any previous stage roots and empties the ID tables before the first stage is
		// spawned.
		removeRooms();
	}
	public static ArrayList trashList=new ArrayList();
	public static ArrayList midList=new ArrayList();
	public static ArrayList bossList=new ArrayList();
	public static ArrayList trashListCurrent=new ArrayList();
	public static ArrayList midListCurrent=new ArrayList();
	public static ArrayList bossListCurrent=new ArrayList();
	
	public static Bounds cameraBound;
	
	static MapManager mapManager;
	public static MapManager GetInstance ()
	{
		return mapManager;
	}
	/// <summary>
	/// Tears down the current stage: destroys the root and the pool and starts new ID and dead
	/// tables; recycleMap is only replaced by the next spawnMap.
	/// </summary>
	public static void removeRooms ()
	{
		
		GameUI.bossList=new ArrayList();
		
		Destroy (rootRoom);
		Destroy (recyclePool);
		deadMap=new Hashtable();
		objectMap =new Hashtable();
		
	}
	public void spawnMap ()
	{
		Common.setRndID(Common.mapRndID);
		removeRooms ();
		rootRoom = new GameObject ();
		// The pool object is inactive, so recycled objects parented to it are hidden and their
		// scripts stop updating.
		recyclePool = new GameObject ();
		recyclePool.SetActive (false);
		recycleMap = new Hashtable ();
		GameObject map = objMap = (GameObject)Instantiate (Resources.Load ("stage" + GameUI.mapID));
		
		map.transform.SetParent(rootRoom.transform);
		defaultSpawnPos=Vector3.zero;
		targetCamPos=defaultSpawnPos;
		GameUI.distanceDone=0;
		// Sums straight-line lengths between consecutive bounds; with bounds at x = 0, 10 and 30
		// and checkPointID 1, only the segment with i = 0 counts as done, so distanceDone is 10
		// and distanceTotal is 30.
		float distance=0;
		for (int i=0; i<12; i++) {
			Transform bound=map.transform.Find ("cameraBound" + (i));
			if (bound) {
				Transform bound2=map.transform.Find ("cameraBound" + (i + 1));
				if(bound2){
					distance+=Common.getDist3(bound2.position,bound.position);
					if(i<GameUI.checkPointID){
						GameUI.distanceDone=distance;
					}
				}
			}
		}
		
		
		GameUI.distanceTotal=distance;
		// Starts at the first active bound at or after the saved checkpoint and pairs it with the
		// bound numbered one higher as the scroll target.
		for (int i=GameUI.checkPointID; i<12; i++) {
			if (map.transform.Find ("cameraBound" + (i)) && map.transform.Find ("cameraBound" + (i)).gameObject.GetActive ()) {
				GameUI.camBound = map.transform.Find ("cameraBound" + (i)).GetComponent<CameraBound> ();
				GameUI.nextBound = map.transform.Find ("cameraBound" + (i + 1)).GetComponent<CameraBound> ();
				break;
			}
		}
		CheckPoint ckp=GameUI.camBound.transform.GetComponentInChildren<CheckPoint>();
		
		// Marks the checkpoint of the starting bound as already saved.
		if(ckp){
			ckp.transform.Find("checkpointSaved").gameObject.SetActive(true);
			ckp.transform.Find("checkpointNotSaved").gameObject.SetActive(false);
		}
		
		
		GameUI.CustomLog ("start"+GameUI.getLocation());
		scrollSpeed = GameUI.camBound.scrollSpeed;
		offsetZ = GameUI.camBound.offsetZ;


		// Places the camera 7 units above and offsetZ units behind the start bound; doScroll keeps
		// this same relation between the camera and targetCamPos.
		MyCamera.getInstance().transform.position=GameUI.camBound.transform.position+Vector3.up*7+Vector3.back*GameUI.camBound.offsetZ;
	}

	/// <summary>
	/// Duplicate IDs are ignored, so repeated reports of the same death leave one entry.
	/// </summary>
	public void addDead(string objectID){
		if(deadMap.ContainsKey(objectID))
			return;
		deadMap.Add(objectID,true);
	}
	public static Vector3 defaultSpawnPos;
	public static Vector3 teleportPos;
	public static Vector3 checkPointPos;
	public static Vector3 targetCamPos;
	public static Vector3 scrollVel;
	public static int activeEnemyCount;
	public static int enemyCountInBound;
	public static float camRangeX,camRangeY,camScale;
	
	/// <summary>
	/// Counts members of one team in objectMap whose hp is above 0; destroyed entries are skipped.
	/// </summary>
	public static int getMemberCount (int teamID)
	{
		int count = 0;
		foreach (DictionaryEntry entry in objectMap) {
			GameObj obj = (GameObj)entry.Value;
			if (obj && obj.teamID == teamID && obj.hp > 0)
				count++;
		}
		return count;
	}
	/// <summary>
	/// Teams numbered 20 and above count as enemies here, and only those with hp above 0 are
	/// counted.
	/// </summary>
	public static int getActiveEnemy ()
	{
		int count = 0;
		foreach (DictionaryEntry entry in objectMap) {
			GameObj obj = (GameObj)entry.Value;
			if (obj && obj.teamID >= 20 && obj.hp>0)
				count++;
		}
		return count;
	}
	/// <summary>
	/// Runs every fixed step while a stage exists. It moves targetCamPos by scrollSpeed/60 along
	/// the direction from the current bound to the next, keeps the camera 7 up and offsetZ back
	/// from that target, adds the step length to distanceDone, and hands over to the next bound on
	/// arrival.
	/// </summary>
	public void doScroll(){
		if(GameUI.camBound){
			// The current bound's scale sets the visible range: a scale of (2, 1, 1) gives
			// camRangeX 50 and camRangeY 14, and Mine uses camRangeX to cull mines left of the
			// view.
			camScale=GameUI.camBound.transform.localScale.y;
			camRangeX=GameUI.camBound.transform.localScale.x*25;
			camRangeY=GameUI.camBound.transform.localScale.y*14;
		}
		if (GameUI.camBound && GameUI.nextBound) {
			Vector3 targetCamPosDiff = GameUI.nextBound.transform.position-GameUI.camBound.transform.position;
			Vector3 offset = scrollVel = Vector3.Normalize (targetCamPosDiff) * scrollSpeed / 60;
			// Recovers the current target from the camera position by undoing the 7-up,
			// offsetZ-back placement, then advances it by one step.
			targetCamPos = MyCamera.getInstance().transform.position + Vector3.down * 7 + Vector3.forward * offsetZ+offset;
			MyCamera.getInstance().transform.LookAt(targetCamPos);
			// Speed changes by at most 1 per step: from 3 toward a bound speed of 6 it goes 4,
			// then 5, then snaps to 6 once it is within 1.
			if (scrollSpeed + 1 < GameUI.camBound.scrollSpeed) {
				scrollSpeed += 1;
			}
			else if (scrollSpeed - 1 > GameUI.camBound.scrollSpeed) {
				scrollSpeed -= 1;
			} else {
				scrollSpeed = GameUI.camBound.scrollSpeed;
			}
			// offsetZ moves 0.5 per step and otherwise stays put; unlike speed it gets no final
			// snap, so it can settle up to 0.5 away from the bound's value.
			if (offsetZ + 0.5f < GameUI.camBound.offsetZ) {
				offsetZ += 0.5f;
			}
			else if (offsetZ-0.5f > GameUI.camBound.offsetZ) {
				offsetZ -= 0.5f;
			}
			if(!GameUI.nextBound){
				scrollVel=Vector3.zero;
				scrollSpeed=0;
				offsetZ=GameUI.camBound.offsetZ;
				targetCamPos=GameUI.camBound.transform.position;
			}
			GameUI.distanceDone+=Common.getDist3(scrollVel);
			MyCamera.getInstance().transform.position=targetCamPos+Vector3.up*7+Vector3.back*offsetZ;
			// The arrival threshold scrollSpeed/30 is twice the per-step travel of scrollSpeed/60;
			// at speed 6 that is 0.2 units against 0.1 per step.
			if(Common.getDist3(targetCamPos,GameUI.nextBound.transform.position)<=scrollSpeed/30){
				GameUI.camBound=GameUI.nextBound;
				// Reaching a checkpoint bound records its ID, which spawnMap uses as the starting
				// point on the next build.
				if(GameUI.camBound.isCheckPoint)GameUI.checkPointID=GameUI.camBound.camBoundID;
				string boundID="cameraBound"+(GameUI.nextBound.camBoundID+1);
				// The following bound is found by name across the whole scene; if none exists,
				// nextBound stays the bound just reached.
				GameObject nextBound=GameObject.Find(boundID);
				
				if(nextBound){
					// Snaps the camera to the reached bound before scrolling toward the new
					// target.
					MyCamera.getInstance().transform.position=GameUI.camBound.transform.position+Vector3.up*7+Vector3.back*offsetZ;
					GameUI.nextBound=nextBound.GetComponent<CameraBound>();
				}
			}
		}
	}
	public void FixedUpdate()
	{
		if(!rootRoom)return;
		doScroll ();
	}
	
	/// <summary>
	/// Returns a pooled copy of original if one is waiting under original's name, otherwise
	/// instantiates a new one. A reused object is moved under the stage root and given the prefab's
	/// scale and hp 1. Its Mine, FaceCamera, Weapon and FXRecycle Start methods are then called
	/// directly, because Unity runs Start only once per component.
	/// </summary>
	public static GameObject Inst (GameObject original, Vector3 pos, Quaternion rot)
	{
		ArrayList recycleList = (ArrayList)recycleMap [original.name];
		if (recycleList != null && recycleList.Count > 0) {
			GameObject recycledObj = (GameObject)recycleList [0];
			// Takes the oldest pooled entry first.
			recycleList.RemoveAt (0);
			recycledObj.transform.position=pos;
			recycledObj.transform.rotation=rot;
			recycledObj.transform.parent=rootRoom.transform;
			recycledObj.transform.localScale=original.transform.localScale;
			recycledObj.GetComponent<GameObj>().hp=1;
			Mine mine=recycledObj.GetComponent<Mine>();
			Weapon weapon=recycledObj.GetComponent<Weapon>();
			FXRecycle fx=recycledObj.GetComponent<FXRecycle>();
			FaceCamera fc=recycledObj.GetComponent<FaceCamera>();
			if(mine)mine.Start ();
			if(fc)fc.Start();
			if(weapon)weapon.Start();
			if(fx)fx.Start();
			return recycledObj;
		}
		return GameObject.Instantiate(original, pos, rot);
	}
	/// <summary>
	/// Registers obj under objectID; if the ID is already taken, the conflict is logged and the
	/// first owner keeps it.
	/// </summary>
	public static void addObjectID (string objectID, GameObj obj)
	{
		if (objectMap.ContainsKey (objectID)) {
			print ("objectID conflict " + objectID+" "+obj.name);
			return;
		}
		objectMap.Add (objectID, obj);
		obj.objectID = objectID;
		// Fallback seed from the truncated sum of the local position coordinates: (1.5, 2.7, -10)
		// sums to -5.8, which casts to -5 and gives 5.
		if (obj.rndID == 0) {
			obj.rndID = Mathf.Abs ((int)(obj.transform.localPosition.x + obj.transform.localPosition.y + obj.transform.localPosition.z));
	
		}
	}
	
	/// <summary>
	/// Spawns weapon prefab number type at pos, facing the same way as objParent. It copies the
	/// parent's team, character, weapon level and damage onto every GameObj in the spawned
	/// hierarchy and moves each one directly under the stage root.
	/// </summary>
	public static GameObj spawnWeapon (GameObj objParent, Vector3 pos, int type)
	{
		
		if (rootRoom == null || !objParent) {
			return null;
		}
		GameObject weaponObj = Inst (GetInstance ().weaponList [type], pos, objParent.transform.rotation);
		GameObj obj = null;
		GameObj[] gameObjs = weaponObj.GetComponentsInChildren<GameObj> ();
		for (int i=0; i<gameObjs.Length; i++) {
			obj = gameObjs [i];
			obj.transform.SetParent(rootRoom.transform);
			obj.isOtherPlayer = objParent.isOtherPlayer;
			obj.teamID = objParent.teamID;
			obj.charID = objParent.charID;
			obj.objParent = objParent;
			obj.weaponType = type;
			obj.weaponLV = objParent.weaponLV;
			obj.baseDamage = objParent.baseDamage;
			obj.damage = objParent.damage;
		}
		// Once its GameObj parts have been moved out, a container without its own GameObj is
		// destroyed; the method returns the last GameObj found, or null if there were none.
		if (!weaponObj.GetComponent<GameObj>()) {
			Destroy (weaponObj);
		}
		
		return obj;
	}
	/// <summary>
	/// Creates a character from charList[skinID] at the camera target, or returns the already
	/// registered object for this ID.
	/// </summary>
	public static GameObj spawnPlayer (string objectID, string name, int skinID, int rank, string country, int rating)
	{
		if (rootRoom == null) {
			print("no root room");
			return null;
		}
		if (objectMap.ContainsKey (objectID))
			return (GameObj)objectMap [objectID];
		Vector3 pos = targetCamPos;
		GameObject charObj = GameObject.Instantiate (GetInstance ().charList [skinID], pos, Quaternion.identity) as GameObject;
		charObj.transform.SetParent(rootRoom.transform);
		Player player = charObj.GetComponent<Player> ();
		player.transform.eulerAngles = new Vector3 (0, 90, 0);
		
		player.charID = skinID;
		player.colorID = 0;
		player.teamID = 1;
		// In multiplayer the color index is the player's position in PhotonMenu's player list,
		// matched against IDs of the form "p" plus the Photon player number.
		for (int i=0; GameUI.isMulti && i < PhotonMenu.getInstance().playerList.Count; i++) {
			PhotonPlayer mp = (PhotonPlayer)PhotonMenu.getInstance ().playerList [i];
			string	playerID="p"+mp.ID;
			if(objectID==playerID){
				player.colorID=i;
				player.setHumanPlayer();
			}
		}
			player.pos = pos;
			player.transform.position = pos;
		player.nickName = name;
		player.charID = skinID;
		player.skinID = skinID;
		player.rank = rank;
		player.rating = rating;
		player.country = country;
		player.isOtherPlayer = objectID != Common.getMyPlayerID ();
		addObjectID (objectID, player);
		// The local player's ID uses the same "p" plus Photon number form; in multiplayer the
		// shared player list is reset to hold only this character.
		if (objectID == "p" + PhotonNetwork.player.ID) {
			player.setMyPlayer ();
			player.level=GameUI.charLevel[GameUI.myCharID];
			if(GameUI.isMulti){
				GameUI.playerList.Clear();
				GameUI.playerList.Add(charObj.GetComponent<GameObj>());
			}
		}
		return charObj.GetComponent<GameObj>();
	}
	public static GameObj getClosestEnemy (GameObj obj)
	{
		if (obj == null) {
			return null;
		}
		return getClosestEnemy (obj, obj.transform.position);
	}
	/// <summary>
	/// Scans objectMap for the nearest living, targetable, non-fireball object on another positive
	/// team; because the starting distance is 99999, anything farther away is never picked.
	/// </summary>
	public static GameObj getClosestEnemy (GameObj obj, Vector3 pos)
	{
		if (obj == null) {
			return null;
		}
		float dist = 99999;
		GameObj closestEnemy = null;
		foreach (DictionaryEntry entry in objectMap) {
			
			GameObj objTarget = (GameObj)entry.Value;
			if (!objTarget)
				continue;
			bool isEnemy = objTarget.teamID != obj.teamID ;
				if (objTarget != null && objTarget.hp > 0 && objTarget.teamID > 0 && !objTarget.isFireball && isEnemy && objTarget.isTargetable) {
				float dist2 = Common.getDist3 (pos, objTarget.transform.position);
				
					if (dist2 < dist) {
						closestEnemy = objTarget;
						dist = dist2;
					}
				}
			
		}
		return closestEnemy;
	}

	/// <summary>
	/// Runs the same scan for the nearest fireball with a Weapon on another positive team, measured
	/// from obj's own position; hp is not checked.
	/// </summary>
	public static GameObj getClosestFireball (GameObj obj)
	{
		if (obj == null) {
			return null;
		}
		float dist = 99999;
		GameObj closestEnemy = null;
		foreach (DictionaryEntry entry in objectMap) {
			
			GameObj objTarget = (GameObj)entry.Value;
			if (!objTarget)
				continue;
			Weapon weapon=objTarget.GetComponent<Weapon>();
			if(weapon==null)continue;
			bool isEnemy = objTarget.teamID != obj.teamID ;
				if (objTarget != null && objTarget.teamID > 0  && isEnemy && objTarget.isFireball) {
				float dist2 = Common.getDist3 (obj.transform.position, objTarget.transform.position);
				
					if (dist2 < dist) {
						closestEnemy = objTarget;
						dist = dist2;
					}
				}
			
		}
		return closestEnemy;
	}
	
	public static void nuke (int teamID)
	{
		nuke (teamID, false);
	}
	/// <summary>
	/// Kills every living member of teamID with a positive dieState by setting hp to 0 and entering
	/// that state; when isSend is set, each kill is also passed to sendAction.
	/// </summary>
	public static void nuke (int teamID, bool isSend)
	{
		foreach (DictionaryEntry entry in objectMap) {
			GameObj obj = (GameObj)entry.Value;
			
			if (obj && obj.teamID == teamID  &&obj.hp>0 &&obj.dieState>0) {
				obj.hp = 0;
				obj.setState (obj.dieState);
				if (isSend)
					obj.sendAction ();
			}
		}
	}
	public static void removeObject (string objectID)
	{
		GameObj obj=(GameObj)objectMap [objectID];
		removeObject(obj);
	}
	/// <summary>
	/// During the end or stage-select states the object is destroyed without leaving objectMap.
	/// Otherwise it leaves objectMap and Weapon.weaponList, then is either destroyed if it is not
	/// recyclable or parked in the pool for its name.
	/// </summary>
	public static void removeObject (GameObj obj)
	{
		if (!obj) {
			return;
		}
		
		if (GameUI.state == GameUI.ST_END || GameUI.state == GameUI.ST_STAGESELECT) {
			Destroy (obj.gameObject);
			return;
		}
		objectMap.Remove (obj.objectID);
		Weapon weapon = obj.GetComponent<Weapon> ();
		
		if (weapon) {
			Weapon.weaponList.Remove (weapon);
			
		}
		
		if (!obj.isRecyclable) {
			Destroy (obj.gameObject);
			return;
		}
		ArrayList objectList = (ArrayList)recycleMap [obj.name];
		if (objectList == null) {
			objectList = new ArrayList ();
			recycleMap [obj.name] = objectList;
		}
		// Removing it first keeps the same object from being listed twice.
		objectList.Remove (obj.gameObject);
		// A pool that already holds more than 30 objects takes no more, so the extra object is
		// destroyed.
		if (objectList.Count > 30) {
			Destroy (obj.gameObject);
			return;
		}
		
		// Resets health, target, timers and states so a later Inst starts from zeroed values; Inst
		// then sets hp back to 1.
		obj.transform.parent = recyclePool.transform;
		obj.hp = 0;
		obj.targetObj = null;
		obj.invFrame = obj.attackFrame = obj.colFrame = obj.crashFrame = 0;
		obj.walkSpeed = obj.stateFrame = obj.state = obj.defaultState = 0;
		objectList.Add (obj.gameObject);
		
		

	}
}
