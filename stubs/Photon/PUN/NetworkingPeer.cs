// Stand-in for PUN's NetworkingPeer: here only the table of actors, the current room's players (the local player alone outside one).
using System.Collections.Generic;
using System.Linq;

internal class NetworkingPeer
{
    public Dictionary<int, PhotonPlayer> mActors
    {
        get { return PhotonNetwork.playerList.ToDictionary(p => p.ID); }
    }
}
