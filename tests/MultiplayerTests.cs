/*
 * Each test drives the game through GameTest's `run` commands and frame steps, then checks GameUI
 * state, PhotonNetwork fields and objects in MapManager.objectMap. The small helpers read the
 * lobby status label, list seat IDs in player-list order and look up objects by ID. enterLobby and
 * startGameWithAnn are shared prefixes: a room command is only issued once the status reads
 * JoinedLobby. The waits go through runUntil with a limit, because connecting, leaving and room
 * changes settle over later frames rather than within the press that starts them.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The multiplayer lobby and co-op play, this client against other clients acted on the Photon stand-in.
public class MultiplayerTests : GameTest {

	/// <summary>
	/// The lobby's txtStatus label: tests compare it to "JoinedLobby" to know the connection is
	/// ready, and they read error text such as "Error: Can't create room" from it.
	/// </summary>
	static string status () {
		return GameUI.objUI.transform.Find("uiLobby/txtStatus").GetComponent<Text>().text;
	}

	/// <summary>
	/// Player IDs in playerList order, returned as an int array so Assert.Equal can compare them
	/// element by element with literals such as { 1, 2, 3 }.
	/// </summary>
	static int[] seats () {
		return PhotonMenu.getInstance().playerList.Cast<PhotonPlayer>().Select(p => p.ID).ToArray();
	}

	/// <summary>
	/// Tests pass the result to Assert.True, which uses Unity's object truth test; that test is
	/// false once the object has been destroyed.
	/// </summary>
	static GameObj obj (string id) {
		return (GameObj)MapManager.objectMap[id];
	}

	/// <summary>
	/// Distance in the x-y plane with z ignored: a = (3, 4, 9) and b = (0, 0, 0) give 5.
	/// </summary>
	static float flatDistance (Vector3 a, Vector3 b) {
		return new Vector2(a.x - b.x, a.y - b.y).magnitude;
	}

	/// <summary>
	/// btnMulti must land in character select before btnLaunch connects. The wait needs both the
	/// lobby state and the JoinedLobby status, because the state can be reached before the status
	/// label changes.
	/// </summary>
	static void enterLobby () {
		run("press btnMulti");
		Assert.Equal(GameUI.ST_CHARSELECT, GameUI.state);
		run("press btnLaunch");
		Assert.True(runUntil(() => GameUI.state == GameUI.ST_LOBBY && status() == "JoinedLobby", 200));
	}

	// In a room of our own with one more player (p2), then the master's stage 1 until it plays.
	static void startGameWithAnn () {
		enterLobby();
		run("press btnPhotonNewGame");
		Assert.True(runUntil(() => GameUI.state == GameUI.ST_STAGESELECT, 10));
		// The reply names the seat the joiner took, so p2 confirms that this client holds seat 1.
		Assert.Equal("ann joined as p2", run("other join ann"));
		run("press btnStage1");
		run("press btnSelectStage");
		// After select the state is first ST_READY, so the helper waits for ST_GAME before the
		// test continues.
		Assert.True(runUntil(() => GameUI.state == GameUI.ST_GAME, 100));
	}

	[Fact]
	public void enteringTheLobbyConnectsAndShowsTheStatus () {
		run("press btnMulti");
		run("press btnLaunch");
		// The lobby state and the JoinedLobby status are waited for separately, since they are
		// reached on different frames.
		Assert.True(runUntil(() => GameUI.state == GameUI.ST_LOBBY, 100));
		Assert.True(GameUI.isMulti);
		Assert.True(runUntil(() => status() == "JoinedLobby", 10));
		Assert.True(PhotonNetwork.connected);
		Assert.StartsWith("state lobby ", run("state"));
	}

	[Fact]
	public void ukSwitchesTheRegionAndReconnects () {
		enterLobby();
		// The region switch first passes through ST_LEAVEGAMEMULTI and then reconnects; regionID 3
		// goes with the eu preferred region and server address.
		run("press btnUK");
		Assert.Equal(GameUI.ST_LEAVEGAMEMULTI, GameUI.state);
		Assert.True(runUntil(() => GameUI.state == GameUI.ST_LOBBY && status() == "JoinedLobby", 100));
		Assert.Equal(3, GameUI.regionID);
		Assert.Equal(CloudRegionCode.eu, PhotonNetwork.PhotonServerSettings.PreferredRegion);
		Assert.Equal("eu", PhotonNetwork.networkingPeer.ServerAddress);
	}

	[Fact]
	public void renameCutsALongNameAndFillsAnEmptyOne () {
		enterLobby();
		InputField field = GameUI.objUI.transform.Find("uiLobby/inputField").GetComponent<InputField>();
		run("press btnName");
		// The 14-character input is cut to its first 12 characters, and the field is rewritten
		// with the cut name.
		run("type inputField Maximilianus77");
		run("press btnPhotonRenameComplete");
		Assert.Equal("Maximilianus", PhotonNetwork.playerName);
		Assert.Equal("Maximilianus", field.text);

		run("press btnName");
		// Typing nothing leaves the field empty; the empty name is replaced by a non-empty name
		// that differs from the previous one.
		run("type inputField");
		run("press btnPhotonRenameComplete");
		Assert.False(string.IsNullOrEmpty(PhotonNetwork.playerName));
		Assert.NotEqual("Maximilianus", PhotonNetwork.playerName);
		Assert.Equal(PhotonNetwork.playerName, field.text);
	}

	[Fact]
	public void newGameMakesThisClientMasterOfARoom () {
		enterLobby();
		run("press btnPhotonNewGame");
		Assert.True(runUntil(() => GameUI.state == GameUI.ST_STAGESELECT, 10));
		Assert.True(PhotonNetwork.inRoom);
		Assert.True(PhotonNetwork.isMasterClient);
		Assert.Equal(PhotonNetwork.playerName, PhotonNetwork.room.name);
		// A new room is named after the player and keeps "choosing" as its map until a stage is
		// picked.
		Assert.Equal("choosing", PhotonNetwork.room.customProperties["map"]);
		Assert.Equal(new[] { 1 }, seats());
	}

	[Fact]
	public void anotherClientsRoomIsListedAndJoined () {
		enterLobby();
		// "other room" adds a room with a name, a map and a player count.
		run("other room bob stage2 2");
		run("other room carol choosing 1");
		run("other room dave stage5 5");
		frames(2);
		// The room whose map is still "choosing" is left out, and the five-player room is labelled
		// full. Row numbers are positions in this listing, not in the order the rooms were added.
		Assert.Equal("rooms: 0: bob Stage 1-2 2p, 1: dave Stage 2-1 full", run("rooms"));

		run("join 0");
		// The joiner is not master, takes the room's map (stage2 gives mapID 2) and ends up with
		// one craft per seat.
		Assert.True(runUntil(() => GameUI.state == GameUI.ST_READY, 10));
		Assert.Equal("bob", PhotonNetwork.room.name);
		Assert.False(PhotonNetwork.isMasterClient);
		Assert.Equal(2, GameUI.mapID);
		Assert.Equal(new[] { 1, 2, 3 }, seats());
		Assert.Equal(2, PhotonMenu.getInstance().mySeatID());
		Assert.Equal(3, new[] { "p1", "p2", "p3" }.Count(id => obj(id)));
	}

	[Fact]
	public void aPlayerWhoLeavesLosesSeatAndCraft () {
		enterLobby();
		run("press btnPhotonNewGame");
		Assert.True(runUntil(() => GameUI.state == GameUI.ST_STAGESELECT, 10));
		run("other join ann");
		run("other join ben");
		frames(2);
		Assert.Equal(new[] { 1, 2, 3 }, seats());
		run("press btnSelectStage");
		Assert.True(obj("p2") && obj("p3"));

		// Removes the player with ID 2, who loses both the seat and the p2 craft, while p3 keeps
		// its craft.
		run("other leave 2");
		frames(2);
		Assert.Equal(new[] { 1, 3 }, seats());
		// After the leave the seat list is { 1, 3 }, and getSeatID reports 1 for p3.
		Assert.Equal(1, PhotonMenu.getInstance().getSeatID("p3"));
		Assert.False(MapManager.objectMap.ContainsKey("p2"));
		Assert.True(obj("p3"));
	}

	[Fact]
	public void theMastersStageStartsWithBothCraftsAndTheOtherFliesByItsSends () {
		enterLobby();
		run("press btnPhotonNewGame");
		Assert.True(runUntil(() => GameUI.state == GameUI.ST_STAGESELECT, 10));
		run("other join ann");
		run("press btnStage1");
		run("press btnSelectStage");
		Assert.Equal(GameUI.ST_READY, GameUI.state);
		Assert.Equal("stage1", PhotonNetwork.room.customProperties["map"]);
		Assert.True(obj("p1") && obj("p2"));
		Assert.Same(Player.GetMyPlayer(), obj("p1"));
		Assert.True(runUntil(() => GameUI.state == GameUI.ST_GAME, 100));

		GameObj ann = obj("p2");
		// The target is 5 units right of and 3 units above the camera target.
		Vector3 target = MapManager.targetCamPos + new Vector3(5, 3, 0);
		float before = flatDistance(ann.transform.position, target);
		run("other fly 2 " + target.x + " " + target.y);
		frames(30);
		Assert.Equal(GameObj.S_FLYTO, ann.state);
		// PhotonCloud.sent records outgoing RPCs; this client keeps sending rpcAction for its own
		// craft p1.
		Assert.Contains(PhotonCloud.sent, s => s.method == "rpcAction" && (string)s.args[0] == "p1");
		Assert.True(flatDistance(ann.transform.position, target) < before / 2);

		// Back to the lobby: the disconnect settles, the lobby connects afresh and lists the rooms.
		run("press btnBackMulti");
		Assert.True(runUntil(() => GameUI.state == GameUI.ST_LOBBY && status() == "JoinedLobby", 100));
		Assert.False(PhotonNetwork.inRoom);
		run("other room bob stage2 2");
		frames(2);
		Assert.Contains("bob Stage 1-2 2p", run("rooms"));
	}

	[Fact]
	public void aDeadPlayersTokenRevivesThem () {
		startGameWithAnn();
		GameObj dead = obj("p2");
		// The dead player leaves a respawn token "respawnp2" whose targetID names the craft it
		// revives.
		run("other die 2");
		frames(2);
		GameObj token = obj("respawnp2");
		Assert.True(token);
		Assert.Equal("p2", token.targetID);

		// Someone picks the token up: the dead craft and the token go, and ann's next send brings her new craft.
		PhotonCloud.rpc("rpcRespawn", "p2");
		frames(2);
		Assert.False(MapManager.objectMap.ContainsKey("respawnp2"));
		Assert.False(MapManager.objectMap.ContainsKey("p2"));
		run("other fly 2 " + MapManager.targetCamPos.x + " " + MapManager.targetCamPos.y);
		frames(2);
		Assert.True(obj("p2"));
		Assert.NotSame(dead, obj("p2"));
		Assert.NotEqual(GameObj.S_DIE, obj("p2").state);
		// The new craft starts alive with full hp, 100.
		Assert.Equal(100f, obj("p2").hp);
	}

	[Fact]
	public void aDroppedConnectionShowsThePopupAndOkGoesToTheTitle () {
		startGameWithAnn();
		// The dropped connection leaves the room, and OK also ends multiplayer mode.
		run("other drop");
		Assert.True(runUntil(() => GameUI.state == GameUI.ST_DISCONNECTLOBBY, 10));
		Assert.Contains("popup popupDisconnect", run("state"));
		Assert.False(PhotonNetwork.inRoom);
		Assert.Equal("pressed btnOK", run("press btnOK"));
		Assert.Equal(GameUI.ST_TITLE, GameUI.state);
		Assert.False(GameUI.isMulti);
	}

	[Fact]
	public void takenNamesFullRoomsAndRefusedConnectsFail () {
		// refuseConnect is static and must be cleared before the later connect.
		PhotonCloud.refuseConnect = true;
		run("press btnMulti");
		run("press btnLaunch");
		Assert.True(runUntil(() => GameUI.state == GameUI.ST_DISCONNECTLOBBY, 100));
		Assert.True(PhotonMenu.getInstance().connectFailed);
		Assert.False(PhotonNetwork.connected);
		run("press btnOK");
		Assert.Equal(GameUI.ST_TITLE, GameUI.state);

		PhotonCloud.refuseConnect = false;
		enterLobby();
		// A room already bears this player's name, and new rooms are named after the player, so
		// creating a room fails with an error status.
		run("other room " + PhotonNetwork.playerName + " stage1 1");
		run("other room dave stage5 5");
		frames(2);
		run("press btnPhotonNewGame");
		Assert.StartsWith("Error: Can't create room", status());
		Assert.False(PhotonNetwork.inRoom);

		// Row 1 is the five-player room; joining it fails, leaving this client in the lobby and
		// the count at 5.
		run("join 1");
		frames(2);
		Assert.False(PhotonNetwork.inRoom);
		Assert.Equal(GameUI.ST_LOBBY, GameUI.state);
		Assert.Equal(5, PhotonCloud.rooms.Find(r => r.name == "dave").playerCount);
	}
}
