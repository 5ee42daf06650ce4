/*
 * On application quit, copies the player log from Application.dataPath into DistrustReleaseLog's
 * folder, named with that logger's timestamp.
 */
using System.IO;
using UnityEngine;

public class LogRenamer : SingletonComponent<LogRenamer>
{
    protected override void AwakeSingleton()
    {
    }

    private string OldName
    {
        get
        {
            return Path.Combine(Application.dataPath, "output_log.txt");
        }
    }

    private string NewName
    {
        get
        {
            return Path.Combine(SingletonComponent<DistrustReleaseLog>.Instance.LogPath,
                "output_log_" + SingletonComponent<DistrustReleaseLog>.Instance.Timestamp + ".txt");
        }
    }

    private void OnApplicationQuit()
    {
        if (File.Exists(OldName))
        {
            // File.Copy here does not overwrite, so it throws if the destination exists. NewName
            // needs a live DistrustReleaseLog instance.
            File.Copy(OldName, NewName);
        }
    }
}
