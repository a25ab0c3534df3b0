// Stand-in for PUN's PhotonPlayer, RoomInfo, Room, RoomOptions and TypedLobby.
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class PhotonPlayer
{
    public int ID { get; internal set; }
    public string name;
    internal Room room;

    internal PhotonPlayer(int id, string name)
    {
        ID = id;
        this.name = name;
    }

    public bool isMasterClient
    {
        get { return room != null && room.masterClientID == ID; }
    }
}

/// <summary>
/// A room as the lobby lists it: customProperties holds only the keys listed for the lobby.
/// </summary>
public class RoomInfo
{
    public string name { get; protected set; }
    public int playerCount { get; protected set; }
    public byte maxPlayers { get; protected set; }
    public Hashtable customProperties { get; protected set; }

    internal RoomInfo()
    {
    }

    internal RoomInfo(string roomName, int count, byte max, Hashtable props)
    {
        name = roomName;
        playerCount = count;
        maxPlayers = max;
        customProperties = props;
    }
}

/// <summary>
/// A room on the server. The client in it reads the same object through PhotonNetwork.room.
/// </summary>
public class Room : RoomInfo
{
    internal List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal int masterClientID;
    internal int nextPlayerID = 1;
    internal bool open, visible;
    internal string[] propsListedInLobby;

    internal Room(string roomName, RoomOptions options)
    {
        name = roomName;
        maxPlayers = options.MaxPlayers;
        open = options.IsOpen;
        visible = options.IsVisible;
        propsListedInLobby = options.CustomRoomPropertiesForLobby != null ? options.CustomRoomPropertiesForLobby : new string[0];
        customProperties = new Hashtable();
        if (options.CustomRoomProperties != null)
        {
            merge(options.CustomRoomProperties);
        }
    }

    /// <summary>
    /// Merged at once; everyone in the room gets OnPhotonCustomRoomPropertiesChanged on the next
    /// step.
    /// </summary>
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        merge(propertiesToSet);
        PhotonCloud.roomChanged(this);
    }

    internal void merge(Hashtable props)
    {
        foreach (object key in new List<object>(props.Keys))
        {
            customProperties[key] = props[key];
        }
    }

    internal PhotonPlayer addPlayer(PhotonPlayer player)
    {
        player.ID = nextPlayerID++;
        player.room = this;
        players.Add(player);
        if (players.Count == 1)
        {
            masterClientID = player.ID;
        }
        playerCount = players.Count;
        return player;
    }

    /// <summary>
    /// The lowest remaining ID becomes master when the master leaves; an empty room is closed.
    /// </summary>
    internal PhotonPlayer removePlayer(int id)
    {
        PhotonPlayer player = players.Find(p => p.ID == id);
        if (player == null)
        {
            return null;
        }
        players.Remove(player);
        player.room = null;
        playerCount = players.Count;
        if (masterClientID == id && players.Count > 0)
        {
            masterClientID = players[0].ID;
            foreach (PhotonPlayer p in players)
            {
                if (p.ID < masterClientID)
                {
                    masterClientID = p.ID;
                }
            }
        }
        if (players.Count == 0)
        {
            PhotonCloud.rooms.Remove(this);
        }
        return player;
    }

    internal RoomInfo lobbyInfo()
    {
        Hashtable props = new Hashtable();
        foreach (string key in propsListedInLobby)
        {
            if (customProperties.ContainsKey(key))
            {
                props[key] = customProperties[key];
            }
        }
        return new RoomInfo(name, playerCount, maxPlayers, props);
    }
}

public class RoomOptions
{
    public byte MaxPlayers;
    public Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby;
    public bool IsOpen = true;
    public bool IsVisible = true;
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}
