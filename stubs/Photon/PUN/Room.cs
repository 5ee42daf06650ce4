// Stand-in for PUN's Room: a room kept by this process, with its players, master client and properties.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

public class Room : RoomInfo
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal readonly string[] lobbyProperties;
    internal PhotonPlayer master;
    internal int nextActor = 1;
    int maxPlayers;

    internal Room(string name, RoomOptions options) : base(name, new Hashtable())
    {
        IsOpen = true;
        IsVisible = options.IsVisible;
        maxPlayers = options.MaxPlayers;
        lobbyProperties = options.CustomRoomPropertiesForLobby ?? new string[0];
        PhotonNetwork.Merge(CustomProperties, PhotonNetwork.StringKeys(options.CustomRoomProperties ?? new Hashtable()));
    }

    /// <summary>
    /// In PUN, changing IsOpen or IsVisible sends the change to the server for the room. Here both
    /// are plain values, read only when someone joins or lists rooms.
    /// </summary>
    public bool IsOpen { get; set; }

    public bool IsVisible { get; set; }

    public int MaxPlayers
    {
        get { return maxPlayers; }
        set { maxPlayers = Math.Max(0, Math.Min(255, value)); }
    }

    internal bool Full
    {
        get { return maxPlayers > 0 && players.Count >= maxPlayers; }
    }

    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        PhotonNetwork.SetProperties(CustomProperties, propertiesToSet, expectedValues, changed =>
        {
            if (this == PhotonNetwork.room)
                PhotonNetwork.Send("OnPhotonCustomRoomPropertiesChanged", changed);
        });
    }

    internal RoomInfo Listed()
    {
        var listed = new Hashtable();
        foreach (var key in lobbyProperties.Where(CustomProperties.ContainsKey))
            listed[key] = CustomProperties[key];
        return new RoomInfo(Name, listed);
    }
}
