// Stand-in for the engine's Application: folders set by the start, Quit ends the frame loop, log messages.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        internal static string dataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
        internal static string persistentFolder = Path.Combine(Path.GetTempPath(), "game-persistent");

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static string dataPath
        {
            get { return dataFolder; }
        }

        /// <summary>
        /// A fixed folder under the system temp path, created on each read, unlike the engine's
        /// per-product folder.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(persistentFolder);
                return persistentFolder;
            }
        }

        public static string temporaryCachePath
        {
            get
            {
                var path = Path.Combine(persistentFolder, "cache");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static string version { get; set; } = "1.0";

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        /// <summary>
        /// Always English, unlike the engine, which reports the operating system's language.
        /// </summary>
        public static SystemLanguage systemLanguage
        {
            get { return SystemLanguage.English; }
        }

        public static StackTraceLogType stackTraceLogType { get; set; } = StackTraceLogType.ScriptOnly;

        public static string lastOpenedUrl { get; private set; }

        /// <summary>
        /// Only records the address; the engine instead opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            lastOpenedUrl = url;
        }

        public static void Quit()
        {
            Headless.quitRequested = true;
        }

        internal static void Report(string condition, string stackTrace, LogType type)
        {
            if (logMessageReceived == null)
                return;
            foreach (LogCallback callback in logMessageReceived.GetInvocationList())
            {
                try
                {
                    callback(condition, stackTrace, type);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("Exception in a log callback: " + e.Message);
                }
            }
        }

        internal static void ClearLogCallbacks()
        {
            logMessageReceived = null;
        }
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public enum StackTraceLogType
    {
        None,
        ScriptOnly,
        Full
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public enum SystemLanguage
    {
        English = 10,
        Russian = 30,
        Unknown = 43
    }
}
