using UnityEngine;

// The stage prefabs MapManager.spawnMap loads as Resources "stage1".."stage12" (quest 1: 1-4,
// quest 2: 5-8, quest 3: 9-12), as blank placeholders. Every stage has one layout: four camera
// bounds 80 apart along +x (the third one the checkpoint), two rails with two planes each, a plane
// that flies in, a crate, a mine, pickups, two walls and the quest's boss past the last bound.
// Stages differ in scroll speed (8 + the stage's place in its quest) and enemy hp.
public static class Stages {
	const float BOUND_SPACING = 80;
	const int BOUND_COUNT = 4;
	const int CHECKPOINT_BOUND = 2;

	static readonly string[] bossNames = { "bosscrushinator", "bosshalcyon", "bossgreatone" };
	static readonly int[] bossStates = { Enemy.BOSSCRUSHINATOR, Enemy.BOSSHALCYON, Enemy.BOSSGREATONE };

	public static void Build () {
		GameObject crateDrop = Placeholder.Prefab("itempowup");
		PickupParts(crateDrop);
		for (int n = 1; n <= GameUI.MAX_STAGE_ID; n++) {
			Resources.Register("stage" + n, Stage(n, crateDrop));
		}
	}

	static GameObject Stage (int n, GameObject crateDrop) {
		int quest = (n - 1) / 4;
		int step = (n - 1) % 4;
		GameObject stage = Placeholder.Prefab("stage" + n);

		for (int i = 0; i < BOUND_COUNT; i++) {
			GameObject bound = Placeholder.Child(stage, "cameraBound" + i);
			bound.transform.localPosition = new Vector3(i * BOUND_SPACING, 0, 0);
			Placeholder.Add<MeshRenderer>(bound, "mesh");
			CameraBound cb = bound.AddComponent<CameraBound>();
			cb.camBoundID = i;
			cb.scrollSpeed = 8 + step;
			if (i == CHECKPOINT_BOUND) {
				cb.isCheckPoint = true;
				GameObject ckp = Placeholder.Child(bound, "checkpoint");
				ckp.AddComponent<CheckPoint>();
				Placeholder.Child(ckp, "checkpointSaved").SetActive(false);
				Placeholder.Child(ckp, "checkpointNotSaved");
			}
		}

		float enemyHP = 2 + quest + step * 0.5f;
		AddRail(stage, "rail", new Vector3(60, 0, 0), 1, enemyHP);
		AddRail(stage, "rail2", new Vector3(190, 0, 0), -1, enemyHP);
		Enemy plane = AddEnemy(stage, "enemyplane2", new Vector3(130, 8, 0), Enemy.ENEMYPLANE2, enemyHP);
		plane.walkSpeed = 0.3f;

		GameObject crate = Placeholder.Child(stage, "crate");
		crate.transform.localPosition = new Vector3(100, -6, 0);
		crate.transform.localScale = Vector3.one * 2;
		Breakable br = crate.AddComponent<Breakable>();
		br.rigidbody = AddBody(crate);
		crate.AddComponent<BoxCollider>();
		br.objSpawn = new GameObject[] { crateDrop };

		GameObject mine = Placeholder.Child(stage, "enemymine2");
		mine.transform.localPosition = new Vector3(120, -5, 0);
		Mine m = mine.AddComponent<Mine>();
		m.rigidbody = AddBody(mine);
		mine.AddComponent<SphereCollider>();
		m.scale = 1;

		AddPickup(stage, "itemcoin10", new Vector3(40, 3, 0));
		AddPickup(stage, "itemcoin10 (1)", new Vector3(43, 3, 0));
		AddPickup(stage, "itemcoin10 (2)", new Vector3(46, 3, 0));
		AddPickup(stage, "itempowup", new Vector3(90, 0, 0));
		AddPickup(stage, "itemheart", new Vector3(170, 0, 0));

		AddWall(stage, "wall1", new Vector3(110, -13, 0));
		AddWall(stage, "wall2", new Vector3(150, 13, 0));

		// It wakes while the camera is still 20 short of the last bound, so it is in bossList
		// before the scroll ends, and then holds its place on the screen.
		Enemy boss = AddEnemy(stage, bossNames[quest], new Vector3((BOUND_COUNT - 1) * BOUND_SPACING + 25, 0, 0), bossStates[quest], 60 + 10 * n);
		boss.isBoss = true;
		boss.transform.localScale = Vector3.one * 6;
		boss.scale = 3;
		boss.baseDamage = 15;
		boss.walkSpeed = 0.15f;
		boss.sleepRange = 200;
		boss.attackPercent = 60;
		boss.shootAngle = 45;
		return stage;
	}

	// Points p0..p3 lie 6 above (side 1) or below (side -1) the rail and run from ahead of the
	// screen to behind it; the planes wait ahead of p0, the second 6 behind the first.
	static void AddRail (GameObject stage, string name, Vector3 position, float side, float enemyHP) {
		GameObject rail = Placeholder.Child(stage, name);
		rail.transform.localPosition = position;
		rail.AddComponent<Rail>();
		Vector3[] points = { new Vector3(5, 6, 0), new Vector3(-20, 6, 0), new Vector3(-35, -6, 0), new Vector3(-60, -6, 0) };
		for (int i = 0; i < points.Length; i++) {
			Placeholder.Child(rail, "p" + i).transform.localPosition = new Vector3(points[i].x, points[i].y * side, 0);
		}
		AddEnemy(rail, "enemyplane1", new Vector3(10, 6 * side, 0), Enemy.ENEMYPLANE1, enemyHP);
		AddEnemy(rail, "enemyplane1 (1)", new Vector3(16, 6 * side, 0), Enemy.ENEMYPLANE1, enemyHP);
	}

	static Enemy AddEnemy (GameObject parent, string name, Vector3 position, int state, float hp) {
		GameObject obj = Placeholder.Child(parent, name);
		obj.transform.localPosition = position;
		obj.transform.localScale = Vector3.one * 2;
		// Faces -x, toward the player.
		obj.transform.eulerAngles = new Vector3(0, -90, 0);
		Rigidbody body = AddBody(obj);
		obj.AddComponent<BoxCollider>();
		obj.AddComponent<Animation>();
		Enemy e = obj.AddComponent<Enemy>();
		e.rigidbody = body;
		e.state = e.defaultState = state;
		e.dieState = GameObj.S_DIE;
		e.teamID = 2;
		e.hp = e.maxHP = hp;
		e.baseDamage = 10;
		e.walkSpeed = 0.2f;
		e.wakeRange = 45;
		e.sleepRange = 80;
		e.attackRange = 40;
		e.attackPercent = 40;
		e.shootAngle = 30;
		e.scale = 1;
		return e;
	}

	static void AddPickup (GameObject parent, string name, Vector3 position) {
		GameObject obj = Placeholder.Child(parent, name);
		obj.transform.localPosition = position;
		PickupParts(obj);
	}

	static void PickupParts (GameObject obj) {
		obj.AddComponent<Pickup>().rigidbody = AddBody(obj);
		obj.AddComponent<SphereCollider>().isTrigger = true;
	}

	static void AddWall (GameObject stage, string name, Vector3 position) {
		GameObject wall = Placeholder.Child(stage, name);
		wall.transform.localPosition = position;
		wall.transform.localScale = new Vector3(8, 4, 4);
		wall.layer = 8;
		wall.AddComponent<BoxCollider>();
	}

	static Rigidbody AddBody (GameObject obj) {
		Rigidbody body = obj.AddComponent<Rigidbody>();
		body.useGravity = false;
		return body;
	}
}

