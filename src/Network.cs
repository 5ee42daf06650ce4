/// <summary>
/// A Photon view serialization hook, the kinds of server to connect to, and the authentication
/// modes.
/// </summary>
public interface IPunObservable
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

public enum ServerConnection
{
    MasterServer,
    GameServer,
    NameServer
}

public enum AuthModeOption
{
    Auth,
    AuthOnce,
    AuthOnceWss
}
