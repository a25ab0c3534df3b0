/*
 * Holds state the game shares across scripts: a singleton set in Awake, a frame counter that
 * FixedUpdate advances, seeded random streams, per-frame sound de-duplication and the Photon RPC
 * traffic. The send methods push an object's state to other clients through the PhotonView on the
 * same object, and only while in a multiplayer room. The rpc methods apply that state on arrival,
 * looking objects up by id in MapManager.objectMap. Awake resets the counter and the sound table,
 * so both start over whenever a Common wakes.
 */
using UnityEngine;
using System.Collections;

public class Common : MonoBehaviour {
	/// <summary>
	/// Seed of the current map; rpcGameStatus sets it and sendGameStatus passes it on.
	/// </summary>
	public static int mapRndID;
	// Walls sit on layer 8; sight and floor checks only hit them.
	public static int layerMask = 1 << 8;
	public static AudioSource music;
	/// <summary>
	/// Maps each sound name to the frame it last played on.
	/// </summary>
	public static Hashtable soundFrame = new Hashtable();

	static Common common;
	static int frameCount;
	/// <summary>
	/// Uses the fixed seed 0 until setRndID reseeds it. rndReal has no seed, so its numbers differ
	/// between runs and clients.
	/// </summary>
	static System.Random rnd = new System.Random(0);
	static System.Random rndReal = new System.Random();

	public static Common GetInstance () {
		return common;
	}

	void Awake () {
		common = this;
		frameCount = 0;
		soundFrame = new Hashtable();
		// With no AudioSource, one is added. The last source plays music and effects play on the
		// first, so two sources keep them apart while a single source is shared.
		AudioSource[] sources = GetComponents<AudioSource>();
		if (sources.Length == 0) {
			sources = new AudioSource[] { gameObject.AddComponent<AudioSource>() };
		}
		music = sources[sources.Length - 1];
	}

	void FixedUpdate () {
		frameCount++;
	}

	public static int FrameCount () {
		return frameCount;
	}

	// Every client seeds the same sequence when a stage is built, so they all draw the same numbers.
	public static void setRndID (int rndID) {
		rnd = new System.Random(rndID);
	}

	public static int Rnd (int max) {
		return rnd.Next(max);
	}

	public static float Rnd (float max) {
		return (float)rnd.NextDouble() * max;
	}

	// Draws from the object's own rndID and the frame, so every client gets the same number for it.
	public static int Rnd (int max, GameObj obj) {
		// A fresh generator per call, seeded from the object and the frame. For example, rndID 3
		// on frame 10 gives seed 3 * 7919 + 10 = 23767, the same on every client that shares both
		// numbers.
		return new System.Random(obj.rndID * 7919 + frameCount).Next(max);
	}

	public static int RndReal (int max) {
		return rndReal.Next(max);
	}

	public static float getDist3 (Vector3 a, Vector3 b) {
		return Vector3.Distance(a, b);
	}

	public static float getDist3 (Vector3 v) {
		return v.magnitude;
	}

	public static float eulerDiffABS (float a, float b) {
		// Gives the shorter way round the circle, from 0 to 180: 350 and 10 give 340, which
		// becomes 20.
		float diff = Mathf.Abs(a - b) % 360;
		if (diff > 180) {
			diff = 360 - diff;
		}
		return diff;
	}

	public static float getWallDist (Vector3 pos, Vector3 dir) {
		RaycastHit hit;
		// Only walls on layer 8 count; with no hit within 9999, the ray's full length is returned.
		if (Physics.Raycast(new Ray(pos, dir), out hit, 9999f, layerMask)) {
			return hit.distance;
		}
		return 9999f;
	}

	public static string getMyPlayerID () {
		return "p" + PhotonNetwork.player.ID;
	}

	public static void PlaySound (string soundName) {
		// A name already played on this frame is skipped, so many hits in one frame make one
		// sound.
		if (soundFrame[soundName] != null && (int)soundFrame[soundName] == frameCount) {
			return;
		}
		PlayForcedSound(soundName);
	}

	public static void PlayForcedSound (string soundName) {
		if (!GameUI.hasSound || string.IsNullOrEmpty(soundName)) {
			return;
		}
		// Forced sounds skip the same-frame check but still record the frame, so a later PlaySound
		// of that name in the same frame is dropped.
		soundFrame[soundName] = frameCount;
		AudioClip clip = Resources.Load(soundName, typeof(AudioClip)) as AudioClip;
		if (common && clip) {
			common.GetComponent<AudioSource>().PlayOneShot(clip);
		}
	}

	public static void PlayDieSound (string soundName) {
		PlaySound(soundName);
	}

	public static void PlayExplodeSound (string soundName) {
		PlaySound(soundName);
	}

