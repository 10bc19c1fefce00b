/*
 * Log message severity; LogLevelToColorConverter gives Info and unknown values one shared colour.
 */
namespace FolderCompare.Models
{
    public enum LogLevel
    {
        Info,
        Success,
        Warning,
        Error
    }
}
