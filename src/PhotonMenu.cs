/*
 * Drives the multiplayer lobby over Photon: it connects to a region chosen through
 * GameUI.regionID, lists rooms as buttons, creates and joins rooms, and tracks the players of the
 * current room. Photon callbacks such as OnReceivedRoomListUpdate, OnJoinedRoom and the player
 * connect and disconnect handlers fill buttonList and playerList, which the seat lookups and
 * controller scrolling then read. Room settings travel as custom room properties keyed map,
 * rating, maxPlayer and gameMode; newGame writes them, the set* methods change them, and
 * OnPhotonCustomRoomPropertiesChanged copies them back into the public fields. Most UI work finds
 * its widgets by path under GameUI.objUI, so that object must exist while the lobby runs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections;
using ExitGames.Client.Photon;

public class PhotonMenu : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; if several instances exist, getInstance returns whichever one woke last.
    /// </summary>
    public static PhotonMenu photonMenu;

    /// <summary>
    /// Overwritten with the player's name in newGame, so created rooms are named after their host.
    /// </summary>
    private string roomName = "myRoom";

    public string roomMap = "myMap";
    public int roomGameMode = 0;
    public int roomMinRating = -1;
    public int roomMaxPlayer = 5;

    /// <summary>
    /// PhotonPlayer objects of the current room, kept in ascending ID order; a player's index here
    /// is its seat number.
    /// </summary>
    public ArrayList playerList;
    public bool connectFailed = false;
    /// <summary>
    /// Room buttons in list order; it is sized to the full room list while rooms still choosing a
    /// map are skipped, so trailing slots can stay null.
    /// </summary>
    public GameObject[] buttonList;

    public static PhotonMenu getInstance()
    {
        return photonMenu;
    }

    public void Awake()
    {
        photonMenu = this;
        playerList = new ArrayList();
    }

    public void FixedUpdate()
    {
        if (GameUI.state == GameUI.ST_LOBBY)
        {
            // Refreshes the status text every physics step in the lobby; this stops while the
            // component is disabled after creating or joining a room.
            setStatus("" + PhotonNetwork.connectionStateDetailed);

            if (GameUI.isControllerControl)
            {

                // Keeps the focused room button in view during controller navigation. The divisor
                // is a float, so with 20 buttons id 9 gives 1 - 9/18 = 0.5, and id 19 gives 1 -
                // 19/18, which is negative and clamped to 0 below.
                int id = getScrollButtonID();
                if (id >= 0)
                {
                    ScrollRect r = GameUI.objUI.transform.Find("uiLobby/ScrollView").GetComponent<ScrollRect>();
                    r.verticalNormalizedPosition = 1.0f - id / (buttonList.Length * 0.9f);
                    if (r.verticalNormalizedPosition < 0.0f)
                    {
                        r.verticalNormalizedPosition = 0.0f;
                    }
                }
            }
        }
    }

    public void StartLobby()
    {
        PhotonNetwork.automaticallySyncScene = true;
        PhotonNetwork.autoJoinLobby = true;

        removeAllRoomButton();
        playerList = new ArrayList();

        PhotonNetwork.automaticallySyncScene = true;
        // Connects only from a freshly created peer; otherwise StartLobby just clears the room
        // list and player list and reapplies the name.
        if (PhotonNetwork.connectionStateDetailed == ClientState.PeerCreated)
        {
            // Region IDs 0 to 3 pick us, asia, jp and eu in turn; the matching country button is
            // brightened and enlarged and the other three are dimmed. Any other ID keeps the
            // current preferred region and dims all four.
            if (GameUI.regionID == 0)
            {
                PhotonNetwork.PhotonServerSettings.PreferredRegion = CloudRegionCode.us;
            }
            updateCountryIcon(GameUI.objUI.transform.Find("uiLobby/btnUSA").GetComponent<Button>(), (GameUI.regionID != 0));

            if (GameUI.regionID == 1)
            {
                PhotonNetwork.PhotonServerSettings.PreferredRegion = CloudRegionCode.asia;
            }
            updateCountryIcon(GameUI.objUI.transform.Find("uiLobby/btnChina").GetComponent<Button>(), (GameUI.regionID != 1));

            if (GameUI.regionID == 2)
            {
                PhotonNetwork.PhotonServerSettings.PreferredRegion = CloudRegionCode.jp;
            }
            updateCountryIcon(GameUI.objUI.transform.Find("uiLobby/btnJapan").GetComponent<Button>(), (GameUI.regionID != 2));

            if (GameUI.regionID == 3)
            {
                PhotonNetwork.PhotonServerSettings.PreferredRegion = CloudRegionCode.eu;
            }
            updateCountryIcon(GameUI.objUI.transform.Find("uiLobby/btnUK").GetComponent<Button>(), (GameUI.regionID != 3));

            // The argument is the game version string sent to Photon together with the server
            // settings.
            PhotonNetwork.ConnectUsingSettings("1.1");
        }

        checkPlayerName();
    }

    public void checkPlayerName()
    {
        // A missing or empty saved name falls back to a random name from GameUI.
        if (string.IsNullOrEmpty(PlayerPrefs.GetString("playerName")))
        {
            PhotonNetwork.playerName = GameUI.getRandomName();
        }
        else
        {
            PhotonNetwork.playerName = PlayerPrefs.GetString("playerName");
        }
        // Names are cut to 12 characters, e.g. a 15-character saved name keeps its first 12; the
        // result is then shown in the lobby input field.
        if (PhotonNetwork.playerName.Length > 12)
        {
            PhotonNetwork.playerName = PhotonNetwork.playerName.Substring(0, 12);
        }
        GameUI.objUI.transform.Find("uiLobby/inputField").GetComponent<InputField>().text = PhotonNetwork.playerName;
    }

    public void setStatus(string s)
    {
        // Does nothing when the UI root or its status label is absent, so it can be called before
        // the lobby UI exists.
        if (GameUI.objUI && GameUI.objUI.transform.Find("uiLobby/txtStatus"))
        {
            GameUI.objUI.transform.Find("uiLobby/txtStatus").GetComponent<Text>().text = s;
        }
    }

    public void updateCountryIcon(Button button, bool isDim)
    {
        ColorBlock cb = button.colors;
        // A bright button adds 0.2 to its current scale on every call, while a dim one is reset to
        // scale 1.
        if (!isDim)
        {
            cb.normalColor = new Color(1f, 1f, 1f, 1f);
            button.transform.localScale += new Vector3(0.2f, 0.2f, 0);
        }
        else
        {
            cb.normalColor = new Color(0.7f, 0.7f, 0.7f, 1f);
            button.transform.localScale = new Vector3(1f, 1f, 1f);
        }
        button.colors = cb;
    }

    public void Disconnect()
    {
        if (PhotonNetwork.connected)
        {
            PhotonNetwork.Disconnect();
        }
    }

    /// <summary>
    /// Returns 0 in single-player; in multiplayer, the local player's index in the ID-sorted
    /// playerList, or -1 while it is not in the list.
    /// </summary>
    public int mySeatID()
    {
        if (!GameUI.isMulti)
        {
            return 0;
        }
        for (int i = 0; i < playerList.Count; i++)
        {
            PhotonPlayer player = (PhotonPlayer)playerList[i];
            if (PhotonNetwork.player.ID == player.ID)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// objectID has the form "p" plus the Photon player ID, e.g. "p3", the same key
    /// OnPhotonPlayerDisconnected passes to MapManager.removeObject; returns 0 in single-player and
    /// -1 when no player matches.
    /// </summary>
    public int getSeatID(string objectID)
    {
        if (!GameUI.isMulti)
        {
            return 0;
        }
        for (int i = 0; i < playerList.Count; i++)
        {
            PhotonPlayer player = (PhotonPlayer)playerList[i];

            string playerID = "p" + player.ID;

            if (playerID == objectID)
            {
                return i;
            }
        }
        return -1;
    }

    public void newGame()
    {
        roomName = PhotonNetwork.playerName;

        // Only these keys are published to the lobby, which is where OnReceivedRoomListUpdate
        // reads map and gameMode.
        string[] roomPropsInLobby = { "map", "rating", "maxPlayer", "gameMode" };
        ExitGames.Client.Photon.Hashtable mp = new ExitGames.Client.Photon.Hashtable();
        // "choosing" keeps the room off other players' lists, since OnReceivedRoomListUpdate skips
        // it, until setMapName stores a real map.
        mp["map"] = "choosing";
        mp["rating"] = 1;
        mp["maxPlayer"] = roomMaxPlayer;
        mp["gameMode"] = 0;

        // The room takes the host's name, so creating a second room with the same name fails and
        // OnPhotonCreateRoomFailed reports it.
        PhotonNetwork.CreateRoom(roomName, new RoomOptions() { MaxPlayers = 10, CustomRoomProperties = mp, CustomRoomPropertiesForLobby = roomPropsInLobby, IsOpen = true, IsVisible = true }, TypedLobby.Default);
    }

    // === UI ===
    public void back()
    {
        Common.PlayForcedSound("click1");
        // isMulti is cleared before disconnecting, so OnDisconnectedFromPhoton does not switch to
        // a disconnect state.
        GameUI.isMulti = false;
        Destroy(GameUI.objUI);
        GameUI.saveRecord();
        GameUI.setState(GameUI.ST_TITLE);
        getInstance().Disconnect();
    }

    public void connectUS()
    {
        // Each connect method stores its region, drops the current connection and moves to
        // ST_LEAVEGAMEMULTI, a state OnDisconnectedFromPhoton leaves unchanged.
        GameUI.regionID = 0;
        Disconnect();
        GameUI.setState(GameUI.ST_LEAVEGAMEMULTI);
    }

    public void connectHK()
    {
        GameUI.regionID = 1;
        Disconnect();
        GameUI.setState(GameUI.ST_LEAVEGAMEMULTI);
    }

    public void connectJP()
    {
        GameUI.regionID = 2;
        Disconnect();
        GameUI.setState(GameUI.ST_LEAVEGAMEMULTI);
    }

    public void connectUK()
    {
        GameUI.regionID = 3;
        Disconnect();
        GameUI.setState(GameUI.ST_LEAVEGAMEMULTI);
    }

    /// <summary>
    /// Returns the index of the selected UI object within buttonList, or -1 when nothing is
    /// selected, the list is null, or the selection is not a room button.
    /// </summary>
    public int getScrollButtonID()
    {
        GameObject obj = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;

        if (buttonList != null && obj != null)
        {
            for (int i = 0; i < buttonList.Length; i++)
            {
                if (buttonList[i] == obj)
                {
                    return i;
                }
            }
        }

        return -1;
    }

    public void OnReceivedRoomListUpdate()
    {
        // Remembers the focused position before the list is rebuilt; if the list shrank, it is
        // clamped to the last room, e.g. index 7 with 5 rooms becomes 4. The focused button is
        // cleared until a new one matches.
        int selectedButtonID = getScrollButtonID();

        if (selectedButtonID >= 0)
        {
            if (selectedButtonID >= PhotonNetwork.GetRoomList().Length)
            {
                selectedButtonID = PhotonNetwork.GetRoomList().Length - 1;
            }
            GameUI.selectedButton = null;
        }

        removeAllRoomButton();

        buttonList = new GameObject[PhotonNetwork.GetRoomList().Length];
        int offset = 0;

        foreach (RoomInfo r in PhotonNetwork.GetRoomList())
        {
            // Rooms still choosing a map get no button, and offset counts only the rooms that are
            // shown.
            if (r.customProperties["map"].ToString() != "choosing")
            {
                // The casts expect gameMode as an int and map as a string, as newGame stores them.
                int gameMode = (int)r.customProperties["gameMode"];
                int playerCount = r.playerCount;
                string name = r.name;
                if (name.Length > 12)
                {
                    name = name.Substring(0, 12);
                }
                string btnName = name + " " + GameUI.getMapName((string)r.customProperties["map"]) + " " + r.playerCount + "p";
                // Five or more players shows "full" instead of a count, the same limit joinRoom
                // uses.
                if (playerCount >= 5)
                {
                    btnName = name + " " + GameUI.getMapName((string)r.customProperties["map"]) + " full";
                }

                GameObject o = addRoomButton(btnName, r, gameMode);

                // Gives focus back to whichever new button sits at the remembered position.
                if (offset == selectedButtonID)
                {
                    GameUI.selectedButton = o.GetComponent<Selectable>();
                }

                buttonList[offset++] = o;
            }
        }
    }

    public void removeAllRoomButton()
    {
        // Drops buttonList, then destroys every button under the list content.
        buttonList = null;
        foreach (Transform child in GameUI.objUI.transform.Find("uiLobby/ScrollView/Viewport/Content").transform)
        {
            Destroy(child.gameObject);
        }
    }

    public void joinRoom(RoomInfo roomInfo)
    {
        print("joinRoom " + roomInfo.name);
        // Rooms with five or more players are not joined, and the click is ignored.
        if (roomInfo.playerCount < 5)
        {
            PhotonNetwork.JoinRoom(roomInfo.name);
        }
    }

    public GameObject addRoomButton(string btnName, RoomInfo roomInfo, int gameMode)
    {
        // Spawned under the list content with its scale reset to 1; the click listener captures
        // this roomInfo, so each button joins its own room.
        GameObject o = Instantiate(GameUI.GetInstance().objJoinRoom, GameUI.objUI.transform.Find("uiLobby/ScrollView/Viewport/Content")) as GameObject;
        o.transform.localScale = new Vector3(1, 1, 1);
        o.GetComponent<Button>().onClick.AddListener(() => joinRoom(roomInfo));

        Text t = o.transform.FindChild("txtRoom").GetComponent<Text>();
        t.text = btnName;
        // Mode 1 gets the orange sprite and mode 2 the red one; any other mode keeps the prefab's
        // sprite.
        if (gameMode == 1)
        {
            o.GetComponent<Image>().sprite = Resources.Load<Sprite>("btnorangesquare");
        }
        if (gameMode == 2)
        {
            o.GetComponent<Image>().sprite = Resources.Load<Sprite>("btnredsquare");
        }

        return o;
    }

    public void rename()
    {
        // Focuses the name field; isBlockFocusButton stays true until renameComplete clears it.
        GameUI.selectedButton = GameUI.objUI.transform.Find("uiLobby/inputField").GetComponent<Selectable>();
        GameUI.objUI.transform.Find("uiLobby/inputField").GetComponent<InputField>().Select();
        GameUI.objUI.transform.Find("uiLobby/inputField").GetComponent<InputField>().ActivateInputField();

        GameUI.isBlockFocusButton = true;
    }

    public void renameComplete()
    {
        // Saves the raw text, then checkPlayerName applies the fallback and the 12-character limit
        // to the Photon name and writes it back to the field.
        PlayerPrefs.SetString("playerName", GameUI.objUI.transform.Find("uiLobby/inputField").GetComponent<InputField>().text);
        checkPlayerName();
        GameUI.saveRecord();
        GameUI.selectedButton = GameUI.objUI.transform.Find("uiLobby/btnName").GetComponent<Selectable>();

        GameUI.isBlockFocusButton = false;
    }

    public void setMapName(string mapName)
    {
        // Each set* method acts only inside a room: it updates its local field, changes one key in
        // the room's property table and sends the whole table with SetCustomProperties.
        if (PhotonNetwork.room != null)
        {
            roomMap = mapName;
            ExitGames.Client.Photon.Hashtable mp = PhotonNetwork.room.customProperties;
            mp["map"] = mapName;
            PhotonNetwork.room.SetCustomProperties(mp);
        }
    }

    public void setMinRating(int rating)
    {
        if (PhotonNetwork.room != null)
        {
            roomMinRating = rating;
            ExitGames.Client.Photon.Hashtable mp = PhotonNetwork.room.customProperties;
            mp["rating"] = rating;
            PhotonNetwork.room.SetCustomProperties(mp);
        }
    }

    public void setMaxPlayer(int count)
    {
        if (PhotonNetwork.room != null)
        {
            roomMaxPlayer = count;
            ExitGames.Client.Photon.Hashtable mp = PhotonNetwork.room.customProperties;
            mp["maxPlayer"] = count;
            PhotonNetwork.room.SetCustomProperties(mp);
        }
    }

    public void setGameMode(int gameMode)
    {
        if (PhotonNetwork.room != null)
        {
            roomGameMode = gameMode;
            ExitGames.Client.Photon.Hashtable mp = PhotonNetwork.room.customProperties;
            mp["gameMode"] = gameMode;
            PhotonNetwork.room.SetCustomProperties(mp);
        }
    }


    /// <summary>
    /// Selection sort by ascending player ID: each pass moves the smallest remaining ID from
    /// playerList into a new list, e.g. IDs 3, 1, 2 become 1, 2, 3.
    /// </summary>
    private void sortPlayerList()
    {
        ArrayList sortedList = new ArrayList();

        int c = playerList.Count;
        for (int j = 0; j < c; j++)
        {
            int minID = 99999;
            int minIndex = -1;
            for (int i = 0; i < playerList.Count; i++)
            {
                PhotonPlayer pl = (PhotonPlayer)playerList[i];
                if (pl.ID < minID)
                {
                    minID = pl.ID;
                    minIndex = i;
                }
            }
            if (minIndex >= 0)
            {
                PhotonPlayer pl = (PhotonPlayer)playerList[minIndex];
                sortedList.Add(pl);
                playerList.RemoveAt(minIndex);
            }
        }
        playerList = sortedList;
    }

    //Callback function after entering the room
    public void OnJoinedRoom()
    {
        // Disabling stops the lobby FixedUpdate; the failure callbacks and
        // OnDisconnectedFromPhoton enable the component again.
        enabled = false;
        if (PhotonNetwork.player.isMasterClient)
        {
            GameUI.setState(GameUI.ST_STAGESELECT);
        }

        // Adds everyone already in the room, the local player included, then sorts so seat indexes
        // follow player IDs.
        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            PhotonPlayer player = PhotonNetwork.playerList[i];

            playerList.Add(player);
        }
        sortPlayerList();
    }

    public void OnPhotonCreateRoomFailed()
    {
        setStatus("Error: Can't create room (room name maybe already used).");
        Debug.Log("OnPhotonCreateRoomFailed got called. This can happen if the room exists (even if not visible). Try another room name.");
        enabled = true;
    }

    public void OnPhotonJoinRoomFailed()
    {
        setStatus("Error: Can't join room (full or unknown room name).");
        Debug.Log("OnPhotonJoinRoomFailed got called. This can happen if the room is not existing or full or closed.");
        enabled = true;
    }

    public void OnPhotonRandomJoinFailed()
    {
        setStatus("Error: Can't join random room (none found).");
        Debug.Log("OnPhotonRandomJoinFailed got called. Happens if no room is available (or all full or invisible or closed). JoinrRandom filter-options can limit available rooms.");
        enabled = true;
    }

    public void OnCreatedRoom()
    {
        Debug.Log("OnCreatedRoom");
        enabled = false;
    }

    public void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        // The leaver is removed from the seat list, and the map object keyed "p" plus its ID is
        // removed.
        string playerID = "p" + otherPlayer.ID;
        print("playerLeft " + playerID + " " + otherPlayer.name);

        for (int i = 0; i < playerList.Count; i++)
        {
            PhotonPlayer pl = (PhotonPlayer)playerList[i];
            if (pl.ID == otherPlayer.ID)
            {
                playerList.RemoveAt(i);
            }
        }

        MapManager.removeObject(playerID);
    }

    public void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        print("playerJoined " + newPlayer.ID + " " + newPlayer.name);
        playerList.Add(newPlayer);
        sortPlayerList();

        // Only the master client sends the game status after a player joins.
        if (PhotonNetwork.player.isMasterClient)
        {
            Common.GetInstance().sendGameStatus();
        }
    }

    public void OnDisconnectedFromPhoton()
    {
        Debug.Log("Disconnected from Photon.");
        enabled = true;
        // In multiplayer, a drop in the lobby leads to the lobby disconnect state, and a drop in
        // any other state except leaving or the end leads to the in-game one; in single-player
        // nothing changes.
        if (GameUI.isMulti&&GameUI.state == GameUI.ST_LOBBY)
        {
            GameUI.setState(GameUI.ST_DISCONNECTLOBBY);
            return;
        }
        if (GameUI.isMulti&&GameUI.state != GameUI.ST_LOBBY && GameUI.state != GameUI.ST_LEAVEGAMEMULTI&& GameUI.state != GameUI.ST_END)
        {
            GameUI.setState(GameUI.ST_DISCONNECT);
            return;
        }
    }

    public void OnFailedToConnectToPhoton(object parameters)
    {
        // Records the failure and re-enables the component so the lobby FixedUpdate runs again.
        connectFailed = true;
        Debug.Log("OnFailedToConnectToPhoton. StatusCode: " + parameters + " ServerAddress: " + PhotonNetwork.networkingPeer.ServerAddress);
        enabled = true;
    }

    public void OnPhotonCustomRoomPropertiesChanged()
    {
        // Copies map, rating and gameMode back from the room, but not maxPlayer; the casts expect
        // the types that newGame and the set* methods store.
        roomMap = (string)PhotonNetwork.room.customProperties["map"];
        roomMinRating = (int)PhotonNetwork.room.customProperties["rating"];
        roomGameMode = (int)PhotonNetwork.room.customProperties["gameMode"];
    }
}