	// In multiplayer, an RPC through the PhotonView beside Common; nothing in single player.
	void send (string method, PhotonTargets target, params object[] args) {
		if (!GameUI.isMulti || !PhotonNetwork.inRoom) {
			return;
		}
		GetComponent<PhotonView>().RPC(method, target, args);
	}

	static GameObj getObj (string objectID) {
		if (string.IsNullOrEmpty(objectID)) {
			return null;
		}
		return (GameObj)MapManager.objectMap[objectID];
	}

	public void sendAction (GameObj obj, int state) {
		// The argument order must match rpcAction's parameters; Program's other fly and other die
		// commands send in the same order.
		send("rpcAction", PhotonTargets.Others, obj.objectID, state, obj.pos, obj.vel, obj.hp, obj.skinID, obj.rank, obj.country, obj.rating);
	}

	public void sendPos (GameObj obj) {
		send("rpcPos", PhotonTargets.Others, obj.objectID, obj.pos, obj.euler);
	}

	public void sendHP (GameObj obj) {
		send("rpcHP", PhotonTargets.Others, obj.objectID, obj.hp);
	}

	public void sendCheckPoint () {
		send("rpcCheckPoint", PhotonTargets.Others, GameUI.checkPointID);
	}

	public void sendSuper (string objectID) {
		send("rpcSuper", PhotonTargets.Others, objectID);
	}

	public void sendRemove (string objectID) {
		send("rpcRemove", PhotonTargets.Others, objectID);
	}

	// Also run here, so the sender's own copy of the dead player goes too.
	public void sendRespawn (string objectID) {
		send("rpcRespawn", PhotonTargets.All, objectID);
	}

	public void sendGameStatus () {
		send("rpcGameStatus", PhotonTargets.Others, GameUI.mapID, Common.mapRndID, GameUI.checkPointID);
	}

	[PunRPC]
	void rpcAction (string objectID, int state, Vector3 pos, Vector3 vel, float hp, int skinID, int rank, string country, int rating) {
		GameObj obj = getObj(objectID);
		// A player in the room this client has not seen yet is spawned.
		if (!obj) {
			foreach (PhotonPlayer p in PhotonNetwork.playerList) {
				// Only a player actually in the room, and never this client itself, is spawned
				// here; other unknown ids are dropped.
				if ("p" + p.ID == objectID && objectID != getMyPlayerID()) {
					obj = MapManager.spawnPlayer(objectID, p.name, skinID, rank, country, rating);
				}
			}
			if (!obj) {
				return;
			}
		}
		// The death is sent twice; the second finds it dying already.
		if (state == obj.dieState && obj.state == state) {
			return;
		}
		obj.hp = hp;
		obj.setState(state);
		// Only a Player takes the flight target and velocity; other objects just switch state.
		if (state == GameObj.S_FLYTO && obj.GetComponent<Player>()) {
			obj.targetPos = pos;
			obj.vel = vel;
		}
	}

	[PunRPC]
	void rpcPos (string objectID, Vector3 pos, Vector3 euler) {
		GameObj obj = getObj(objectID);
		if (obj) {
			obj.transform.position = obj.pos = pos;
			obj.transform.eulerAngles = obj.euler = euler;
		}
	}

	[PunRPC]
	void rpcHP (string objectID, float hp) {
		GameObj obj = getObj(objectID);
		if (obj) {
			obj.hp = hp;
		}
	}

	[PunRPC]
	void rpcCheckPoint (int checkPointID) {
		// Checkpoints only move forward: a lower or equal id is ignored, and a new one snapshots
		// the damage totals.
		if (checkPointID > GameUI.checkPointID) {
			GameUI.checkPointID = checkPointID;
			GameUI.accuDamage = GameUI.damageDone;
			GameUI.accuDamageTotal = GameUI.damageTotal;
		}
	}

	[PunRPC]
	void rpcSuper (string objectID) {
		Player p = getObj(objectID) as Player;
		if (p) {
			p.doSuper();
		}
	}

	[PunRPC]
	void rpcRemove (string objectID) {
		MapManager.removeObject(getObj(objectID));
	}

	// The dead player's token revives them (its doRespawn: only the owner spawns) and goes.
	[PunRPC]
	void rpcRespawn (string objectID) {
		GameObj token = getObj("respawn" + objectID);
		if (token) {
			token.gameObject.SendMessage("doRespawn");
			MapManager.removeObject(token);
		}
	}

	[PunRPC]
	void rpcGameStatus (int mapID, int rndID, int checkPointID) {
		// Unlike rpcCheckPoint, the status overwrites all three values, even when that moves them
		// backward.
		GameUI.mapID = mapID;
		Common.mapRndID = rndID;
		GameUI.checkPointID = checkPointID;
	}
}
