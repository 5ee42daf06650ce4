// Stand-in for Steamworks.NET: Steam is not running on this machine.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    public static uint AppID;

    public static bool Initialized { get; private set; }

    private void Awake()
    {
        Initialized = SteamAPI.Init();
    }

    private void Update()
    {
        if (Initialized)
        {
            SteamAPI.RunCallbacks();
        }
    }

    private void OnDestroy()
    {
        Initialized = false;
    }
}
