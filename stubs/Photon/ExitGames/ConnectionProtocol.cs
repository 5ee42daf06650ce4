// Stand-in for Photon's ConnectionProtocol and DebugLevel enums.
namespace ExitGames.Client.Photon
{
    public enum ConnectionProtocol : byte
    {
        Udp = 0,
        Tcp = 1
    }

    public enum DebugLevel : byte
    {
        ERROR = 1,
        WARNING = 2
    }
}
