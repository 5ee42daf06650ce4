/*
 * Quits on Awake when Steamworks reports the app must be relaunched through Steam for the
 * configured AppId.
 */
using UnityEngine;
using Steamworks;

public class SteamRestarter : MonoBehaviour {
    public uint AppId;

    private void Awake()
    {
        if (SteamAPI.RestartAppIfNecessary(new AppId_t(AppId)))
        {
            Application.Quit();
            return;
        }
    }
}
