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
	protected static string Run (string command) {
		return Program.Run(command);
	}

	protected static void Frames (int count) {
		for (int i = 0; i < count; i++) {
			Engine.Step();
		}
	}

	// Runs frames until the condition holds; false if it never did.
	protected static bool RunUntil (Func<bool> condition, int maxFrames) {
		for (int i = 0; i < maxFrames; i++) {
			if (condition()) {
				return true;
			}
			Engine.Step();
		}
		return condition();
	}

	// Title → stage select → character select → launch, then frames until the stage plays.
	protected static void StartStage (int quest, int stage) {
		Run("press btnStart");
		Run("press BtnQuest" + quest);
		Run("press btnStage" + stage);
		Run("press btnSelectStage");
		Run("press btnLaunch");
		Assert.True(RunUntil(() => GameUI.state == GameUI.ST_GAME && Player.GetMyPlayer(), 300));
	}
}
