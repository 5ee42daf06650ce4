/*
 * Enums for the network flow: which Photon connection is underway, the overall connection state,
 * and what a dialog reports.
 */
using UnityEngine;

public enum ConnectingOnPhotonStatus
{
    connectingPrivateRoom,
    connectingRandomRoom,
    openingSessinList
}

public enum ConnectionState
{
    Disconnected,
    Connecting,
    Connected,
    Disconnecting,
    InitializingApplication
}

public enum DialogStatus
{
    None,
    PlayerConncected,
    PlayerDisconnected,
    PlayerConnecting,
    ChatMessage,
}
