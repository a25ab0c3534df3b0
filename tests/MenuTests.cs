/*
 * Drives the title, stage select, character select, options and ending screens with typed press
 * commands, and checks GameUI's static state after each one. popupShown identifies a popup by the
 * name of the active GameUI.objOverlay. restart acts as a new process: it resets the engine, drops
 * the PlayerPrefs cache so values come back from the file GameTest set up, rebuilds the scene and
 * steps one frame. The tests cover purchases made or refused, locked stages and the ending,
 * options and records that survive a restart, XP levels, and difficulty ratios.
 */
using I2.Loc;
using UnityEngine;
using Xunit;

// The menus, driven through the host's typed commands and the frame step.
public class MenuTests : GameTest {
	static bool popupShown (string name) {
		// A hidden overlay with a matching name does not count as shown.
		return GameUI.objOverlay && GameUI.objOverlay.activeInHierarchy && GameUI.objOverlay.name == name;
	}

	static void restart () {
		Engine.Reset();
		// Without dropping the cache, values from before the restart would still be read, and the
		// test would not prove the file holds them.
		PlayerPrefs.Reload();
		Scene.Build();
		Engine.Step();
	}

	[Fact]
	public void titleOpens () {
		Assert.Equal(GameUI.ST_TITLE, GameUI.state);
		string buttons = run("buttons");
		foreach (string b in new string[] { "btnStart", "btnMulti", "btnOptions", "btnNormal", "btnHard", "btnGamer" }) {
			Assert.Contains(b, buttons);
		}
		Assert.StartsWith("state title ", run("state"));
	}

	[Fact]
	public void questAndStagePickedAndLockedStageRefused () {
		run("press btnStart");
		Assert.Equal(GameUI.ST_STAGESELECT, GameUI.state);
		run("press BtnQuest2");
		Assert.Equal(2, GameUI.questID);
		// Picking quest 2 selects its first stage, 5, before btnStage6 changes the selection.
		Assert.Equal(5, GameUI.mapID);
		run("press btnStage6");
		Assert.Equal(6, GameUI.mapID);

		run("press btnSelectStage");
		Assert.Equal(GameUI.ST_STAGESELECT, GameUI.state);
		Assert.True(popupShown("popupStageLocked"));
		// A locked stage keeps the game on stage select and sets mapID back to unlockedStage[0].
		Assert.Equal(GameUI.unlockedStage[0], GameUI.mapID);

		run("press btnOK");
		Assert.False(popupShown("popupStageLocked"));
		run("press BtnQuest1");
		run("press btnStage1");
		run("press btnSelectStage");
		Assert.Equal(GameUI.ST_CHARSELECT, GameUI.state);
		Assert.Equal(1, GameUI.mapID);
	}

	[Fact]
	public void characterAndPetBoughtOrRefused () {
		openCharSelect();
		Assert.Equal(500, GameUI.myCoin);

		run("press btnPet1");
		Assert.True(popupShown("popupUnlock"));
		run("press btnYes");
		// The pet costs 250, taking the starting 500 down to 250, and it goes into pet slot 0.
		Assert.Equal(250, GameUI.myCoin);
		Assert.True(GameUI.unlockedPet[1]);
		Assert.Equal(1, GameUI.myPetID[0]);
		Transform slot = GameUI.objUI.transform.Find("tscharselect/uipets/petparent0/petdummy");
		Assert.NotNull(slot.Find("sprite"));

		run("press btnChar1");
		run("press btnCharBuy");
		Assert.True(popupShown("popupNoMoney"));
		// With 250 coins the character is refused, and the coins, unlocks and choice all stay as
		// they were.
		Assert.Equal(250, GameUI.myCoin);
		Assert.False(GameUI.unlockedChar[1]);
		Assert.Equal(0, GameUI.myCharID);
		run("press btnNo");

		GameUI.myCoin = 1250;
		run("press btnCharBuy");
		Assert.True(popupShown("popupUnlock"));
		run("press btnYes");
		// 1250 minus 1000 leaves 250, so the character costs 1000.
		Assert.Equal(250, GameUI.myCoin);
		Assert.True(GameUI.unlockedChar[1]);
		Assert.Equal(1, GameUI.myCharID);
	}

