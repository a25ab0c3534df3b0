/*
 * Each test starts a stage through GameTest.startStage, steers with stick, hold and release
 * commands, steps frames, and checks GameUI counters, the camera and scene objects. The helpers
 * find this client's craft through Player.GetMyPlayer, list the homing specials it owns and the
 * boss-coin pickups. They also move or spawn pickups onto the craft, so a pickup is taken within
 * two frames without flying to it. Coins, power level, checkpoint and continues are read from
 * GameUI, and PlayerPrefs shows what was saved when a stage is left or cleared.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Inside a stage: scroll, steering, fire and special, pickups, the crate, the checkpoint,
// the clear, death and continues. Stage 1-1 scrolls 8 units a second through bounds at x 0/80/160/240.
public class StageTests : GameTest {

	static Player craft () {
		return Player.GetMyPlayer();
	}

	static Weapon[] specialsOfMine () {
		// Only homing weapons whose parent is this craft count; the spend test compares these
		// arrays to tell whether a press made a new special.
		return System.Array.FindAll(Object.FindObjectsOfType<Weapon>(), w => w.weaponType == Weapon.weaponHoming && w.objParent == craft());
	}

	static Pickup[] bossCoins () {
		// A boss coin is any pickup in the ST_BOSSCOIN state.
		return System.Array.FindAll(Object.FindObjectsOfType<Pickup>(), p => p.state == Pickup.ST_BOSSCOIN);
	}

	static void releaseSpecial () {
		// The special fires on release after being held for two frames; each full press spends one
		// ammo.
		run("hold special");
		run("run 2");
		run("release special");
	}

	// A pickup put where the craft is; spawned ones are built like the drops the game makes.
	static GameObject putOnCraft (GameObject pickup) {
		// The existing pickup is moved rather than copied, and two frames let the contact
		// register.
		pickup.transform.position = craft().transform.position;
		run("run 2");
		return pickup;
	}

	static GameObject spawnOnCraft (int spawnID) {
		// The pickup is parented under rootRoom like the game's drops; index 3 yields a power-up
		// and index 0 a coin.
		GameObject obj = Object.Instantiate(MapManager.GetInstance().spawnList[spawnID], craft().transform.position, Quaternion.identity);
		obj.transform.parent = MapManager.rootRoom.transform;
		run("run 2");
		return obj;
	}

	[Fact]
	public void launchScrollsTheCraftSteersInsideTheScreenFiresAndSpendsSpecials () {
		startStage(1, 1);
		Vector3 cam = MyCamera.getInstance().transform.position;
		run("run 60");
		Assert.True(MyCamera.getInstance().transform.position.x > cam.x + 7);
		// Scrolling moves the camera only along x.
		Assert.Equal(cam.y, MyCamera.getInstance().transform.position.y);
		Assert.True(GameUI.distanceDone > 7);

		run("stick 1 0");
		run("run 150");
		// The craft is held 3 units inside the camera's right range and 2 units inside the top
		// one. The asserts allow 1 unit short and 0.2 beyond.
		float rightEdge = MapManager.targetCamPos.x + MapManager.camRangeX - 3;
		Assert.InRange(craft().transform.position.x, rightEdge - 1, rightEdge + 0.2f);
		run("stick 0 1");
		run("run 150");
		float topEdge = MapManager.targetCamPos.y + MapManager.camRangeY - 2;
		Assert.InRange(craft().transform.position.y, topEdge - 1, topEdge + 0.2f);
		run("stick 0 0");

		// Firing needs no input: some weapon of this craft's team with a type below 8 appears,
		// unlike the homing special.
		Assert.True(runUntil(() => System.Array.Exists(Object.FindObjectsOfType<Weapon>(), w => w.objParent == craft() && w.teamID == craft().teamID && w.weaponType < 8), 40));

		int ammo = GameUI.myAmmo;
		releaseSpecial();
		Assert.Equal(ammo - 1, GameUI.myAmmo);
		Assert.Single(specialsOfMine());
		// Every special is spent, with 40 frames between presses.
		while (GameUI.myAmmo > 0) {
			run("run 40");
			releaseSpecial();
		}
		run("run 40");
		Weapon[] specials = specialsOfMine();
		releaseSpecial();
		Assert.Equal(0, GameUI.myAmmo);
		// With no ammo left, a press plays "noammo" on this very frame and adds no special, so
		// every current special was already there before the press.
		Assert.Equal(Common.FrameCount(), (int)Common.soundFrame["noammo"]);
		Assert.DoesNotContain(specialsOfMine(), w => System.Array.IndexOf(specials, w) < 0);

		// The first bound is reached with the camera near x 80, and cameraBound2 becomes the next
		// bound.
		Assert.True(runUntil(() => GameUI.camBound.camBoundID == 1, 700));
		Assert.Equal(GameUI.ST_GAME, GameUI.state);
		Assert.InRange(MyCamera.getInstance().transform.position.x, 79, 81);
		Assert.InRange(GameUI.distanceDone, 79, 81);
		Assert.Equal("cameraBound2", GameUI.nextBound.name);
	}

	[Fact]
	public void coinsAndPowerUpsArePickedUpAndTheSecondPowerLevelBringsAPet () {
		startStage(1, 1);
		run("stick 1 0");
		run("run 80");
		run("stick 0 0");
		GameObject coin = putOnCraft(GameObject.Find("itemcoin10"));
		// itemcoin10 adds 10 coins, 500 to 510. The coin is deactivated, not destroyed.
		Assert.Equal(510, GameUI.myCoin);
		Assert.Equal(10, GameUI.coinCollectCount);
		Assert.False(coin.activeInHierarchy);

		GameObject powerUp = putOnCraft(GameObject.Find("itempowup"));
		Assert.Equal(1, GameUI.powerLv);
		Assert.Equal(1, craft().powLv);
		// The power-up is destroyed, which Unity's == null check reports; power level 1 brings no
		// pet.
		Assert.True(powerUp == null);
		Assert.Null(craft().objPet[0]);

		// The trail pet starts its trail where its owner is.
		GameUI.myPetID[0] = 6;
		// The second power-up raises the level to 2, and the first pet, chosen by myPetID[0],
		// follows the craft through its Weapon.targetObj.
		spawnOnCraft(3);
		Assert.Equal(2, GameUI.powerLv);
		Assert.NotNull(craft().objPet[0]);
		Assert.Same(craft(), craft().objPet[0].GetComponent<Weapon>().targetObj);
		Assert.Null(craft().objPet[1]);
		run("run 2");
		Assert.InRange(Vector3.Distance(craft().objPet[0].transform.position, craft().transform.position), 0, 1);

		// A coin takes the camera bound's scale once.
		GameUI.camBound.transform.localScale = new Vector3(1, 2, 1);
		// A bound scale of (1, 2, 1) gives a startScale of (2, 2, 2), so the y scale is used on
		// all three axes.
		Assert.Equal(Vector3.one * 2, spawnOnCraft(0).GetComponent<Pickup>().startScale);
	}

	// At power level 5 the second pet joins, and later power-ups pay 50 coins instead.
	[Fact]
	public void powerLevelStopsAtFiveWherePowerUpsTurnIntoCoins () {
		startStage(1, 1);
		run("stick 1 0");
		run("run 80");
		run("stick 0 0");
		// Each spawned power-up raises the level by one, up to 5.
		for (int i = 1; i <= 5; i++) {
			spawnOnCraft(3);
			Assert.Equal(i, GameUI.powerLv);
		}
		Assert.NotNull(craft().objPet[1]);
		int coins = GameUI.myCoin;
		// The sixth power-up leaves the level at 5, pays 50 coins and is destroyed.
		GameObject last = spawnOnCraft(3);
		Assert.Equal(5, GameUI.powerLv);
		Assert.Equal(coins + 50, GameUI.myCoin);
		Assert.True(last == null);
	}

	[Fact]
	public void fireBreaksTheCrateWhichDropsItsPowerUp () {
		startStage(1, 1);
		run("run 60");
		// The crate (at x 100) is put in the line of fire; a breakable keeps its place in pos.
		Breakable crate = GameObject.Find("crate").GetComponent<Breakable>();
		crate.transform.position = crate.pos = craft().transform.position + Vector3.right * 10;
		// Fire destroys the crate, and it is removed from objectMap.
		Assert.True(runUntil(() => crate == null, 120));
		Assert.False(MapManager.objectMap.ContainsValue(crate));
		// The drop appears where the crate was moved, short of x 50, not at its starting place.
		Pickup drop = System.Array.Find(Object.FindObjectsOfType<Pickup>(), p => p.name == "itempowup" && p.transform.position.x < 50);
		Assert.NotNull(drop);
		// Without any steering, the drop is collected within the wait.
		Assert.True(runUntil(() => GameUI.powerLv == 1, 300));
		Assert.True(drop == null);
	}

	// The checkpoint on cameraBound2 is kept when the stage is left, and the stage starts from it again.
	[Fact]
	public void checkpointSavesAndTheBossKillClearsTheStageAndUnlocksTheNext () {
		startStage(1, 1);
		Assert.True(runUntil(() => GameUI.checkPointID == 2, 1400));
		Assert.Equal("cameraBound2", GameUI.camBound.name);
		Assert.True(GameUI.camBound.transform.Find("checkpoint/checkpointSaved").gameObject.activeSelf);
		Assert.False(GameUI.camBound.transform.Find("checkpoint/checkpointNotSaved").gameObject.activeSelf);
		run("press btnPause");
		run("press btnQuit");
		Assert.Equal(GameUI.ST_STAGESELECT, GameUI.state);
		// Quitting writes the checkpoint to PlayerPrefs, which the relaunch reads back.
		Assert.Equal(2, PlayerPrefs.GetInt("checkPointID"));

		run("press btnSelectStage");
		run("press btnLaunch");
		Assert.True(runUntil(() => GameUI.state == GameUI.ST_GAME && craft(), 300));
		Assert.Equal("cameraBound2", GameUI.camBound.name);
		// The restart begins at the checkpoint's bound, with distanceDone within 1 of 160.
		Assert.Equal(160, GameUI.distanceDone, 1);

		Assert.True(runUntil(() => GameUI.camBound == GameUI.nextBound, 800));
		Assert.Single(GameUI.bossList);
		run("run 90");
		Assert.Equal(GameUI.ST_GAME, GameUI.state);
		Enemy boss = (Enemy)GameUI.bossList[0];
		// With hp at 1, the craft's own fire finishes the boss.
		boss.hp = 1;
		Assert.True(runUntil(() => GameUI.state == GameUI.ST_STAGECLEAR, 300));
		Assert.Equal(2, GameUI.unlockedStage[0]);
		// Clearing the stage unlocks stage 2 and resets the checkpoint to 0.
		Assert.Equal(0, GameUI.checkPointID);
		Assert.Equal("210", GameUI.objUI.transform.Find("uiStageClear/txtBossCoin").GetComponent<UnityEngine.UI.Text>().text);

		// The boss's coins burst out as pickups, locked for 40 frames; the craft flies through them.
		int coins = GameUI.myCoin;
		frames(1);
		// Each coin's value is the number after "itemcoin" in its name; the values add up to the
		// 210 shown on the clear screen.
		Assert.Equal(210, bossCoins().Sum(c => int.Parse(c.name.Substring("itemcoin".Length))));
		frames(30);
		// 31 frames on, the coins are still locked, so no coin has been collected.
		Assert.Equal(coins, GameUI.myCoin);
		Assert.True(runUntil(() => {
			Pickup[] left = bossCoins();
			if (left.Length == 0) {
				return true;
			}
			Vector3 d = left[0].transform.position - craft().pos;
			// The stick points at the first coin left, with each axis clamped to [-1, 1]: an
			// offset of (3.2, -0.4) gives (1, -0.4).
			Input.SetAxis("Horizontal", Mathf.Clamp(d.x, -1, 1));
			Input.SetAxis("Vertical", Mathf.Clamp(d.y, -1, 1));
			return false;
		}, 200));
		// Other coins may be collected as well, so the total is checked with >=.
		Assert.True(GameUI.myCoin >= coins + 210);

		Assert.True(runUntil(() => GameUI.state == GameUI.ST_STAGESELECT, 300));
		Assert.Equal(GameUI.myCoin, PlayerPrefs.GetInt("myCoin"));
		// Returning to stage select saves the coins and hides stage 2's lock.
		Assert.False(GameUI.objUI.transform.Find("tsuistageselect/stages/btnStage2/lock").gameObject.activeSelf);
	}

	[Fact]
	public void deadCraftContinuesAsANewCraftWithFullAmmo () {
		startStage(1, 1);
		run("run 60");
		releaseSpecial();
		Player dead = craft();
		killCraft();
		GameObject popup = GameUI.objUI.transform.Find("popupContinue").gameObject;
		// The continue popup shows after 90 frames, not 88, and pauses the game with timeScale 0.
		frames(88);
		Assert.False(popup.activeSelf);
		frames(2);
		Assert.True(popup.activeSelf);
		Assert.Equal(0, Time.timeScale);

		run("press btnContinue");
		Assert.False(popup.activeSelf);
		Assert.Equal(1, Time.timeScale);
		// Continuing restores timeScale, spends one continue, refills ammo for the character and
		// spawns a new craft.
		Assert.Equal(2, GameUI.myContinue);
		Assert.Equal(GameUI.getAmmo(GameUI.myCharID), GameUI.myAmmo);
		Assert.NotSame(dead, craft());
		run("run 30");
		Assert.True(craft().hp > 0);
		Assert.Equal(GameUI.ST_GAME, GameUI.state);
	}

	[Fact]
	public void deadCraftWithoutContinuesShowsWhoopsAndGivingUpReturnsToStageSelect () {
		startStage(1, 1);
		run("run 60");
		GameUI.myContinue = 0;
		Player dead = craft();
		killCraft();
		frames(90);
		run("press btnContinue");
		// Without continues, the press opens popupwhoops instead, and no new craft is made.
		Assert.True(GameUI.objUI.transform.Find("popupwhoops").gameObject.activeSelf);
		Assert.Equal(0, GameUI.myContinue);
		Assert.Same(dead, craft());

		run("press btnNo");
		// Giving up returns to stage select with power level reset to 0 and timeScale back to 1.
		run("press btnDontContinue");
		Assert.Equal(GameUI.ST_STAGESELECT, GameUI.state);
		Assert.Equal(0, GameUI.powerLv);
		Assert.Equal(1, Time.timeScale);
	}
}
