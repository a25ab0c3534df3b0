/*
 * Starts stage 1-1 through GameTest's startStage and steps frames to follow the first rail's enemy
 * plane from start to end. The plane sleeps until the camera target comes within wakeRange. It
 * then flies its rail points, turns toward the local craft and shoots it. When killed it drops a
 * coin and gives XP, and it is removed once far behind. A boss test counts frames where
 * GameUI.nextBound equals camBound and expects the stage clear after the boss dies. The helpers
 * treat an enemy as awake when MapManager.objectMap holds it, and measure its distance and its x-y
 * aim error to the player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests : GameTest {

	// The first plane of the first rail (x 70); null until the rail shows it.
	static Enemy railPlane () {
		return UnityEngine.Object.FindObjectsOfType<Enemy>().Where(e => e.name == "enemyplane1").OrderBy(e => e.transform.position.x).FirstOrDefault();
	}

	static Enemy waitForRailPlane () {
		Enemy plane = null;
		// The lambda keeps the last plane it found; if none shows within 400 frames the assert
		// fails, so a null is never returned.
		Assert.True(runUntil(() => (plane = railPlane()) != null, 400));
		return plane;
	}

	static bool isAwake (Enemy e) {
		return MapManager.objectMap.ContainsValue(e);
	}

	static float toPlayer (Enemy e) {
		return Common.getDist3(e.transform.position, Player.GetMyPlayer().transform.position);
	}

	// Degrees between the enemy's facing and the line to the player, in the x-y plane.
	static float aimError (Enemy e) {
		Vector3 d = Player.GetMyPlayer().transform.position - e.transform.position;
		Vector3 f = e.transform.forward;
		// eulerDiffABS gives the unsigned gap between the two headings across the 0/360 wrap (350
		// and 10 give 20), so facing and line of sight compare correctly on either side of the x
		// axis.
		return Common.eulerDiffABS(Mathf.Atan2(f.y, f.x) * Mathf.Rad2Deg, Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg);
	}

	[Fact]
	public void enemySleepsUntilTheCameraComesNear () {
		startStage(1, 1);
		Enemy plane = waitForRailPlane();
		Vector3 start = plane.transform.position;
		Assert.True(runUntil(() => {
			if (isAwake(plane)) {
				return true;
			}
			// While the plane sleeps, every frame must leave it where it started and add no damage
			// total; the first frame that breaks this fails the test at once.
			Assert.Equal(start, plane.transform.position);
			Assert.Equal(0f, GameUI.damageTotal);
			return false;
		}, 300));
		// It wakes on the first frame the camera target is inside wakeRange, so the distance falls
		// in a half-unit band under it; this assumes the target moves less than half a unit per
		// frame.
		Assert.InRange(Common.getDist3(MapManager.targetCamPos, start), plane.wakeRange - 0.5f, plane.wakeRange);
		// The total goes from 0 to the plane's maxHP at the moment it wakes.
		Assert.Equal(plane.maxHP, GameUI.damageTotal);
		frames(5);
		Assert.NotEqual(start, plane.transform.position);
	}

	[Fact]
	public void enemyFliesItsRailTurnsAndShootsTheCraft () {
		// The craft's model has two materials: the hurt flash gives each its own colour back.
		MapManager.GetInstance().charList[0].transform.Find("model").GetComponent<MeshRenderer>().sharedMaterials = new Material[] { new Material { color = Color.red }, new Material { color = Color.green } };
		startStage(1, 1);
		// The craft flies high, so the plane must turn up to face it.
		run("stick 0 1");
		Enemy plane = waitForRailPlane();
		Transform rail = plane.transform.parent;
		Assert.True(runUntil(() => isAwake(plane), 300));
		Vector3 camAtWake = MapManager.targetCamPos;
		bool shot = false;
		// The |= keeps shot true once any frame has seen a team-2 weapon whose objParent is the
		// plane, so a shot that came between later checks still counts.
		Func<bool> shooting = () => shot |= Weapon.weaponList.Cast<Weapon>().Any(w => w.objParent == plane && w.teamID == 2);
		// The points move with the scroll, so the path is followed on the screen.
		foreach (string point in new[] { "p0", "p1", "p2" }) {
			Vector3 target = rail.Find(point).position;
			Assert.True(runUntil(() => {
				shooting();
				// The camera target's travel since waking is subtracted from the plane's position.
				// For example, with the plane at x 95 after the target moved 20, x 75 is compared
				// with the point and must lie within 0.3 of it.
				return Vector3.Distance(plane.transform.position - (MapManager.targetCamPos - camAtWake), target) < 0.3f;
			}, 300), point);
		}
		// With the stick held up the craft is high, so the plane must end facing upward and within
		// 10 degrees of the craft.
		Assert.True(plane.transform.forward.y > 0.1f);
		Assert.InRange(aimError(plane), 0, 10);

		Player craft = Player.GetMyPlayer();
		// The tests take 100 as the craft's full hp, and damageTaken must equal exactly the hp it
		// lost.
		Assert.True(runUntil(() => shooting() && craft.hp < 100, 300));
		Assert.Equal(100 - craft.hp, GameUI.damageTaken);
		Assert.True(craft.flashFrame > 0);
		Assert.True(runUntil(() => craft.flashFrame <= 0, 300));
		Material[] materials = craft.transform.Find("model").GetComponent<MeshRenderer>().materials;
		// Once the flash has ended, each material has its own colour back, the red and green set
		// before the stage started.
		Assert.Equal(Color.red, materials[0].color);
		Assert.Equal(Color.green, materials[1].color);
	}

	[Fact]
	public void shotEnemyDropsCoinsAndGivesXP () {
		startStage(1, 1);
		Enemy plane = waitForRailPlane();
		int charID = GameUI.myCharID;
		float xp = GameUI.charXP[charID];
		int level = GameUI.charLevel[charID];
		// Pickups placed with the stage are kept aside, so the coin found later must be one
		// dropped by the kill.
		HashSet<Pickup> placed = new HashSet<Pickup>(UnityEngine.Object.FindObjectsOfType<Pickup>());
		Vector3 at = Vector3.zero;
		Assert.True(runUntil(() => {
			// at keeps the plane's last live position; !plane is Unity's test for a destroyed
			// object.
			if (plane && plane.hp > 0) {
				at = plane.transform.position;
			}
			return !plane || plane.hp <= 0;
		}, 600));
		Assert.True(GameUI.damageDone > 0 && GameUI.killCount > 0);
		frames(2);
		Pickup coin = UnityEngine.Object.FindObjectsOfType<Pickup>().FirstOrDefault(p => !placed.Contains(p) && p.name.StartsWith("itemcoin"));
		Assert.NotNull(coin);
		Assert.InRange(Vector3.Distance(coin.transform.position, at), 0, 6);
		// XP may roll over into a level, so a rise in either one counts.
		Assert.True(GameUI.charXP[charID] > xp || GameUI.charLevel[charID] > level);
		// Picking it up pays its 10 in the same frame.
		int before = GameUI.myCoin;
		Assert.True(runUntil(() => {
			if (!coin.gameObject.activeInHierarchy) {
				return true;
			}
			// before is refreshed on every frame the coin is still active, so it holds the coins
			// counted just before the pickup frame.
			before = GameUI.myCoin;
			return false;
		}, 300));
		Assert.True(GameUI.myCoin >= before + 10);
	}

	[Fact]
	public void bossHoldsTheStageUntilItDies () {
		startStage(1, 1);
		Assert.True(runUntil(() => GameUI.bossList.Count > 0, 2000));
		Enemy boss = (Enemy)GameUI.bossList[0];
		// The boss wakes at the same half-unit band inside its wakeRange as the plane does.
		Assert.InRange(Common.getDist3(MapManager.targetCamPos, boss.transform.position), boss.wakeRange - 0.5f, boss.wakeRange);
		int stoppedFrames = 0;
		Assert.True(runUntil(() => {
			if (boss.hp <= 0) {
				return true;
			}
			// The stage must stay in play on every frame until the boss dies.
			Assert.Equal(GameUI.ST_GAME, GameUI.state);
			if (GameUI.nextBound == GameUI.camBound) {
				stoppedFrames++;
			}
			return false;
		}, 1000));
		// Longer than the 60 frames a clear waits for.
		Assert.True(stoppedFrames > 60, "camera stopped for " + stoppedFrames);
		Assert.True(runUntil(() => GameUI.state == GameUI.ST_STAGECLEAR, 120));
	}

	[Fact]
	public void enemyShootsOnlyWithinAttackRangeAndLeavesPastSleepRange () {
		startStage(1, 1);
		// Up at the top the craft's shots pass over the plane, which flies under it and off
		// behind.
		run("stick 0 1");
		Enemy plane = waitForRailPlane();
		Rail rail = plane.transform.parent.GetComponent<Rail>();
		HashSet<Weapon> seen = new HashSet<Weapon>();
		float lastDist = 0, lastRange = 0;
		int farFrames = 0;
		Assert.True(runUntil(() => {
			if (!plane) {
				return true;
			}
			foreach (Weapon w in Weapon.weaponList) {
				if (w.objParent == plane && seen.Add(w)) {
					// seen.Add is true only on the first frame a weapon appears. lastRange is the
					// distance from the frame before that weapon spawned, and it must be under
					// attackRange + 0.5.
					Assert.True(lastRange < plane.attackRange + 0.5f, "shot from " + lastRange);
				}
			}
			// This counts awake frames spent more than one unit past attackRange; more than 120
			// are needed.
			if (isAwake(plane) && toPlayer(plane) > plane.attackRange + 1) {
				farFrames++;
			}
			lastRange = toPlayer(plane);
			// lastDist ends as the plane's distance from the camera target on its last living
			// frame.
			lastDist = Common.getDist3(MapManager.targetCamPos, plane.transform.position);
			return false;
		}, 1000));
		Assert.True(seen.Count > 0);
		Assert.True(farFrames > 120, "out of range for " + farFrames);
		Assert.True(rail);
		// The rail outlives the plane, and the plane is removed about 80 units from the camera
		// target, which this test takes as its sleep range.
		Assert.InRange(lastDist, 79.5f, 80.5f);
	}
}
