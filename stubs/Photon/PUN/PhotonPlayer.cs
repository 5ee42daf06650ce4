// Stand-in for PUN's PhotonPlayer: an actor of a room, the local one or one a test added, with its properties.
using ExitGames.Client.Photon;

public class PhotonPlayer
{
    internal Room room;

    internal PhotonPlayer(bool isLocal, int id, string nickName)
    {
        IsLocal = isLocal;
        ID = id;
        NickName = nickName;
        CustomProperties = new Hashtable();
    }

    public int ID { get; internal set; }

    public string NickName { get; set; }

    public bool IsLocal { get; private set; }

    public bool IsMasterClient
    {
        get { return room != null && room.master == this; }
    }

    public Hashtable CustomProperties { get; private set; }

    public Hashtable AllProperties
    {
        get
        {
            var all = new Hashtable();
            PhotonNetwork.Merge(all, CustomProperties);
            all[(byte)255] = NickName;
            return all;
        }
    }

    /// <summary>
    /// webForward is ignored here, while in PUN it also passes the change on to the app's webhooks.
    /// </summary>
    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        PhotonNetwork.SetProperties(CustomProperties, propertiesToSet, expectedValues, changed =>
        {
            if (IsLocal || (room != null && room == PhotonNetwork.room))
                PhotonNetwork.Send("OnPhotonPlayerPropertiesChanged", new object[] { this, changed });
        });
    }

    public override string ToString()
    {
        return string.Format("#{0:00} '{1}'", ID, NickName);
    }
}
