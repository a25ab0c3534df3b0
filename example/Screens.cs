/*
 * Builds every UI screen GameUI holds and stores each in its matching field. Most screens come
 * from Simple, which gives a root its UICanvases and one button per named handler, and from Popup,
 * which nests an inactive child with texts and buttons whose handlers also live on the root's
 * UICanvases. Placeholder.Child reuses any object already at a path, so a later call on the same
 * path adds to that object instead of making a second one. The title background, the endings, the
 * level-up and the join-room entry are prefabs built outside this pattern.
 */
using UnityEngine;
using UnityEngine.UI;

// The screens GameUI shows, with blank placeholder art: each root carries a UICanvases, the
// children the scripts look up by path, and one button per handler, named like the handler.
public static class Screens {
	/// <summary>
	/// Country codes, one flag button each; Country names the flag objects after them.
	/// </summary>
	static readonly string[] flags = { "us", "gb", "jp", "cn", "kr", "de", "fr", "br", "ca", "au" };

	public static void Build (GameUI ui) {
		ui.objTitle = Title();
		// The title background is a bare prefab with a model renderer and no UICanvases.
		ui.objTitleBG = Placeholder.Prefab("titlebg");
		Placeholder.Add<MeshRenderer>(ui.objTitleBG, "model");
		ui.objPopupYesNo = PopupYesNo();
		ui.objStageSelect = StageSelect();
		ui.objCharSelect = CharSelect();
		ui.objGameScreen = GameScreen();
		ui.objPause = Simple("uipause", "btnResume", "btnQuit");
		ui.objOptions = Options();
		ui.objShop = Shop();
		ui.objHelp = Simple("uihelp", "btnHelpBack");
		Placeholder.Text(ui.objHelp, "txtHelp");
		ui.objRanking = Simple("uiranking", "btnCountry", "btnAchievement", "btnBackRanking");
		Texts(ui.objRanking, "txtRank", "txtRating", "txtCountry");
		ui.objCountry = Country();
		ui.objLogin = Simple("uilogin", "btnAchievement", "btnBackRanking");
		ui.objLobby = Lobby();
		ui.objJoinRoom = JoinRoom();
		ui.objWait = Simple("uiwait");
		Placeholder.Text(ui.objWait, "txtLarge");
		ui.objDisconnect = Simple("uidisconnect");
		// The disconnect popup's one button, btnOK, calls btnOKPopup with no argument.
		Popup(ui.objDisconnect, "popupDisconnect", new string[] { "txtMessage" }, "btnOK", "btnOKPopup");
		ui.objEndingUI = Simple("uiending", "btnFinish");
		// Index 0 holds the quest 1 ending; quests 2 and 3 both get the boss layout from
		// Prefabs.Ending.
		ui.objEnding = new GameObject[] { Prefabs.Ending(1), Prefabs.Ending(2), Prefabs.Ending(3) };
		ui.objLevelUp = Placeholder.Prefab("levelup");
		ui.objLevelUp.AddComponent<LevelUp>();
		Placeholder.Add<TextMesh>(ui.objLevelUp, "txtLevelUp").text = "LEVEL UP";
	}

	// A screen root with its UICanvases and buttons at the root wired to the handler of the same name.
	static GameObject Simple (string name, params string[] handlers) {
		GameObject root = Placeholder.Prefab(name);
		UICanvases uc = root.AddComponent<UICanvases>();
		foreach (string h in handlers) {
			Placeholder.Button(root, h, uc, h);
		}
		return root;
	}

	static void Texts (GameObject root, params string[] paths) {
		foreach (string path in paths) {
			Placeholder.Text(root, path);
		}
	}

	// An inactive popup: its texts, then (button name, handler, argument) triples.
	static GameObject Popup (GameObject root, string path, string[] texts, params object[] buttons) {
		GameObject popup = Placeholder.Child(root, path);
		UICanvases uc = root.GetComponent<UICanvases>();
		foreach (string t in texts) {
			Placeholder.Text(popup, t);
		}
		// Buttons come in steps of three, and a final pair without its argument gets null. In
		// GameScreen, popupwhoops passes five items: btnYes, btnPurchaseContinue, null, then btnNo
		// and btnContinueWhoopsCancel, whose missing argument becomes null through this check.
		for (int i = 0; i < buttons.Length; i += 3) {
			Placeholder.Button(popup, (string)buttons[i], uc, (string)buttons[i + 1], i + 2 < buttons.Length ? buttons[i + 2] : null);
		}
		// Deactivated last, after its children exist, so the popup starts hidden.
		popup.SetActive(false);
		return popup;
	}

	static GameObject Title () {
		GameObject root = Simple("uititle", "btnStart", "btnMulti", "btnOptions", "btnRankings", "btnTitleShop", "btnLogin", "btnNormal", "btnHard", "btnGamer",
			"btnMoreGame", "btnGoogleDownload", "btnIOSDownload");
		Texts(root, "txtCoin", "txtDifficulty");
		return root;
	}

