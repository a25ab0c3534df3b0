/*
 * The tests drive the shop, rankings, options and redeem screens, read UI labels by path, and
 * check GameUI's coins, continues and unlocks against the starting 500 coins and 3 continues.
 * StoreService decides store answers: nextAnswerPaid and ownedProducts set the outcome of the next
 * request. Console output is captured to read the achievement list, restore results and coupon
 * traffic. The redeem test starts a local CouponServer on a free port and points http_proxy at it;
 * that variable and the language outlive a test, so finally blocks restore them.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using I2.Loc;
using Store;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StoreTests : GameTest {
	/// <summary>
	/// btnLanuageRight steps forward through this order and wraps from the last entry to the first.
	/// </summary>
	static readonly string[] languages = { "English", "Spanish", "French", "German" };

	// What the game prints while the action runs (the coupon server prints from its own threads).
	static string captured (Action<StringWriter> action) {
		// Synchronized because the server writes from its own threads. Console.Out is restored
		// even if the action throws, and the writer is passed in so the action can poll partial
		// output.
		StringWriter writer = new StringWriter();
		TextWriter old = Console.Out;
		Console.SetOut(TextWriter.Synchronized(writer));
		try {
			action(writer);
		} finally {
			Console.SetOut(old);
		}
		return writer.ToString();
	}

	static bool isShown (string path) {
		return GameUI.objUI.transform.Find(path).gameObject.activeSelf;
	}

	static string text (string path) {
		return GameUI.objUI.transform.Find(path).GetComponent<Text>().text;
	}

	// The achievements list as btnAchievement prints it, from the title through the ranking screen.
	static string achievements () {
		run("press btnRankings");
		string list = captured(w => run("press btnAchievement"));
		run("press btnBackRanking");
		return list;
	}

	static int steps (string list, string id) {
		// Matches "<id> <word>, steps <n>" and yields 0 when there is no match;
		// "YOUR_ACHIEVEMENT_ID_1 locked, steps 3" gives 3. The space after the ID keeps _1 from
		// matching _10.
		Match m = Regex.Match(list, id + " \\w+, steps (\\d+)");
		return m.Success ? int.Parse(m.Groups[1].Value) : 0;
	}

	static void quitToTitle () {
		// Pause, quit to stage select, then back to the title.
		run("press btnPause");
		run("press btnQuit");
		run("press btnBackStageSelect");
		Assert.Equal(GameUI.ST_TITLE, GameUI.state);
	}

	[Fact]
	public void unpaidPurchasesInTheShopCloseThePopupAndGrantNothing () {
		run("press btnTitleShop");
		foreach (string button in new string[] { "btnPurchaseCoin1", "btnPurchaseContinueInStore", "btnPurchaseUpgradePack" }) {
			// With no paid answer, each purchase closes the connecting popup within two frames and
			// grants nothing.
			Assert.Equal("pressed " + button, run("press " + button));
			frames(2);
			Assert.False(isShown("tsuistore/popupConnecting"), button);
		}
		Assert.Equal(500, GameUI.myCoin);
		Assert.Equal(3, GameUI.myContinue);
		Assert.False(GameUI.isFullUnlock);
		Assert.False(GameUI.unlockedChar[1]);
		Assert.Equal("500", text("txtCoin"));
	}

	[Fact]
	public void restorePurchasesAnswers () {
		run("press btnTitleShop");
		string log = captured(w => {
			run("press btnPurchaseRestore");
			frames(2);
		});
		// With no owned products the restore logs zero products and grants nothing.
		Assert.Contains("restore 0 products", log);
		Assert.False(isShown("tsuistore/popupConnecting"));
		Assert.Equal(500, GameUI.myCoin);
	}

	[Fact]
	public void videosGrantCoinsAndAContinue () {
		run("press btnTitleShop");
		run("press btnWatchVideoForCoin");
		frames(2);
		// A video for coins adds 100 (500 to 600) and a video for a continue adds one (3 to 4);
		// the labels follow.
		Assert.Equal(600, GameUI.myCoin);
		run("press btnWatchVideoForContinue");
		frames(2);
		Assert.Equal(4, GameUI.myContinue);
		Assert.Equal("600", text("txtCoin"));
		Assert.Equal("4", text("txtContinue"));
	}

	[Fact]
	public void achievementsListTheBossKillAndTheDeath () {
		// The list is read before the stage, so the steps are checked as an increase of one, not
		// as absolute counts.
		string before = achievements();
		startStage(1, 1);
		killCraft();
		Enemy boss = GameObject.Find("bosscrushinator").GetComponent<Enemy>();
		// The boss is killed by setting its die state directly.
		boss.setState(boss.dieState);
		frames(3);
		quitToTitle();
		string after = achievements();
		Assert.Contains("ACHIEVEMENT_ID_1 unlocked", after);
		Assert.Equal(steps(before, "YOUR_ACHIEVEMENT_ID_1") + 1, steps(after, "YOUR_ACHIEVEMENT_ID_1"));
		Assert.Equal(steps(before, "YOUR_ACHIEVEMENT_ID_2") + 1, steps(after, "YOUR_ACHIEVEMENT_ID_2"));
	}

	[Fact]
	public void theFirstDeathSubmitsARatingTheRankingScreenShows () {
		startStage(1, 1);
		killCraft();
		frames(3);
		// The first death submits rank 1 and rating 0, which the ranking screen shows as "#1" and
		// "0".
		Assert.Equal(1, GameUI.myRank);
		Assert.Equal(0, GameUI.myRating);
		quitToTitle();
		run("press btnRankings");
		Assert.Equal("#1", text("txtRank"));
		Assert.Equal("0", text("txtRating"));
	}

	[Fact]
	public void languageButtonsCycleAndTheUnlockPopupAndRevivalFollow () {
		string start = LocalizationManager.CurrentLanguage;
		try {
			run("press btnOptions");
			int index = Array.IndexOf(languages, text("txtLanguage"));
			Assert.True(index >= 0);
			for (int i = 1; i <= languages.Length; i++) {
				run("press btnLanuageRight");
				// Pressing right four times returns to the start; from index 2 the labels go
				// German, English, Spanish, French.
				Assert.Equal(languages[(index + i) % languages.Length], text("txtLanguage"));
			}
			run("press btnLanguageLeft");
			// One left press from index 2 gives (2 + 4 - 1) % 4 = 1, Spanish.
			Assert.Equal(languages[(index + languages.Length - 1) % languages.Length], text("txtLanguage"));
			// Presses left until Spanish, at most once per language.
			Assert.True(runUntil(() => {
				run("press btnLanguageLeft");
				return text("txtLanguage") == "Spanish";
			}, languages.Length));
			Assert.Equal("Spanish", LocalizationManager.CurrentLanguage);
			run("press btnBackOptions");

			run("press btnStart");
			run("press BtnQuest1");
			run("press btnStage1");
			run("press btnSelectStage");
			run("press btnPet1");
			Assert.True(isShown("tsuicharselect/popupUnlock"));
			// The unlock popup is already in the chosen language.
			Assert.StartsWith("Desbloquear ", text("tsuicharselect/popupUnlock/txtUnlockChar"));
			run("press btnNo");
			run("press btnBackCharSelect");
			run("press btnBackStageSelect");

			// In a multiplayer game the dead player's revival token shows the waiting text.
			run("press btnMulti");
			run("press btnLaunch");
			Assert.True(runUntil(() => GameUI.state == GameUI.ST_LOBBY, 100));
			run("press btnPhotonNewGame");
			run("press BtnQuest1");
			run("press btnStage1");
			run("press btnSelectStage");
			Assert.True(runUntil(() => GameUI.state == GameUI.ST_GAME && Player.GetMyPlayer(), 200));
			killCraft();
			Assert.True(runUntil(() => isShown("txtLarge"), 60));
			Assert.Equal("ESPERANDO REANIMACIÓN", text("txtLarge"));
		} finally {
			LocalizationManager.CurrentLanguage = start;
		}
	}

	[Fact]
	public void aRedeemedCodeIsRefusedAndGrantsNothing () {
		// Port 0 makes the system pick a free port; the listener is stopped so CouponServer can
		// bind that port.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		CouponServer.Start(port);
		string proxy = Environment.GetEnvironmentVariable("http_proxy");
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
		try {
			run("press btnOptions");
			// Ten presses of btnSecret open the redeem popup on the next frame.
			for (int i = 0; i < 10; i++) {
				run("press btnSecret");
			}
			frames(1);
			Assert.True(isShown("popupRedeem"));
			Assert.Equal("typed into inputText", run("type inputText FREECOINS"));
			string log = captured(w => {
				run("press btnPopupRedeemOK");
				Assert.False(isShown("popupRedeem"));
				DateTime end = DateTime.Now.AddSeconds(5);
				// Frames are stepped until a request line appears or five seconds pass, so the
				// game's request can finish.
				while (!w.ToString().Contains("request ") && DateTime.Now < end) {
					frames(1);
				}
			});
			// The server refuses the code and logs the URL it was asked for; the game logs HTTP
			// 404 and grants nothing.
			Assert.Contains("coupon server refused: GET http://coupons.example/coupon/FREECOINS", log);
			Assert.Contains("request error: HTTP 404", log);
			Assert.Equal(500, GameUI.myCoin);
			Assert.Equal(3, GameUI.myContinue);
			Assert.False(GameUI.isFullUnlock);
		} finally {
			Environment.SetEnvironmentVariable("http_proxy", proxy);
		}
	}

	[Fact]
	public void paidAnswersGrantAndAnUnpaidContinueUnblocksTheButtons () {
		run("press btnTitleShop");
		// The flag is set before each request meant to be paid; the later continue purchase, made
		// without it, is answered unpaid. Coin pack 2 adds 100000 coins.
		StoreService.nextAnswerPaid = true;
		run("press btnPurchaseCoin2");
		frames(2);
		Assert.Equal(100500, GameUI.myCoin);
		Assert.False(isShown("tsuistore/popupConnecting"));

		StoreService.nextAnswerPaid = true;
		// With the upgrade pack owned, a restore grants full unlock, the last character, 20000
		// coins and 20 continues (3 to 23). The owned set is cleared in finally.
		StoreService.ownedProducts.Add("toonshooters2upgradepack");
		try {
			run("press btnPurchaseRestore");
			frames(2);
		} finally {
			StoreService.ownedProducts.Clear();
		}
		Assert.True(GameUI.isFullUnlock);
		Assert.True(GameUI.unlockedChar[GameUI.MAX_CHAR_ID - 1]);
		Assert.Equal(120500, GameUI.myCoin);
		Assert.Equal(23, GameUI.myContinue);
		run("press btnShopBack");

		// A player out of continues asks to buy one in the continue popup; the store answers unpaid.
		startStage(1, 1);
		GameUI.myContinue = 0;
		killCraft();
		Assert.True(runUntil(() => isShown("popupContinue"), 100));
		run("press btnContinue");
		Assert.True(isShown("popupwhoops"));
		// Yes asks to buy a continue; the unpaid answer unblocks the buy button and shows
		// popupFinish instead of the connecting popup.
		run("press btnYes");
		frames(2);
		UICanvases ui = GameUI.objUI.GetComponent<UICanvases>();
		Assert.False(ui.isBlockBtnContinueBuy);
		Assert.False(isShown("popupConnecting"));
		Assert.True(isShown("popupFinish"));
		// The fail button closes both popups and grants no continue, leaving only giving up.
		run("press btnPurchaseContinueFail");
		Assert.False(isShown("popupFinish"));
		Assert.False(isShown("popupwhoops"));
		Assert.Equal(0, GameUI.myContinue);
		Assert.Equal("pressed btnDontContinue", run("press btnDontContinue"));
		Assert.True(runUntil(() => GameUI.state == GameUI.ST_STAGESELECT, 5));
	}
}
