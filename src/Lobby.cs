/*
 * Ways to join or create a room, and lobby kinds that carry explicit byte values.
 */
using Photon;

internal enum JoinType
{
    CreateRoom,
    JoinRoom,
    JoinRandomRoom,
    JoinOrCreateRoom
}

public enum LobbyType : byte
{
    Default = 0,
    SqlLobby = 2,
    AsyncRandomLobby = 3
}
