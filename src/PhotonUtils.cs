/// <summary>
/// Extension methods that read and write single custom properties on Photon players and rooms. The
/// setters wrap one name/value pair in a Photon Hashtable for SetCustomProperties. The getters
/// return a default for an absent key, and otherwise cast the stored object to T, which throws
/// InvalidCastException when the stored type differs.
/// </summary>
public static class PhotonUtils
{
    public static void SetProperty<T> (this PhotonPlayer player, string name, T data)
    {
        player.SetCustomProperties (new ExitGames.Client.Photon.Hashtable () {
            { name, data }
        });
    }

    public static T GetProperty<T> (this PhotonPlayer player, string name)
    {
        ExitGames.Client.Photon.Hashtable properties = player.AllProperties;

        if (!properties.ContainsKey (name))
            return default (T);

        return (T)properties [name];
    }

    public static void SetProperty<T> (this Room room, string name, T data)
    {
        room.SetCustomProperties (new ExitGames.Client.Photon.Hashtable () {
            { name, data }
        });
    }

    public static T GetProperty<T> (this Room room, string name, T defaultValue = default (T))
    {
        ExitGames.Client.Photon.Hashtable properties = room.CustomProperties;

        // A missing key gives defaultValue, default(T) when none is given.
        if (!properties.ContainsKey (name))
            return defaultValue;

        return (T)properties [name];
    }
}