	// A pet refused at its popup must not be bought in place of the character bought next.
	[Fact]
	public void refusedPetIsNotBoughtByTheNextCharacterPurchase () {
		openCharSelect();
		GameUI.myCoin = 1000;
		run("press btnPet1");
		run("press btnNo");
		run("press btnChar1");
		run("press btnCharBuy");
		run("press btnYes");
		Assert.False(GameUI.unlockedPet[1]);
		Assert.True(GameUI.unlockedChar[1]);
		// Buying the 1000 character leaves exactly 0. Had the refused 250 pet been bought instead,
		// the pet would be unlocked and 750 would be left.
		Assert.Equal(0, GameUI.myCoin);
	}

	[Fact]
	public void statUpgraded () {
		openCharSelect();
		run("press btnBuy0");
		Assert.True(popupShown("popupUpgradeHealth"));
		run("press btnYes");
		Assert.Equal(2, GameUI.stat[0, 0]);
		// Health for character 0 rises to 2 and costs 100, and the coin text shows the new 400.
		Assert.Equal(400, GameUI.myCoin);
		Assert.Equal("400", GameUI.objUI.transform.Find("txtCoin").GetComponent<UnityEngine.UI.Text>().text);
	}

	[Fact]
	public void optionsSurviveARestart () {
		run("press btnOptions");
		Assert.Equal(GameUI.ST_OPTIONS, GameUI.state);
		foreach (string b in new string[] { "btnSensitivity3", "btnLeft", "btnQuality0", "btnSFXoff", "btnMusicOff", "btnLanuageRight" }) {
			Assert.StartsWith("pressed", run("press " + b));
		}
		run("press btnBackOptions");
		Assert.Equal(GameUI.ST_TITLE, GameUI.state);

		// A new process starts with the fields' own values.
		GameUI.sensitivity = GameUI.controlDirX = 1f;
		GameUI.qualityLevel = 1;
		GameUI.hasSound = GameUI.hasMusic = true;
		LocalizationManager.CurrentLanguage = "English";
		try {
			restart();
			run("press btnOptions");
			Assert.Equal(GameUI.ST_OPTIONS, GameUI.state);
			// Values read back after the restart: btnSensitivity3 gives 2, btnLeft gives
			// controlDirX -1, btnQuality0 gives 0, sound and music are off, and one step right
			// from English gives Spanish.
			Assert.Equal(2f, GameUI.sensitivity);
			Assert.Equal(-1f, GameUI.controlDirX);
			Assert.Equal(0, GameUI.qualityLevel);
			Assert.False(GameUI.hasSound);
			Assert.False(GameUI.hasMusic);
			Assert.Equal("Spanish", GameUI.objUI.transform.Find("txtLanguage").GetComponent<UnityEngine.UI.Text>().text);
		} finally {
			// CurrentLanguage is shared by every test, so it is set back even if an assert fails.
			LocalizationManager.CurrentLanguage = "English";
		}
	}

	[Fact]
	public void endingStopsAtTheLineOfItsDifficulty () {
		run("press btnStart");
		run("press BtnQuest1");
		run("press btnEnd");
		Assert.Equal(GameUI.ST_STAGESELECT, GameUI.state);
		Assert.True(popupShown("popupEndingLocked"));
		run("press btnOK");

		// Unlocking past the quest's last stage opens the ending.
		GameUI.unlockedStage[0] = GameUI.getMaxStageID(1) + 1;
		run("press btnEnd");
		Assert.Equal(GameUI.ST_END, GameUI.state);
		Assert.True(runUntil(() => EndingCamera.strDialog[2].Contains("HARD MODE"), 1600));
		// The HARD MODE line appears only after more than 1440 frames of the ending.
		Assert.True(GameUI.stateFrame > 1440);
		// The ship shakes where it sits in the scrolling camera rig.
		Transform ship = Object.FindObjectsOfType<EndingCamera>()[0].objShip.transform;
		// The shaking ship stays within 0.2 of its parent.
		Assert.InRange(Vector3.Distance(ship.position, ship.parent.position), 0, 0.2f);
		frames(400);
		Assert.StartsWith("ANGELICA: NOOO", EndingCamera.strDialog[0]);
		Assert.StartsWith("You unlocked HARD MODE", EndingCamera.strDialog[2]);

		Assert.StartsWith("pressed", run("press btnFinish"));
		Assert.Equal(0.5f, GameUI.difficulty);
		// Finishing the ending switches to hard: difficulty 0.5 and record 1.
		Assert.Equal(1, GameUI.saveRecordID);
		Assert.Equal(GameUI.ST_STAGESELECT, GameUI.state);
	}

