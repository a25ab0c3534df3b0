using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The Unity player's part: builds the scene, runs the frames and takes typed commands.
public static class Program {
	public static void Main (string[] args) {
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
			if (line.Length > 0 && !line.StartsWith("#")) {
				Console.WriteLine(Run(line));
			}
		}
	}

	public static string Run (string line) {
		string[] w = line.Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		switch (w[0]) {
		case "press":
			return Press(w[1]);
		case "stick":
			Input.SetAxis("Horizontal", float.Parse(w[1]));
			Input.SetAxis("Vertical", float.Parse(w[2]));
			return "stick " + w[1] + " " + w[2];
		case "hold":
		case "release":
			Input.SetButton(w[1] == "special" ? "Fire1" : "Fire2", w[0] == "hold");
			Engine.Step();
			return w[0] + " " + w[1];
		case "drag":
			GameUI.objUI.GetComponent<UICanvases>().OnDragZone(new PointerEventData(EventSystem.current) { delta = new Vector2(float.Parse(w[1]), float.Parse(w[2])) });
			return "drag " + w[1] + " " + w[2];
		case "type":
			return Type(w[1], w.Length > 2 ? w[2] : string.Empty);
		case "run":
			int frames = w.Length > 1 ? int.Parse(w[1]) : 1;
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
		case "join":
			PhotonMenu.getInstance().buttonList[int.Parse(w[1])].GetComponent<Button>().onClick.Invoke();
			Engine.Step();
			return "joining room " + w[1];
		case "other":
			return Other(line.Split(' '));
		case "help":
			return "press NAME | stick X Y | hold/release special|jump | drag DX DY | type NAME TEXT | run N | state | buttons | rooms | join N"
				+ " | other room NAME MAP PLAYERS | other join NAME | other leave ID | other fly ID X Y | other die ID | other drop | quit";
		}
		return "unknown command: " + line;
	}

	public static string Press (string name) {
		foreach (Button button in UnityEngine.Object.FindObjectsOfType<Button>()) {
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
		return "rooms: " + string.Join(", ", (string[])names.ToArray(typeof(string)));
	}

	// What another client does on the Photon stand-in: a room of its own, joining or leaving this
	// client's room, moving or dying as its craft, dropping this client's connection.
	static string Other (string[] w) {
		string room = PhotonNetwork.room != null ? PhotonNetwork.room.name : string.Empty;
		switch (w[1]) {
		case "room":
			PhotonCloud.addRoom(w[2], w[3], int.Parse(w[4]));
			return "room " + w[2] + " on " + w[3];
		case "join":
			PhotonPlayer p = PhotonCloud.join(room, w[2]);
			return p == null ? "not in a room" : w[2] + " joined as p" + p.ID;
		case "leave":
			PhotonCloud.leave(room, int.Parse(w[2]));
			return "p" + w[2] + " left";
		case "fly":
		case "die":
			int id = int.Parse(w[2]);
			Vector3 pos = w[1] == "fly" ? new Vector3(float.Parse(w[3]), float.Parse(w[4]), MapManager.targetCamPos.z + 1) : MapManager.targetCamPos;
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
				s += " seat p" + seat.ID + (MapManager.objectMap.ContainsKey("p" + seat.ID) ? "(craft)" : string.Empty);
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
