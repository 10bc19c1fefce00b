namespace FolderCompare.Models;

/// <summary>
/// Represents a single paired entry of the comparison: the entry from each
/// folder (either may be missing) and the resulting status.
/// </summary>
public class CompareResult
{
    public FileEntry? Folder1Entry { get; set; }
    public FileEntry? Folder2Entry { get; set; }
    public CompareStatus Status { get; set; }

    // ── Tree structure ───────────────────────────────────────────────────

    /// <summary>
    /// Child nodes when this result represents a folder.
    /// </summary>
    public List<CompareResult> Children { get; set; } = [];

    /// <summary>
    /// Whether the node is shown expanded. Defaults to true.
    /// </summary>
    public bool IsExpanded { get; set; } = true;

    /// <summary>Convenience accessor — delegates to whichever side is non-null.</summary>
    public bool IsFolder =>
        Folder1Entry?.IsFolder ?? Folder2Entry?.IsFolder ?? false;

    // ── Grid display properties ──────────────────────────────────────────

    public string RelativePath =>
        Folder1Entry?.RelativePath
        ?? Folder2Entry?.RelativePath
        ?? string.Empty;

    public string Folder1Path => Folder1Entry?.Path ?? string.Empty;
    /// <summary>
    /// Folder sizes come from a separate cache rather than SizeBytes, which stays 0 for folders
    /// after scanning.
    /// </summary>
    public long? Folder1Size  =>
        Status == CompareStatus.OnlyInFolder2 ? null :
        Folder1Entry is not null
            ? (Folder1Entry.IsFolder ? FolderSizeCache.Get(Folder1Entry.Path) : Folder1Entry.SizeBytes)
            : null;
    public DateTime? Folder1Date  => Folder1Entry?.Modified;
    public string Folder1Version  => Folder1Entry?.Version ?? string.Empty;

    public string Folder2Path => Folder2Entry?.Path ?? string.Empty;
    public long? Folder2Size  =>
        Status == CompareStatus.OnlyInFolder1 ? null :
        Folder2Entry is not null
            ? (Folder2Entry.IsFolder ? FolderSizeCache.Get(Folder2Entry.Path) : Folder2Entry.SizeBytes)
            : null;
    public DateTime? Folder2Date  => Folder2Entry?.Modified;
    public string Folder2Version  => Folder2Entry?.Version ?? string.Empty;

    /// <summary>
    /// Both one-sided statuses export as Diff, so the label alone cannot tell which side is
    /// missing.
    /// </summary>
    public string ResultLabel => Status switch
    {
        CompareStatus.Same         => "Same",
        CompareStatus.Different    => "Diff",
        CompareStatus.OnlyInFolder1 => "Diff",
        CompareStatus.OnlyInFolder2 => "Diff",
        _                          => string.Empty
    };
}