	[Fact]
	public void xpLevelsUpAtItsThresholdWithTheEffect () {
		Assert.Equal(1, GameUI.charLevel[0]);
		GameUI.addXPChar(0, 99);
		Assert.Equal(1, GameUI.charLevel[0]);
		Assert.Empty(Object.FindObjectsOfType<LevelUp>());
		GameUI.addXPChar(0, 1);
		Assert.Equal(2, GameUI.charLevel[0]);
		Assert.Single(Object.FindObjectsOfType<LevelUp>());
		// 200 to level 3, 50 left of the 300 for level 4.
		GameUI.addXPChar(0, 250);
		Assert.Equal(3, GameUI.charLevel[0]);
		Assert.Equal(50f, GameUI.charXP[0]);
		Assert.Equal(2, Object.FindObjectsOfType<LevelUp>().Length);
		// Each LevelUp effect is gone within 125 frames.
		frames(125);
		Assert.Empty(Object.FindObjectsOfType<LevelUp>());
	}

	[Fact]
	public void recordSavedAndLoaded () {
		GameUI.myCoin = 1234;
		GameUI.myContinue = 7;
		GameUI.unlockedChar[3] = GameUI.unlockedPet[2] = true;
		GameUI.myCharID = 3;
		GameUI.myPetID[1] = 2;
		GameUI.stat[3, 2] = 4;
		GameUI.charLevel[3] = 5;
		GameUI.charXP[3] = 42.5f;
		GameUI.unlockedStage[1] = 6;
		GameUI.difficulty = 0.5f;
		GameUI.saveRecord();

		// Every saved field is zeroed before the restart, so loaded values can only come from the
		// file.
		GameUI.myCoin = GameUI.myContinue = GameUI.myCharID = GameUI.myPetID[1] = GameUI.stat[3, 2] = GameUI.charLevel[3] = GameUI.unlockedStage[1] = 0;
		GameUI.unlockedChar[3] = GameUI.unlockedPet[2] = false;
		GameUI.charXP[3] = 0;
		GameUI.difficulty = 0;
		restart();

		Assert.Equal(GameUI.ST_TITLE, GameUI.state);
		Assert.Equal(1234, GameUI.myCoin);
		Assert.Equal(7, GameUI.myContinue);
		Assert.True(GameUI.unlockedChar[3] && GameUI.unlockedPet[2] && !GameUI.unlockedChar[4]);
		Assert.Equal(3, GameUI.myCharID);
		Assert.Equal(2, GameUI.myPetID[1]);
		Assert.Equal(4, GameUI.stat[3, 2]);
		Assert.Equal(5, GameUI.charLevel[3]);
		Assert.Equal(42.5f, GameUI.charXP[3]);
		Assert.Equal(6, GameUI.unlockedStage[1]);
		Assert.Equal(0.5f, GameUI.difficulty);
		// Difficulty 0.5 loads as record 1, matching the hard choice in the ending test.
		Assert.Equal(1, GameUI.saveRecordID);
	}

	[Fact]
	public void difficultySetsTheEnemyRatios () {
		run("press btnNormal");
		// In order: HP, damage and bullet speed ratios, shot frequency, then the record ID;
		// normal, hard and gamer use records 0, 1 and 2.
		Assert.Equal(new float[] { 1f, 1f, 1f, 4, 0 }, ratios());
		run("press btnHard");
		Assert.Equal(new float[] { 2f, 1.5f, 1.25f, 3, 1 }, ratios());
		run("press btnGamer");
		Assert.Equal(new float[] { 3f, 2f, 1.5f, 2, 2 }, ratios());
		Assert.Equal("GAMER", GameUI.objUI.transform.Find("txtDifficulty").GetComponent<UnityEngine.UI.Text>().text);
	}

	static float[] ratios () {
		return new float[] { GameUI.aiHPRatio, GameUI.aiDamageRatio, GameUI.aiBulletSpeedRatio, GameUI.aiShootFrequency, GameUI.saveRecordID };
	}

	static void openCharSelect () {
		run("press btnStart");
		run("press BtnQuest1");
		run("press btnStage1");
		run("press btnSelectStage");
		Assert.Equal(GameUI.ST_CHARSELECT, GameUI.state);
	}
}
