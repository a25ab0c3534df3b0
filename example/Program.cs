using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The Unity player's part: builds the scene, runs the frames and takes typed commands.
public static class Program {
	public static void Main (string[] args) {
		// With --coupon-server PORT the process only serves coupons: the thread sleeps forever, so
		// the scene is never built.
		if (args.Length == 2 && args[0] == "--coupon-server") {
			CouponServer.Start(int.Parse(args[1]));
			System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
		}
		Scene.Build();
		Engine.Step();
		Console.WriteLine("ready: type 'help' for the commands");
		string line;
		while ((line = Console.ReadLine()) != null) {
			line = line.Trim();
			if (line == "quit") {
				break;
			}
			// Blank lines and lines starting with # are skipped without a reply, so a script of
			// commands can carry comments.
			if (line.Length > 0 && !line.StartsWith("#")) {
				Console.WriteLine(Run(line));
			}
		}
	}

	// A command's argument that is missing, not a number or out of range: the host says why and goes on.
	class BadCommand : Exception {
		public BadCommand (string why) : base(why) {
		}
	}

	static string Arg (string[] w, int i, string what) {
		if (i >= w.Length) {
			throw new BadCommand("missing " + what);
		}
		return w[i];
	}

	static float Number (string[] w, int i, string what) {
		float f;
		// Reading w[i] in the message is safe because Arg has already checked the index.
		if (!float.TryParse(Arg(w, i, what), out f)) {
			throw new BadCommand(what + " is not a number: " + w[i]);
		}
		return f;
	}

	static int Whole (string[] w, int i, string what) {
		int n;
		if (!int.TryParse(Arg(w, i, what), out n)) {
			throw new BadCommand(what + " is not a whole number: " + w[i]);
		}
		return n;
	}

	public static string Run (string line) {
		try {
			return Command(line);
		} catch (BadCommand e) {
			return e.Message;
		}
	}

	static string Command (string line) {
		// At most three words: the third keeps the rest of the line, spaces and all, for type's
		// text. w[0] always exists because Main never passes a blank line. So "stick 1 2 3" fails,
		// as its Y word is "2 3".
		string[] w = line.Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		switch (w[0]) {
		case "press":
			return Press(Arg(w, 1, "NAME"));
		case "stick":
			float x = Number(w, 1, "X"), y = Number(w, 2, "Y");
			Input.SetAxis("Horizontal", x);
			Input.SetAxis("Vertical", y);
			return "stick " + x + " " + y;
		case "hold":
		case "release":
			// Only the word special maps to Fire1; any other word, jump or not, presses Fire2.
			Input.SetButton(Arg(w, 1, "special or jump") == "special" ? "Fire1" : "Fire2", w[0] == "hold");
			Engine.Step();
			return w[0] + " " + w[1];
		case "drag":
			float dx = Number(w, 1, "DX"), dy = Number(w, 2, "DY");
			GameUI.objUI.GetComponent<UICanvases>().OnDragZone(new PointerEventData(EventSystem.current) { delta = new Vector2(dx, dy) });
			return "drag " + dx + " " + dy;
		case "type":
			return Type(Arg(w, 1, "NAME"), w.Length > 2 ? w[2] : string.Empty);
		case "run":
			// With no N, one frame runs; an N of zero or below runs none and still replies.
			int frames = w.Length > 1 ? Whole(w, 1, "N") : 1;
			for (int i = 0; i < frames; i++) {
				Engine.Step();
			}
			return "ran " + frames + " frames";
		case "state":
			return State();
		case "buttons":
			return Buttons();
		case "rooms":
			return Rooms();
		case "texts":
			return Texts();
		case "join":
			int room = Whole(w, 1, "N");
			GameObject[] list = PhotonMenu.getInstance().buttonList;
			// The room must be a live entry in the lobby's button list; a destroyed button counts
			// as missing through Unity's object truth test.
			if (GameUI.state != GameUI.ST_LOBBY || list == null || room < 0 || room >= list.Length || !list[room]) {
				return "no room " + room + " in the lobby's list";
			}
			list[room].GetComponent<Button>().onClick.Invoke();
			Engine.Step();
			return "joining room " + room;
		case "other":
			// other re-splits the whole line with no limit, because its sub-commands take up to
			// four more words.
			return Other(line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
		case "help":
			return "press NAME | stick X Y | hold/release special|jump | drag DX DY | type NAME TEXT | run N | state | buttons | texts | rooms | join N"
				+ " | other room NAME MAP PLAYERS | other join NAME | other leave ID | other fly ID X Y | other die ID | other drop | quit";
		}
		return "unknown command: " + line;
	}

	public static string Press (string name) {
		foreach (Button button in UnityEngine.Object.FindObjectsOfType<Button>()) {
			// The first active button with that exact name wins; inactive ones, such as hidden
			// popups, are passed over.
			if (button.name == name && button.gameObject.activeInHierarchy) {
				button.onClick.Invoke();
				Engine.Step();
				return "pressed " + name;
			}
		}
		return "no button " + name + " on screen";
	}

	static string Type (string name, string text) {
		GameObject obj = GameObject.Find(name);
		// An InputField takes precedence over a Text on the same object.
		if (obj && obj.GetComponent<InputField>()) {
			obj.GetComponent<InputField>().text = text;
		} else if (obj && obj.GetComponent<Text>()) {
			obj.GetComponent<Text>().text = text;
		} else {
			return "no field " + name;
		}
		return "typed into " + name;
	}

	static string Rooms () {
		ArrayList names = new ArrayList();
		GameObject[] list = PhotonMenu.getInstance().buttonList;
		for (int i = 0; list != null && i < list.Length; i++) {
			if (list[i]) {
				names.Add(i + ": " + list[i].transform.Find("txtRoom").GetComponent<Text>().text);
			}
		}
		// Each entry reads as index, colon, then the room's txtRoom text; the index is the number
		// join expects.
		return "rooms: " + string.Join(", ", (string[])names.ToArray(typeof(string)));
	}

	// What another client does on the Photon stand-in: a room of its own, joining or leaving this
	// client's room, moving or dying as its craft, dropping this client's connection.
	static string Other (string[] w) {
		// Join, leave, fly and die act on the room this client sits in, or on the empty name when
		// it is in none.
		string room = PhotonNetwork.room != null ? PhotonNetwork.room.name : string.Empty;
		switch (Arg(w, 1, "what the other client does")) {
		case "room":
			// PLAYERS is read first, so by the time w[2] and w[3] are used, word 4 is known to
			// exist.
			int players = Whole(w, 4, "PLAYERS");
			PhotonCloud.addRoom(w[2], w[3], players);
			return "room " + w[2] + " on " + w[3];
		case "join":
			PhotonPlayer p = PhotonCloud.join(room, Arg(w, 2, "NAME"));
			return p == null ? "not in a room" : w[2] + " joined as p" + p.ID;
		case "leave":
			int left = Whole(w, 2, "ID");
			PhotonCloud.leave(room, left);
			return "p" + left + " left";
		case "fly":
		case "die":
			int id = Whole(w, 2, "ID");
			// A flying craft aims at X, Y one unit beyond the camera target's depth; a dying one
			// is placed at the camera target itself.
			Vector3 pos = w[1] == "fly" ? new Vector3(Number(w, 3, "X"), Number(w, 4, "Y"), MapManager.targetCamPos.z + 1) : MapManager.targetCamPos;
			// The arguments follow Common.rpcAction's parameter order: object id, state, position,
			// velocity, hp (100 when flying, 0 on death), then zero skin and rank, an empty
			// country and zero rating.
			PhotonCloud.rpc("rpcAction", "p" + id, w[1] == "fly" ? GameObj.S_FLYTO : GameObj.S_DIE, pos, Vector3.zero, w[1] == "fly" ? 100f : 0f, 0, 0, string.Empty, 0);
			return "p" + id + " sent " + w[1];
		case "drop":
			PhotonCloud.dropConnection();
			return "connection dropped";
		}
		return "unknown: other " + w[1];
	}

	static string Buttons () {
		ArrayList names = new ArrayList();
		foreach (Button button in UnityEngine.Object.FindObjectsOfType<Button>()) {
			if (button.gameObject.activeInHierarchy) {
				names.Add(button.name);
			}
		}
		return "buttons: " + string.Join(" ", (string[])names.ToArray(typeof(string)));
	}

	// The texts on the screen: the UI's and the world's, as a player reads them.
	static string Texts () {
		ArrayList texts = new ArrayList();
		foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>()) {
			texts.Add(text.name + ": " + text.text);
		}
		foreach (TextMesh text in UnityEngine.Object.FindObjectsOfType<TextMesh>()) {
			texts.Add(text.name + ": " + text.text);
		}
		return "texts: " + string.Join(" | ", (string[])texts.ToArray(typeof(string)));
	}

