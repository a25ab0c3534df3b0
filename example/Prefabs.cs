/*
 * Fills MapManager's prefab arrays and builds the ending objects. Each prefab is a named empty
 * object under the inactive prefab root, with the components and children the game scripts look
 * for. Build must fill fxList first, since pets and weapons take its entries as their death
 * effects. Every prefab made through the local Prefab helper also gets a model child with a
 * MeshRenderer; the endings are built without one.
 */
using UnityEngine;
using UnityEngine.UI;

// MapManager's lists and the endings, with blank placeholder art.
public static class Prefabs {
	static readonly string[] petNames = { "petfree", "petlaser", "petbomber", "pethoming", "petregen", "petspinning", "pettrail", "petrapid" };
	static readonly string[] fxNames = { "fxexplosion", "fxsmoke", "fxballhit", "fxsmokeorange", "fxringred", "fxsmokepurple" };
	static readonly string[] spawnNames = { "itemcoin10", "hpbar", "itemheart", "itempowup", "itemrespawn", "itemcoin25", "itemcoin100", "itemcoin250" };

	public static void Build (MapManager map) {
		map.fxList = new GameObject[fxNames.Length];
		for (int i = 0; i < fxNames.Length; i++) {
			map.fxList[i] = Prefab(fxNames[i]);
			map.fxList[i].AddComponent<FX>();
		}
		// One character per id below GameUI.MAX_CHAR_ID. Each Player's objLink holds only its
		// turret child, and its box collider is twice as long along x as it is tall or deep.
		map.charList = new GameObject[GameUI.MAX_CHAR_ID];
		for (int i = 0; i < map.charList.Length; i++) {
			GameObject obj = map.charList[i] = Prefab("char" + i);
			obj.AddComponent<Rigidbody>().useGravity = false;
			obj.AddComponent<BoxCollider>().size = new Vector3(2, 1, 1);
			obj.AddComponent<Animation>();
			obj.AddComponent<Player>().objLink = new GameObject[] { Placeholder.Child(obj, "turret") };
		}
		map.petList = new GameObject[petNames.Length];
		for (int i = 0; i < petNames.Length; i++) {
			// Pets die into fxList[0]; weapons, below, die into fxList[2]. Both entries exist only
			// because the fx loop ran first.
			map.petList[i] = Weapon(petNames[i], map.fxList[0]);
		}
		// Ninety-four identical weapons, each named after its index; only entry 25 is renamed, to
		// weaponclear.
		map.weaponList = new GameObject[94];
		for (int i = 0; i < map.weaponList.Length; i++) {
			map.weaponList[i] = Weapon("weapon" + i, map.fxList[2]);
		}
		map.weaponList[25].name = "weaponclear";
		map.spawnList = new GameObject[spawnNames.Length];
		for (int i = 0; i < spawnNames.Length; i++) {
			GameObject obj = map.spawnList[i] = Prefab(spawnNames[i]);
			// Entry 1, hpbar, is a health bar rather than a pickup. It gets the HPBar, its two
			// name texts and its bar sprites, and the continue skips the physics the pickups get.
			if (i == 1) {
				obj.AddComponent<HPBar>();
				foreach (string part in new string[] { "txtname", "txtname2" }) {
					Placeholder.Add<TextMesh>(obj, part);
				}
				foreach (string part in new string[] { "fill/uiplayerbar2", "flag", "uiplayerbar1" }) {
					Placeholder.Add<SpriteRenderer>(obj, part);
				}
				continue;
			}
			// Every other spawn is a floating trigger pickup of radius 1 with a txtName label.
			obj.AddComponent<Rigidbody>().useGravity = false;
			SphereCollider col = obj.AddComponent<SphereCollider>();
			col.isTrigger = true;
			col.radius = 1f;
			obj.AddComponent<Pickup>();
			Placeholder.Add<TextMesh>(obj, "txtName");
		}
	}

	static GameObject Prefab (string name) {
		GameObject obj = Placeholder.Prefab(name);
		Placeholder.Add<MeshRenderer>(obj, "model");
		return obj;
	}

	// Every weapon carries the children the branches of Weapon.doWeapon look up.
	static GameObject Weapon (string name, GameObject objDie) {
		GameObject obj = Prefab(name);
		Rigidbody body = obj.AddComponent<Rigidbody>();
		body.useGravity = false;
		body.isKinematic = true;
		SphereCollider col = obj.AddComponent<SphereCollider>();
		col.isTrigger = true;
		col.radius = 0.5f;
		Weapon weapon = obj.AddComponent<Weapon>();
		weapon.objDie = objDie;
		foreach (string part in new string[] { "areaattack", "ball", "spark", "tie0", "tie1", "tie2" }) {
			Placeholder.Child(obj, part);
		}
		// objLink holds two entries in this order: the sprite child, then the area child.
		weapon.objLink = new GameObject[] { Placeholder.Add<SpriteRenderer>(obj, "sprite").gameObject, Placeholder.Add<MeshRenderer>(obj, "area").gameObject };
		return obj;
	}

	// The two endings: the camera rig, the five characters, the ship or boss parts and the dialog canvas.
	public static GameObject Ending (int quest) {
		GameObject obj = Placeholder.Prefab("ending" + quest);
		GameObject[] chars = new GameObject[5];
		for (int i = 0; i < chars.Length; i++) {
			chars[i] = Placeholder.Child(obj, "char" + i);
			if (quest == 1) {
				chars[i].AddComponent<EndingChar>();
			}
		}
		// Only quest 1 gives its characters EndingChar and uses EndingCamera with a ship. Any
		// other quest number, 2 and 3 alike, takes the boss layout with EndingCamera2.
		if (quest == 1) {
			EndingCamera cam = obj.AddComponent<EndingCamera>();
			cam.objPlayers = chars;
			cam.objShip = Placeholder.Child(obj, "ship");
		} else {
			obj.AddComponent<EndingCamera2>().charList = chars;
			foreach (string part in new string[] { "bossshield", "bossskull", "bossheart" }) {
				Placeholder.Child(obj, part);
			}
		}
		Placeholder.Add<Image>(obj, "canvas/imgBlack");
		for (int i = 1; i <= 3; i++) {
			Placeholder.Text(obj, "canvas/txtDialog" + i);
		}
		return obj;
	}
}
