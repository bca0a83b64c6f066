namespace Obrovio;

/// <summary>
/// Log levels from the fewest messages to the most: a message is written when its level is at most
/// the logger's level.
/// </summary>
public enum XLoggerLevel
{
    Error,
    Warning,
    Info,
    Debug,
    Verbose,
}
