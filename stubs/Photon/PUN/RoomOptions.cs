// Stand-in for PUN's RoomOptions: how a new room starts.
using ExitGames.Client.Photon;

public class RoomOptions
{
    public bool IsVisible { get; set; } = true;
    public byte MaxPlayers { get; set; }
    public Hashtable CustomRoomProperties { get; set; }
    public string[] CustomRoomPropertiesForLobby { get; set; } = new string[0];
}
