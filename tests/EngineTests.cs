/*
 * Checks engine mechanics on stage 1-1, or through Common directly. A player shot moves by its
 * speed plus the scroll and hits an enemy for its baseDamage. It is then parked in
 * MapManager.recyclePool, and the next spawnWeapon gives back the same object. Other tests check
 * that mines snap to a grid and are pruned behind the camera, and cover Common's seeded random
 * numbers, angle gap and once-per-frame sounds. A last test checks that a pooled shot, a paused
 * stage and a quit room all stop updating.
 */
using System.Collections;
using UnityEngine;
using Xunit;

public class EngineTests : GameTest {
	[Fact]
	public void shotFliesHitsEnemyAndIsPooledThenReused () {
		startStage(1, 1);
		Player player = Player.GetMyPlayer();
		Enemy enemy = GameObject.Find("enemyplane2").GetComponent<Enemy>();
		Vector3 start = MapManager.targetCamPos + Vector3.left * 5;
		// The enemy is placed 8 units right of a shot that starts 5 units left of the camera
		// target, so the shot reaches it within a few frames.
		enemy.transform.position = start + Vector3.right * 8;
		float hp = enemy.hp;
		GameObj shot = MapManager.spawnWeapon(player, start, 0);
		frames(1);
		Vector3 before = shot.transform.position;
		frames(1);
		// The step is measured from frame 1 to frame 2, which leaves out the spawn frame; with
		// scrollVel.x 0.1 the expected x step is 1.6.
		Vector3 moved = shot.transform.position - before;
		Assert.Equal(1.5f + MapManager.scrollVel.x, moved.x, 3);
		Assert.Equal(0, moved.y, 3);

		Assert.True(runUntil(() => enemy.hp < hp, 10));
		// The hit takes exactly baseDamage, to 3 decimals.
		Assert.Equal(hp - shot.baseDamage, enemy.hp, 3);
		// Being pooled means being parented under recyclePool and inactive.
		Assert.True(runUntil(() => shot.transform.parent == MapManager.recyclePool.transform, 3));
		Assert.False(shot.gameObject.activeInHierarchy);
		GameObj again = MapManager.spawnWeapon(player, start, 0);
		// The next spawn gives back the very same object, active again.
		Assert.Same(shot, again);
		Assert.True(again.gameObject.activeInHierarchy);
	}

	[Fact]
	public void mineSnapsToGridAndIsPrunedBehindCamera () {
		startStage(1, 1);
		GameObject stageMine = GameObject.Find("enemymine2");
		Mine mine = Object.Instantiate(stageMine, new Vector3(12.5f, 7.4f, 0), Quaternion.identity).GetComponent<Mine>();
		frames(1);
		// After one frame, a mine placed at (12.5, 7.4) sits at (10, 5), and getMine at (11, 6)
		// finds it, so nearby points share its cell.
		Assert.Equal(new Vector3(10, 5, 0), mine.transform.position);
		Assert.Same(mine, Mine.getMine(new Vector3(11, 6, 0)));

		// This waits until the camera's left edge, targetCamPos.x minus camRangeX, is more than 10
		// units right of the mine.
		Assert.True(runUntil(() => MapManager.targetCamPos.x - MapManager.camRangeX > 10, 600));
		Assert.True(mine);
		// The camera passing is not enough on its own; the old mine is expected to be gone one
		// frame after another mine is placed.
		Object.Instantiate(stageMine, MapManager.targetCamPos + Vector3.up * 10, Quaternion.identity);
		frames(1);
		Assert.False(mine);
		Assert.Null(Mine.getMine(new Vector3(10, 5, 0)));
	}

	// Common.soundFrame is written once per clip actually played, so counting the writes counts the plays.
	class SoundLog : Hashtable {
		public int plays;
		public override object this[object key] {
			get { return base[key]; }
			// Only writes are counted; reads do not change plays.
			set { plays++; base[key] = value; }
		}
	}

	[Fact]
	public void commonRandomAnglesAndSounds () {
		Common.setRndID(42);
		int first = Common.Rnd(1000000);
		int second = Common.Rnd(1000000);
		GameObj obj = MapManager.GetInstance().weaponList[0].GetComponent<GameObj>();
		obj.rndID = 5;
		Common.setRndID(42);
		Assert.Equal(first, Common.Rnd(1000000));
		int own = Common.Rnd(1000000, obj);
		Assert.Equal(own, Common.Rnd(1000000, obj));
		// Reseeding with 42 repeats the first number. An object with its own rndID gets a
		// repeatable value that leaves the shared sequence alone, since second still follows next.
		Assert.Equal(second, Common.Rnd(1000000));

		Assert.Equal(20, Common.eulerDiffABS(350, 10));
		Assert.Equal(20, Common.eulerDiffABS(10, 350));

		SoundLog log = new SoundLog();
		Common.soundFrame = log;
		GameUI.hasSound = true;
		Common.PlaySound("hit1");
		Common.PlaySound("hit1");
		// The same clip asked for twice in one frame plays once; a forced play plays again in that
		// frame, and a new frame allows it again.
		Assert.Equal(1, log.plays);
		Common.PlayForcedSound("hit1");
		Assert.Equal(2, log.plays);
		frames(1);
		Common.PlaySound("hit1");
		Assert.Equal(3, log.plays);
		GameUI.hasSound = false;
		Common.PlaySound("gun1");
		Common.PlayForcedSound("gun1");
		// With sound off, neither plain nor forced plays are counted.
		Assert.Equal(3, log.plays);
		// GameTest's constructor does not reset hasSound, so it is set back here for later tests.
		GameUI.hasSound = true;
	}

	[Fact]
	public void pooledShotPausedStageAndQuitRoomStopUpdating () {
		startStage(1, 1);
		GameObj shot = MapManager.spawnWeapon(Player.GetMyPlayer(), MapManager.targetCamPos, 0);
		frames(2);
		MapManager.removeObject(shot);
		Vector3 parked = shot.transform.position;
		frames(3);
		// A removed shot stays where it was parked over the next 3 frames.
		Assert.Equal(parked, shot.transform.position);

		run("press btnPause");
		int frame = Common.FrameCount();
		Vector3 cam = MapManager.targetCamPos;
		frames(10);
		Assert.Equal(frame, Common.FrameCount());
		Assert.Equal(cam, MapManager.targetCamPos);
		run("press btnResume");
		// The count has moved past the paused value as soon as the resume command returns, with no
		// frames() call in between.
		Assert.True(Common.FrameCount() > frame);

		run("press btnPause");
		run("press btnQuit");
		Assert.Equal(GameUI.ST_STAGESELECT, GameUI.state);
		// Quitting destroys the room and the shot with it, and the camera target stops moving.
		Assert.False(MapManager.rootRoom);
		Assert.False(shot);
		cam = MapManager.targetCamPos;
		frames(3);
		Assert.Equal(cam, MapManager.targetCamPos);
	}
}