	static GameObject PopupYesNo () {
		GameObject root = Simple("popupyesno");
		UICanvases uc = root.GetComponent<UICanvases>();
		// These buttons and their handlers have different names, so they are wired one by one
		// rather than through Simple.
		Placeholder.Button(root, "btnYes", uc, "btnYesPopup");
		Placeholder.Button(root, "btnNo", uc, "btnNoPopup");
		Placeholder.Text(root, "txtMessage").text = "Enjoying the game? Rate it!";
		return root;
	}

	static GameObject StageSelect () {
		GameObject root = Simple("uistageselect", "BtnQuest1", "BtnQuest2", "BtnQuest3", "btnSelectStage", "btnBackStageSelect");
		UICanvases uc = root.GetComponent<UICanvases>();
		// One button per stage, numbered from 1, each calling btnStage with its number and
		// carrying a lock child. Buttons sit 26 apart along x, so stage 3 is at 78.
		for (int n = 1; n <= GameUI.MAX_STAGE_ID; n++) {
			GameObject stage = Placeholder.Button(root, "tsuistageselect/stages/btnStage" + n, uc, "btnStage", n);
			stage.transform.localPosition = new Vector3(n * 26f, 0, 0);
			Placeholder.Child(stage, "lock");
		}
		// The ending button carries a lock child as well.
		Placeholder.Child(Placeholder.Button(root, "tsuistageselect/btnEnd", uc, "btnEnd"), "lock");
		Popup(root, "tsuistageselect/popupStageLocked", new string[] { "txtMessage" }, "btnOK", "btnPopupFinish");
		Popup(root, "tsuistageselect/popupEndingLocked", new string[] { "txtMessage" }, "btnOK", "btnPopupFinish");
		Texts(root, "txtCoin", "txtStageName", "txtQuest");
		Placeholder.Add<Image>(root, "imgWhite");
		return root;
	}

	static GameObject CharSelect () {
		GameObject root = Simple("uicharselect", "btnLaunch", "btnBackCharSelect", "btnShop", "btnHelp");
		UICanvases uc = root.GetComponent<UICanvases>();
		Placeholder.Child(root, "tscharselect/charparent/chardummy");
		// Two pet slots, 0 and 1, each with a dummy child and a button that passes its slot
		// number.
		for (int i = 0; i < 2; i++) {
			Placeholder.Child(root, "tscharselect/uipets/petparent" + i + "/petdummy");
			Placeholder.Button(root, "tsuicharselect/btnPetSlot" + i, uc, "btnPetSlot", i);
		}
		// Character and pet buttons pass their index, starting at 0, to btnChar or btnPet.
		for (int i = 0; i < GameUI.MAX_CHAR_ID; i++) {
			Placeholder.Child(Placeholder.Button(root, "tsuicharselect/btnChar" + i, uc, "btnChar", i), "lock");
		}
		for (int i = 0; i < GameUI.MAX_PET_ID; i++) {
			Placeholder.Child(Placeholder.Button(root, "tsuicharselect/btnPet" + i, uc, "btnPet", i), "lock");
		}
		Placeholder.Text(Placeholder.Button(root, "tsuicharselect/btnCharBuy", uc, "btnCharBuy"), "txtPrice");
		for (int i = 0; i < 3; i++) {
			Placeholder.Button(root, "tsuicharselect/btnBuy" + i, uc, "btnBuy", i);
			// The stat and cost texts sit at the root, paired by number with buy buttons 0 to 2
			// under tsuicharselect.
			Texts(root, "txtStat" + i, "txtUpgradeCost" + i);
		}
		// Yes and No call the same handler, and the argument true or false tells them apart. The
		// same pairing holds for the no-money popup and the three upgrade popups.
		GameObject unlock = Popup(root, "tsuicharselect/popupUnlock", new string[] { "txtCost", "txtUnlockChar", "txtDesc" },
			"btnYes", "btnCharBuyFinish", true, "btnNo", "btnCharBuyFinish", false);
		Placeholder.Add<Image>(unlock, "imageChar");
		Popup(root, "tsuicharselect/popupNoMoney", new string[] { "txtMessage" }, "btnYes", "btnNoMoneyFinish", true, "btnNo", "btnNoMoneyFinish", false);
		foreach (string kind in new string[] { "Health", "Weapon", "Ammo" }) {
			Popup(root, "tsuicharselect/popupUpgrade" + kind, new string[] { "txtUpgradeCost" }, "btnYes", "btnBuyFinish", true, "btnNo", "btnBuyFinish", false);
		}
		Texts(root, "txtCoin", "txtCharName", "txtLevel");
		return root;
	}

