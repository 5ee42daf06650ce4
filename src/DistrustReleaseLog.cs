/*
 * Writes every log event to a timestamped text file in release builds. On awake, the singleton
 * sets Unity's stack-trace detail, enables all log levels, creates the file and subscribes
 * HandleLog to Logger.OnLogEvent. It then records version and revision numbers, can run dxdiag
 * into the log folder, and schedules a memory report every 10 seconds. Each event is mapped to a
 * Unity LogType, formatted with a chosen stack-trace source and flushed immediately. OnDestroy
 * unsubscribes and closes the file; LogRenamer reuses LogPath and Timestamp.
 */
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;


public class DistrustReleaseLog : SingletonComponent<DistrustReleaseLog>
{
    /// <summary>
    /// Selects the stack trace to write: the one carried by the event, a new StackTrace captured
    /// inside HandleLog, or both.
    /// </summary>
    private enum StackTraceSource
    {
        Native = 0,
        SelfMade = 1,
        Both = 2,
    }

    [SerializeField]
    private StackTraceSource stackTraceSource;

    /// <summary>
    /// Applied to Application.stackTraceLogType only outside the editor.
    /// </summary>
    [SerializeField]
    private StackTraceLogType stackTraceType = StackTraceLogType.Full;

    private TextWriter writer;
    public bool simpleFormat;
    /// <summary>
    /// Set once in AwakeSingleton. LogRenamer reads it, so both log files share the same suffix.
    /// </summary>
    private string timestamp;
    public string Timestamp
    {
        get
        {
            return timestamp;
        }
    }

    public string logRelPath;
    public string LogPath
    {
        get
        {
            // A relative logRelPath is resolved under Application.dataPath. File.CreateText does
            // not create directories, so this folder must already exist.
            return Path.Combine(Application.dataPath, logRelPath);
        }
    }

    protected override void AwakeSingleton()
    {
        if (!Application.isEditor)
        {
            Application.stackTraceLogType = stackTraceType;
        }

        // Underscores replace the separators so the timestamp can sit inside a file name. Second
        // resolution keeps two launches in different seconds from colliding.
        timestamp = DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss");
        // Casting -1 sets every bit of the LogLevels value, turning on every level that is
        // represented as a flag.
        Logs.Internal.Singleton<LogModuleConfigs.Global>.Instance.LogLevels = unchecked((LogLevel)(-1));
        string filePath = "ReleaseLog";
        filePath += "_" + Timestamp + ".txt";
        filePath = Path.Combine(LogPath, filePath);
        // CreateText overwrites any file with the same name. The writer must exist before the
        // subscription below, because HandleLog writes to it without a null check.
        writer = File.CreateText(filePath);
        Logger.OnLogEvent += new Logger.OnLogEventDelegate(HandleLog);
        LogModule<LogModuleConfigs.Global>.i("ReleaseLog on object: " + gameObject.name);
        LogModule<LogModuleConfigs.Global>.i("StackTrace type: {0}. StackTrace source: {1}.",
            Application.stackTraceLogType, stackTraceSource);
        Balance.WorldGenerationSettings.EditorSettings settings = B.worldGeneration.Editor;
        LogModule<LogModuleConfigs.Global>.i("Game Version {0}.{1}.{2}", settings.versionMajor, settings.versionFeature, settings.versionBugfix);
        LogModule<LogModuleConfigs.Global>.i("SVN revision {0}", B.gameSettings.revision.svnRevision);
        LogModule<LogModuleConfigs.Global>.i("Git revision {0}", B.gameSettings.revision.gitRevision);

        // An empty string from DevConsoleUI.Cmd counts as success; any other text is logged as an
        // error.
        if (!B.worldGeneration.Editor.dxDiagOff)
        {
            string error = DevConsoleUI.Cmd("dxdiag /dontskip /whql:off /t " + Path.Combine(LogPath, "DxDiag.txt"));
            if (error != string.Empty)
            {
                LogModule<LogModuleConfigs.Global>.e(error);
            }
        }

        // InvokeRepeating finds the method by its name string, so renaming MemoryReport stops the
        // reports without any compile error. The first call runs immediately, then every 10
        // seconds.
        InvokeRepeating("MemoryReport", 0f, 10f);
    }

