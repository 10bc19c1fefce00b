/*
 * Per-entry comparison outcome; the brush converters tell only Same apart from the rest.
 */
namespace FolderCompare.Models
{
    public enum CompareStatus
    {
        Same,
        Different,
        OnlyInFolder1,
        OnlyInFolder2
    }
}
