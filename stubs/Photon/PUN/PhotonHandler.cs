// Stand-in for PUN's PhotonHandler: the hidden object whose frames deliver what the "server" sends back.
using ExitGames.Client.Photon.Chat;
using UnityEngine;

internal class PhotonHandler : MonoBehaviour
{
    void Update()
    {
        PhotonNetwork.Service();
    }

    void OnDestroy()
    {
        PhotonNetwork.Reset();
        ChatClient.Reset();
    }
}
