// Stand-in for PUN's ServerSettings asset: only the chat application id is read.
using UnityEngine;

public class ServerSettings : ScriptableObject
{
    public string ChatAppID;
}
