// Stand-in for PUN's RoomInfo: a room's name and properties, as the lobby lists it.
using ExitGames.Client.Photon;

public class RoomInfo
{
    internal RoomInfo(string name, Hashtable properties)
    {
        Name = name;
        CustomProperties = properties;
    }

    public string Name { get; private set; }

    public Hashtable CustomProperties { get; private set; }
}
