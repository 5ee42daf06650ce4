using System;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// Developer console. Cmd runs a system shell command.
/// </summary>
public class DevConsoleUI : MonoBehaviour
{
    /// <summary>
    /// Runs command in the Windows command shell and waits for it; returns what it wrote to its
    /// error output, or why it could not run, and an empty string on success.
    /// </summary>
    public static string Cmd(string command)
    {
        ProcessStartInfo startInfo = new ProcessStartInfo("cmd.exe", "/c " + command)
        {
            UseShellExecute = false,
            CreateNoWindow = true,
            RedirectStandardError = true,
        };
        try
        {
            using (Process process = Process.Start(startInfo))
            {
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                return error;
            }
        }
        catch (Exception e)
        {
            return e.Message;
        }
    }
}
