// Stand-in for PUN's PhotonNetwork: this client's side of the Photon cloud kept by PhotonCloud.
using System;
using System.Collections.Generic;

public enum ClientState
{
    PeerCreated,
    ConnectingToNameServer,
    ConnectedToMaster,
    JoinedLobby,
    Joining,
    Joined,
    Disconnecting,
    Disconnected
}

public enum CloudRegionCode
{
    eu,
    us,
    asia,
    jp
}

public class ServerSettings
{
    public CloudRegionCode PreferredRegion;
}

public class NetworkingPeer
{
    /// <summary>
    /// The region's name once connected.
    /// </summary>
    public string ServerAddress = "";
}

/// <summary>
/// Each call is answered on a later frame step (PhotonCloud's queue), never inside the call.
/// </summary>
public static class PhotonNetwork
{
    public static bool automaticallySyncScene;
    public static bool autoJoinLobby = true;
    public static ServerSettings PhotonServerSettings = new ServerSettings();
    public static NetworkingPeer networkingPeer = new NetworkingPeer();
    public static ClientState connectionStateDetailed { get; internal set; }
    public static PhotonPlayer player { get; internal set; } = new PhotonPlayer(1, "");
    public static Room room { get; internal set; }

    public static string playerName
    {
        get { return player.name; }
        set { player.name = value; }
    }

    public static bool connected
    {
        get
        {
            return connectionStateDetailed != ClientState.PeerCreated && connectionStateDetailed != ClientState.ConnectingToNameServer
                && connectionStateDetailed != ClientState.Disconnected;
        }
    }

    public static bool inRoom
    {
        get { return room != null; }
    }

    public static bool isMasterClient
    {
        get { return player.isMasterClient; }
    }

    /// <summary>
    /// Everyone in the room, this client included; this client alone outside a room.
    /// </summary>
    public static PhotonPlayer[] playerList
    {
        get { return room != null ? room.players.ToArray() : new PhotonPlayer[] { player }; }
    }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        connectionStateDetailed = ClientState.ConnectingToNameServer;
        PhotonCloud.later(() =>
        {
            if (connectionStateDetailed != ClientState.ConnectingToNameServer)
            {
                return;
            }
            if (PhotonCloud.refuseConnect)
            {
                connectionStateDetailed = ClientState.Disconnected;
                PhotonCloud.send("OnFailedToConnectToPhoton", "ExceptionOnConnect");
                PhotonCloud.send("OnDisconnectedFromPhoton");
                connectionStateDetailed = ClientState.PeerCreated;
                return;
            }
            networkingPeer.ServerAddress = PhotonServerSettings.PreferredRegion.ToString();
            toLobby();
        });
        return true;
    }

    /// <summary>
    /// A name already in use ends in OnPhotonCreateRoomFailed; otherwise this client is the
    /// room's master: OnCreatedRoom, then OnJoinedRoom.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        return joining(() =>
        {
            if (PhotonCloud.findRoom(roomName) != null)
            {
                toLobby();
                PhotonCloud.send("OnPhotonCreateRoomFailed");
                return;
            }
            Room r = new Room(roomName, roomOptions);
            PhotonCloud.rooms.Add(r);
            enterRoom(r);
            PhotonCloud.send("OnCreatedRoom");
            PhotonCloud.send("OnJoinedRoom");
        });
    }

    /// <summary>
    /// An unknown, closed or full room ends in OnPhotonJoinRoomFailed.
    /// </summary>
    public static bool JoinRoom(string roomName)
    {
        return joining(() =>
        {
            Room r = PhotonCloud.findRoom(roomName);
            if (r == null || !r.open || r.playerCount >= r.maxPlayers)
            {
                toLobby();
                PhotonCloud.send("OnPhotonJoinRoomFailed");
                return;
            }
            enterRoom(r);
            PhotonCloud.send("OnJoinedRoom");
        });
    }

    /// <summary>
    /// Creating or joining is refused outside the lobby; the server answers on the next step,
    /// unless the connection has changed by then.
    /// </summary>
    static bool joining(Action answer)
    {
        if (connectionStateDetailed != ClientState.JoinedLobby && connectionStateDetailed != ClientState.ConnectedToMaster)
        {
            return false;
        }
        connectionStateDetailed = ClientState.Joining;
        PhotonCloud.later(() =>
        {
            if (connectionStateDetailed == ClientState.Joining)
            {
                answer();
            }
        });
        return true;
    }

    /// <summary>
    /// OnDisconnectedFromPhoton on the next step, then the state is PeerCreated again so a new
    /// ConnectUsingSettings can follow.
    /// </summary>
    public static void Disconnect()
    {
        if (connectionStateDetailed == ClientState.PeerCreated || connectionStateDetailed == ClientState.Disconnected)
        {
            return;
        }
        connectionStateDetailed = ClientState.Disconnecting;
        PhotonCloud.later(disconnected);
    }

    /// <summary>
    /// Rooms the lobby lists: visible, open and not full.
    /// </summary>
    public static RoomInfo[] GetRoomList()
    {
        List<RoomInfo> list = new List<RoomInfo>();
        foreach (Room r in PhotonCloud.rooms)
        {
            if (r.visible && r.open && r.playerCount < r.maxPlayers)
            {
                list.Add(r.lobbyInfo());
            }
        }
        return list.ToArray();
    }

    static void toLobby()
    {
        connectionStateDetailed = autoJoinLobby ? ClientState.JoinedLobby : ClientState.ConnectedToMaster;
        PhotonCloud.roomListChanged();
    }

    static void enterRoom(Room r)
    {
        r.addPlayer(player);
        room = r;
        connectionStateDetailed = ClientState.Joined;
        PhotonCloud.roomListChanged();
    }

    static void leaveRoom()
    {
        if (room != null)
        {
            room.removePlayer(player.ID);
            room = null;
            PhotonCloud.roomListChanged();
        }
        // Outside a room this client is player 1 again, as in single player.
        player.ID = 1;
    }

    internal static void disconnected()
    {
        leaveRoom();
        connectionStateDetailed = ClientState.Disconnected;
        PhotonCloud.send("OnDisconnectedFromPhoton");
        connectionStateDetailed = ClientState.PeerCreated;
    }

    internal static void reset()
    {
        automaticallySyncScene = false;
        autoJoinLobby = true;
        PhotonServerSettings = new ServerSettings();
        networkingPeer = new NetworkingPeer();
        connectionStateDetailed = ClientState.PeerCreated;
        player = new PhotonPlayer(1, "");
        room = null;
    }
}
