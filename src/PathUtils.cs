/*
 * Builds paths relative to the folder above Application.dataPath. For example, GetPath("Logs")
 * returns dataPath + "/../Logs".
 */
using UnityEngine;

public class PathUtils
{
    public static string GetPath(string path)
    {
        return Application.dataPath + "/../" + path;
    }

    public static string GetRootPath()
    {
        return Application.dataPath + "/../";
    }
}
