using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game as the host does: a fresh record, an empty scene built anew, one frame.
public abstract class GameTest : IDisposable {
	protected readonly string prefsFile = Path.GetTempFileName();

	protected GameTest () {
		PlayerPrefs.filePath = prefsFile;
		// A new process starts these at zero, and Common's frame count restarts with each scene.
		GameUI.releaseChargeFrame[0] = Mine.removeMineFrame = GameUI.deathCount = GameUI.myRank = 0;
		Engine.Reset();
		PhotonCloud.Reset();
		Scene.Build();
		Engine.Step();
	}

	public void Dispose () {
		Engine.Reset();
		PhotonCloud.Reset();
		File.Delete(prefsFile);
	}

	// A typed host command, as a person gives it.
	protected static string run (string command) {
		return Program.Run(command);
	}

	protected static void frames (int count) {
		for (int i = 0; i < count; i++) {
			Engine.Step();
		}
	}

	// Runs frames until the condition holds; false if it never did.
	protected static bool runUntil (Func<bool> condition, int maxFrames) {
		for (int i = 0; i < maxFrames; i++) {
			if (condition()) {
				return true;
			}
			Engine.Step();
		}
		return condition();
	}

	// The local craft dies, as the game's crash handler ends it (setState to dieState zeroes hp).
	protected static void killCraft () {
		Player player = Player.GetMyPlayer();
		player.setState(player.dieState);
	}

	// Title → stage select → character select → launch, then frames until the stage plays.
	protected static void startStage (int quest, int stage) {
		run("press btnStart");
		run("press BtnQuest" + quest);
		run("press btnStage" + stage);
		run("press btnSelectStage");
		run("press btnLaunch");
		Assert.True(runUntil(() => GameUI.state == GameUI.ST_GAME && Player.GetMyPlayer(), 300));
	}
}
