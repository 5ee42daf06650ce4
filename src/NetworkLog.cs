/*
 * Logs a formatted message with the Photon time. Enabled only decides whether the game's time
 * since start is added or reported as 0.
 */
using UnityEngine;
using Photon;

using Balance;

public class NetworkLog {
    public static bool Enabled = false;
    public static void NetLog(string format, params object[] args) {
        string message = string.Format (format, args);
        double timeSinceStart = (R.game == null  || !Enabled) ? 0 :  R.game.env.TimeSinceStartInSec;
        LogModule<LogModuleConfigs.Global>.i(message + " photonTime {0}, timeSinceStart {1}", PhotonNetwork.time, timeSinceStart);
    }
}
