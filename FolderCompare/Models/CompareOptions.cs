/*
 * Holds which attributes are compared for file pairs and which for folder pairs.
 */
namespace FolderCompare.Models;

public class CompareOptions
{
    public bool CompareFileSize { get; set; }
    public bool CompareFileDate { get; set; }
    public bool CompareFileVersion { get; set; }
    public bool CompareFileContent { get; set; }

    public bool CompareFolderSize { get; set; }
    public bool CompareFolderDate { get; set; }

    /// <summary>
    /// True when any of the six comparison flags is set.
    /// </summary>
    public bool IsAnySelected =>
        CompareFileSize || CompareFileDate || CompareFileVersion || CompareFileContent ||
        CompareFolderSize || CompareFolderDate;
}
