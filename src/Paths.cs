/*
 * Exposes Unity's persistent data and temporary cache paths, copied into statics on first access.
 * It also reports free disk space through the Windows kernel32 GetDiskFreeSpaceEx function.
 */
using UnityEngine;

using System.Runtime.InteropServices;

public class Paths
{
    static bool inited = false;
    static string privateDataPath_;
    public static string privateDataPath { get { Init(); return privateDataPath_; } }

    static string privateCachePath_;
    public static string privateCachePath { get { Init(); return privateCachePath_; } }

    [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
    static extern bool GetDiskFreeSpaceEx(string lpDirectoryName, out ulong lpFreeBytesAvailable, out ulong lpTotalNumberOfBytes, out ulong lpTotalNumberOfFreeBytes);

    /// <summary>
    /// Returns 0 for a null or empty path. Otherwise, it returns the total free bytes of the
    /// volume, not freeBytesAvailable, which is the free space available to the calling user.
    /// </summary>
    public static long GetFreeSpace(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return 0;
        }
        ulong freeBytesAvailable;
        ulong totalNumberOfBytes;
        ulong totalNumberOfFreeBytes;

        GetDiskFreeSpaceEx(path, out freeBytesAvailable, out totalNumberOfBytes, out totalNumberOfFreeBytes);

        return (long)totalNumberOfFreeBytes;
    }

    /// <summary>
    /// The flag is set before the paths are read, so a second call returns at once.
    /// </summary>
    static void Init()
    {
        if (inited)
        {
            return;
        }

        inited = true;

        privateDataPath_ = UnityEngine.Application.persistentDataPath;
        privateCachePath_ = UnityEngine.Application.temporaryCachePath;
    }
}
