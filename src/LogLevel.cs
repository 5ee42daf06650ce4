using System;

/// <summary>
/// Flags, so a module config can enable any set of levels.
/// </summary>
[Flags]
public enum LogLevel
{
    Info = 1,
    Warning = 2,
    Error = 4,
    Exception = 8,
    Assert = 16,
    Todo = 32,
}