    /// <summary>
    /// Divides bytes by 1024 twice, so 1048576 becomes "1Mib" and 1572864 becomes "1.5Mib".
    /// </summary>
    private string ToMb(uint value)
    {
        return ((float)value / 1024f / 1024f).ToString() + "Mib";
    }

    private void MemoryReport()
    {
        LogModule<LogModuleConfigs.Global>.i("Memory: total: {0} mh: {1} mhu: {2} res: {3} ", ToMb(UnityEngine.Profiler.GetTotalAllocatedMemory()),
            ToMb(UnityEngine.Profiler.GetMonoHeapSize()),
            ToMb(UnityEngine.Profiler.GetMonoUsedSize()),
            ToMb(UnityEngine.Profiler.GetTotalReservedMemory()));
    }

    /// <summary>
    /// Error and Exception map to Unity types of the same name, Warning and Assert both map to
    /// Warning, and every other level stays Log.
    /// </summary>
    private void HandleLog(ref LogEvent logEvent)
    {
        UnityEngine.LogType logTypt = UnityEngine.LogType.Log;

        switch (logEvent.logLevel)
        {
            case LogLevel.Error:
                logTypt = UnityEngine.LogType.Error;
                break;
            case LogLevel.Exception:
                logTypt = UnityEngine.LogType.Exception;
                break;
            case LogLevel.Warning:
            case LogLevel.Assert:
                logTypt = UnityEngine.LogType.Warning;
                break;
        }


        HandleLog(logEvent.message, logEvent.stackTrace, logTypt);
    }

    /// <summary>
    /// A self-made trace is captured here, so it also includes the logging frames leading into this
    /// method.
    /// </summary>
    private void HandleLog(string logString, string stackTrace, UnityEngine.LogType type)
    {
        switch (stackTraceSource)
        {
            case StackTraceSource.SelfMade:
                stackTrace = "SELFMADE: " + new StackTrace().ToString();
                break;
            case StackTraceSource.Native:
                stackTrace = "NATIVE: " + stackTrace;
                break;
            case StackTraceSource.Both:
                stackTrace = string.Format("NATIVE: {0}{1}SELFMADE: {2}",
                    stackTrace, Environment.NewLine, new StackTrace().ToString());
                break;
        }

        // The simple format writes a timestamp and drops stack traces for Log and Warning entries.
        // The full format has no timestamp but always writes the stack trace.
        if (simpleFormat)
        {
            if (type == UnityEngine.LogType.Log || type == UnityEngine.LogType.Warning)
            {
                stackTrace = string.Empty;
            }
            else
            {
                stackTrace = "STACKTRACE: " + stackTrace + Environment.NewLine;
            }

            writer.WriteLine(string.Format("TYPE: {0}{4}TIME: {2}{4}MESSAGE: {1}{4}{3}", type.ToString(), logString,
                DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.ff"), stackTrace, Environment.NewLine));
        }
        else
        {
            writer.WriteLine(string.Format("TYPE: {0}{3}MESSAGE: {1}{4}STACKTRACE: {2}{5}", type.ToString(), logString,
                stackTrace, Environment.NewLine, Environment.NewLine, Environment.NewLine));
        }

        // Flushing after every entry keeps the file complete up to the last event even if the
        // process ends abruptly.
        writer.Flush();
    }

    private void OnDestroy()
    {
        // A new delegate built from the same target and method compares equal, so this removes the
        // handler added in AwakeSingleton.
        Logger.OnLogEvent -= new Logger.OnLogEventDelegate(HandleLog);
        if (writer != null)
        {
            writer.Close();
        }
    }
}