	/// <summary>
	/// Indexed by GameUI.state, so the order must follow the state numbers GameUI uses.
	/// </summary>
	static readonly string[] stateNames = { "title", "stageselect", "charselect", "flyout", "game", "stageclear", "end", "options", "shop", "help",
		"ranking", "country", "login", "lobby", "ready", "leavegamemulti", "disconnect", "disconnectlobby" };

	public static string State () {
		Player p = Player.GetMyPlayer();
		string s = "state " + stateNames[GameUI.state] + " frame " + Common.FrameCount() + " quest " + GameUI.questID + " stage " + GameUI.mapID
			+ " coins " + GameUI.myCoin + " continues " + GameUI.myContinue + " ammo " + GameUI.myAmmo + " power " + GameUI.powerLv
			+ " checkpoint " + GameUI.checkPointID + " distance " + Mathf.RoundToInt(GameUI.distanceDone) + "/" + Mathf.RoundToInt(GameUI.distanceTotal)
			+ " kills " + GameUI.killCount + " damage " + Mathf.RoundToInt(GameUI.damageDone) + " bosses " + GameUI.bossList.Count
			+ " paused " + GameUI.isPaused;
		if (GameUI.isMulti) {
			foreach (PhotonPlayer seat in PhotonMenu.getInstance().playerList) {
				// A seat with no craft in objectMap prints its id alone.
				GameObj craft = (GameObj)MapManager.objectMap["p" + seat.ID];
				s += " seat p" + seat.ID + (craft ? "(craft hp " + craft.hp + "/" + craft.maxHP + " pos " + craft.transform.position + ")" : string.Empty);
			}
		}
		foreach (Pickup coin in UnityEngine.Object.FindObjectsOfType<Pickup>()) {
			// Only coins in the boss-coin state are listed, each with its position.
			if (coin.state == Pickup.ST_BOSSCOIN) {
				s += " bosscoin " + coin.name + " " + coin.transform.position;
			}
		}
		if (p) {
			s += " hp " + p.hp + "/" + p.maxHP + " pos " + p.transform.position;
		}
		if (GameUI.objOverlay && GameUI.objOverlay.activeInHierarchy) {
			s += " popup " + GameUI.objOverlay.name;
		}
		return s;
	}
}
