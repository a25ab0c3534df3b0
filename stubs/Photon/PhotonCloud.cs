// Stand-in for the Photon cloud: rooms and players in memory, answers on the next frame step, and the other clients' side for the host and the tests.
using System;
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;

/// <summary>
/// The server this client talks to, and what other clients do on it. Their actions change the
/// rooms at once; this client hears of them on the next frame step, as it hears the answers to
/// its own calls.
/// </summary>
public static class PhotonCloud
{
    public class SentRPC
    {
        public string method;
        public object[] args;
    }

    /// <summary>
    /// Every room on the server, the hidden ones too.
    /// </summary>
    public static List<Room> rooms = new List<Room>();
    /// <summary>
    /// RPCs this client sent to the other clients, oldest first.
    /// </summary>
    public static List<SentRPC> sent = new List<SentRPC>();
    /// <summary>
    /// While set, ConnectUsingSettings ends in OnFailedToConnectToPhoton.
    /// </summary>
    public static bool refuseConnect;

    static Queue<Action> queue = new Queue<Action>();
    static bool isListChanged;
    static PhotonHandler handler;

    // === other clients ===

    /// <summary>
    /// A room another client made, with properties in PhotonMenu.newGame's form. Its first
    /// player is the master and takes the room's name; the others are name2, name3...
    /// </summary>
    public static Room addRoom(string name, string map, int playerCount)
    {
        Hashtable props = new Hashtable();
        props["map"] = map;
        props["rating"] = 1;
        props["maxPlayer"] = 5;
        props["gameMode"] = 0;
        Room r = new Room(name, new RoomOptions() { MaxPlayers = 10, CustomRoomProperties = props, CustomRoomPropertiesForLobby = new string[] { "map", "rating", "maxPlayer", "gameMode" } });
        rooms.Add(r);
        for (int i = 0; i < playerCount; i++)
        {
            r.addPlayer(new PhotonPlayer(0, i == 0 ? name : name + (i + 1)));
        }
        roomListChanged();
        return r;
    }

    /// <summary>
    /// Another player enters the room and gets its next ID (null for an unknown room). When it
    /// is this client's room, this client gets OnPhotonPlayerConnected.
    /// </summary>
    public static PhotonPlayer join(string roomName, string playerName)
    {
        Room r = findRoom(roomName);
        if (r == null)
        {
            return null;
        }
        PhotonPlayer player = r.addPlayer(new PhotonPlayer(0, playerName));
        toRoom(r, "OnPhotonPlayerConnected", player);
        roomListChanged();
        return player;
    }

    /// <summary>
    /// The player leaves; this client gets OnPhotonPlayerDisconnected when it is in that room.
    /// </summary>
    public static void leave(string roomName, int playerID)
    {
        Room r = findRoom(roomName);
        PhotonPlayer player = r != null ? r.removePlayer(playerID) : null;
        if (player == null)
        {
            return;
        }
        toRoom(r, "OnPhotonPlayerDisconnected", player);
        roomListChanged();
    }

    /// <summary>
    /// Another player sends an RPC to this client: the [PunRPC] method of that name on the
    /// MonoBehaviours beside each PhotonView runs on the next step.
    /// </summary>
    public static void rpc(string method, params object[] args)
    {
        later(() =>
        {
            if (PhotonNetwork.inRoom)
            {
                PhotonView.receive(method, args);
            }
        });
    }

    /// <summary>
    /// The server drops this client: OnDisconnectedFromPhoton on the next step.
    /// </summary>
    public static void dropConnection()
    {
        later(() =>
        {
            if (PhotonNetwork.connected)
            {
                PhotonNetwork.disconnected();
            }
        });
    }

    /// <summary>
    /// Empties the server and puts this client back to a fresh peer (for tests, after
    /// Engine.Reset).
    /// </summary>
    public static void Reset()
    {
        rooms.Clear();
        sent.Clear();
        queue.Clear();
        refuseConnect = false;
        isListChanged = false;
        if (handler)
        {
            UnityEngine.Object.Destroy(handler.gameObject);
        }
        handler = null;
        PhotonNetwork.reset();
    }

    // === the server's side ===

    internal static Room findRoom(string roomName)
    {
        return rooms.Find(r => r.name == roomName);
    }

    internal static void roomChanged(Room r)
    {
        toRoom(r, "OnPhotonCustomRoomPropertiesChanged");
        roomListChanged();
    }

    /// <summary>
    /// A room event reaches this client when it is in that room both now and on delivery.
    /// </summary>
    static void toRoom(Room r, string method, params object[] args)
    {
        if (r == PhotonNetwork.room)
        {
            later(() =>
            {
                if (r == PhotonNetwork.room)
                {
                    send(method, args);
                }
            });
        }
    }

    /// <summary>
    /// The lobby hears of it once, at the end of the next step's answers.
    /// </summary>
    internal static void roomListChanged()
    {
        isListChanged = true;
        wake();
    }

    internal static void later(Action action)
    {
        queue.Enqueue(action);
        wake();
    }

    internal static void send(string method, params object[] args)
    {
        Engine.SendMessageToAll(method, args);
    }

    static void wake()
    {
        if (!handler)
        {
            handler = new GameObject("PhotonMono").AddComponent<PhotonHandler>();
        }
    }

    /// <summary>
    /// Answers queued before this step; those queued while answering wait for the next.
    /// </summary>
    internal static void deliver()
    {
        for (int n = queue.Count; n > 0; n--)
        {
            queue.Dequeue()();
        }
        if (isListChanged)
        {
            isListChanged = false;
            if (PhotonNetwork.connectionStateDetailed == ClientState.JoinedLobby)
            {
                send("OnReceivedRoomListUpdate");
            }
        }
    }
}

/// <summary>
/// Added on first use; its Update delivers the cloud's answers.
/// </summary>
class PhotonHandler : MonoBehaviour
{
    void Update()
    {
        PhotonCloud.deliver();
    }
}
