/*
 * Holds one timestamped log message with a severity, plus display strings for the time and the
 * level.
 */
namespace FolderCompare.Models;

public class EventLogEntry
{
    /// <summary>
    /// Defaults to local time at construction.
    /// </summary>
    public DateTime Timestamp { get; set; } = DateTime.Now;
    public string FormattedTimestamp => Timestamp.ToString("HH:mm:ss.fff");

    public LogLevel Level { get; set; }

    /// <summary>
    /// Any level outside the four listed falls back to INFO.
    /// </summary>
    public string LevelLabel => Level switch
    {
        LogLevel.Info    => "INFO",
        LogLevel.Success => "OK",
        LogLevel.Warning => "WARN",
        LogLevel.Error   => "ERROR",
        _                => "INFO"
    };

    public string Message { get; set; } = string.Empty;

    public EventLogEntry() { }

    public EventLogEntry(LogLevel level, string message)
    {
        Level   = level;
        Message = message;
    }
}