	static GameObject GameScreen () {
		GameObject root = Simple("uigame", "btnPause", "btnBackMulti");
		Texts(root, "txtCoin", "txtAmmo", "txtContinue", "txtPower", "txtDistance");
		// The large text starts hidden.
		Placeholder.Text(root, "txtLarge").gameObject.SetActive(false);
		Popup(root, "popupContinue", new string[] { "txtContinueCount" },
			"btnContinue", "btnContinue", null, "btnDontContinue", "btnDontContinue", null, "btnEarn", "btnEarn", null);
		Popup(root, "popupwhoops", new string[] { "txtMessage" }, "btnYes", "btnPurchaseContinue", null, "btnNo", "btnContinueWhoopsCancel");
		Popup(root, "popupConnecting", new string[] { "txtMessage" });
		Popup(root, "popupFinish", new string[] { "txtMessage" }, "btnPurchaseContinueFail", "btnPurchaseContinueFail");
		Popup(root, "uiStageClear", new string[] { "txtBossCoin", "txtCoinCollect", "txtKill" });
		return root;
	}

	static GameObject Options () {
		GameObject root = Simple("uioptions", "btnSensitivity1", "btnSensitivity2", "btnSensitivity3", "btnLeft", "btnRight",
			"btnMusicOn", "btnMusicOff", "btnLanguageLeft", "btnLanuageRight", "btnSecret", "btnBackOptions");
		UICanvases uc = root.GetComponent<UICanvases>();
		// Each pair is a button name followed by the handler it calls, where the two differ.
		string[,] named = { { "btnQuality0", "btnFast" }, { "btnQuality1", "btnGood" }, { "btnQuality2", "btnBest" }, { "btnSFXon", "btnSFXOn" }, { "btnSFXoff", "btnSFXOff" } };
		for (int i = 0; i < named.GetLength(0); i++) {
			Placeholder.Button(root, named[i, 0], uc, named[i, 1]);
		}
		Placeholder.Text(root, "txtLanguage");
		Placeholder.Add<Image>(root, "imgWhite");
		// The redeem popup's inputText is made as a Text, which Program's type command can fill.
		Popup(root, "popupRedeem", new string[] { "inputText" }, "btnPopupRedeemOK", "btnPopupRedeemOK", null, "btnPopupFinish", "btnPopupFinish");
		return root;
	}

	static GameObject Shop () {
		GameObject root = Simple("uistore", "btnPurchaseContinueInStore", "btnPurchaseUpgradePack", "btnWatchVideoForCoin",
			"btnWatchVideoForContinue", "btnPurchaseRestore", "btnShopBack");
		UICanvases uc = root.GetComponent<UICanvases>();
		// Two coin packs, passing 1 and 2 to btnPurchaseCoin.
		for (int i = 1; i <= 2; i++) {
			Placeholder.Button(root, "btnPurchaseCoin" + i, uc, "btnPurchaseCoin", i);
		}
		Popup(root, "tsuistore/popupConnecting", new string[] { "txtMessage" });
		Texts(root, "txtCoin", "txtContinue");
		return root;
	}

	// Each flag carries its own UICanvases: btnFlag takes the country from the object's name.
	static GameObject Country () {
		GameObject root = Simple("uicountry", "btnBackCountry");
		foreach (string code in flags) {
			// Add makes the flag object first; Button then finds it at the same path and adds its
			// Image and Button there, with the flag's own UICanvases as target.
			UICanvases flag = Placeholder.Add<UICanvases>(root, "flags/" + code);
			Placeholder.Button(root, "flags/" + code, flag, "btnFlag");
		}
		Placeholder.Text(root, "txtCountry");
		return root;
	}

	static GameObject Lobby () {
		GameObject root = Simple("uilobby");
		UICanvases uc = root.GetComponent<UICanvases>();
		// Each pair is a button name followed by its handler: the region buttons call the Photon
		// region handlers, and rename, new game and back also sit under uiLobby.
		string[,] named = { { "btnUSA", "btnPhotonUS" }, { "btnChina", "btnPhotonHK" }, { "btnJapan", "btnPhotonJP" }, { "btnUK", "btnPhotonUK" },
			{ "btnName", "btnPhotonRename" }, { "btnPhotonRenameComplete", "btnPhotonRenameComplete" },
			{ "btnPhotonNewGame", "btnPhotonNewGame" }, { "btnPhotonBack", "btnPhotonBack" } };
		for (int i = 0; i < named.GetLength(0); i++) {
			Placeholder.Button(root, "uiLobby/" + named[i, 0], uc, named[i, 1]);
		}
		Placeholder.Add<ScrollRect>(root, "uiLobby/ScrollView");
		// Only the path down to Content is made; nothing is placed in it here.
		Placeholder.Child(root, "uiLobby/ScrollView/Viewport/Content");
		Placeholder.Add<InputField>(root, "uiLobby/inputField");
		Placeholder.Text(root, "uiLobby/txtStatus");
		return root;
	}

	static GameObject JoinRoom () {
		// One room entry of the lobby list: Program.Rooms reads its txtRoom text and join clicks
		// its Button, which gets no listener here.
		GameObject obj = Placeholder.Prefab("objJoinRoom");
		obj.AddComponent<Image>();
		obj.AddComponent<Button>();
		Placeholder.Text(obj, "txtRoom");
		return obj;
	}
}
