using System.Diagnostics;
using System.IO;
using FolderCompare.Models;

namespace FolderCompare.Services;

public class FolderScanService : IFolderScanService
{
    /// <summary>
    /// The exclusions are static and shared by every scan. Passing null resets them to defaults
    /// instead of storing null.
    /// </summary>
    private static ExclusionSettings _exclusions = new();

    public static void ApplyExclusions(ExclusionSettings settings) =>
        _exclusions = settings ?? new ExclusionSettings();

    public Task<List<FileEntry>> ScanAsync(
        string rootPath,
        IProgress<int> progress,
        CancellationToken cancellationToken = default)
    {
        return Task.Run(() => ScanInternal(rootPath, progress, cancellationToken));
    }

    private static List<FileEntry> ScanInternal(
        string rootPath, IProgress<int> progress, CancellationToken ct)
    {
        var root = new DirectoryInfo(rootPath);
        // A missing root throws, while inaccessible entries below it are silently skipped.
        if (!root.Exists)
            throw new DirectoryNotFoundException($"Folder not found: {rootPath}");

        var entries = new List<FileEntry>();
        int count   = 0;
        // Total size is unknown while enumerating, so the estimate grows ahead of the count,
        // keeping scan progress below 90 until the final jump to 100.
        int estimate = 2000;

        var opts = new EnumerationOptions
        {
            IgnoreInaccessible            = true,
            RecurseSubdirectories         = true,
            AttributesToSkip              = FileAttributes.ReparsePoint
        };

        // Reparse points such as junctions and symbolic links are skipped, which avoids cycles and
        // walking outside the tree.
        foreach (var entry in root.EnumerateFileSystemInfos("*", opts))
        {
            // Cancelling returns the entries gathered so far, not an empty list.
            if (ct.IsCancellationRequested)
                return entries;

            // ── Exclusion checks ─────────────────────────────────────
            // Compute the entry's position relative to rootPath so we can
            // check whether any path component is inside an excluded folder.
            string relativeForCheck = Path.GetRelativePath(rootPath, entry.FullName);

            // Skip this entry if any component of its relative path matches an exclusion rule,
            // so that e.g. excluding "temp" also skips every file and subfolder nested
            // anywhere inside any folder called "temp" at any depth.
            if (IsUnderExcludedFolder(rootPath, relativeForCheck))
                continue;

            // Modified is local time, so date comparisons assume both trees are read with the same
            // time zone settings.
            var fe = new FileEntry
            {
                Path         = entry.FullName,
                RelativePath = Path.GetRelativePath(rootPath, entry.FullName),
                Name         = entry.Name,
                Modified     = entry.LastWriteTime,
                IsFolder     = entry is DirectoryInfo
            };

            if (entry is FileInfo fi)
            {
                fe.SizeBytes = fi.Length;
                // Version is intentionally not read during the inventory pass.
                // CompareEngine fills Version for the pairs that need it
                // via FolderScanService.GetFileVersion.
                fe.Version = null;
            }
            // SizeBytes for folders is left as 0 during inventory —
            // it is computed lazily in CompareEngine via GetFolderSize(path).

            entries.Add(fe);
            count++;
            if (count > estimate) estimate = count + 1000;
            if (count % 500 == 0)
                progress.Report(Math.Min(90, (int)((double)count / estimate * 90)));
        }

        progress.Report(100);
        return entries;
    }

    /// <summary>
    /// Returns true when any component of <paramref name="relativePath"/>
    /// matches a folder-based exclusion rule. Walking every component means
    /// that a folder excluded at any depth causes all its children — files
    /// and subfolders alike — to be skipped without adding them to the list.
    ///
    /// Example: root = C:\Project, relativePath = "bin\Debug\app.exe"
    ///   Components visited: "bin" → IsExcluded("C:\Project\bin", "bin") → true
    ///   "Debug" and "app.exe" are never evaluated.
    ///
    /// Example: root = C:\Project, relativePath = "src\node_modules\pkg\index.js"
    ///   Components visited: "src" → not excluded
    ///                       "node_modules" → IsExcluded → true → skip entire subtree
    /// </summary>
    private static bool IsUnderExcludedFolder(string rootPath, string relativePath)
    {
        // With no folder rules, the per-component split is skipped for every entry.
        if (_exclusions.FolderExclusions.Count == 0)
            return false;

        // Walk each directory component from left to right.
        // We recombine progressively so IsExcluded sees the full accumulated path.
        string accumulated = rootPath;
        foreach (string component in relativePath.Split(
            [Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar],
            StringSplitOptions.RemoveEmptyEntries))
        {
            accumulated = Path.Combine(accumulated, component);
            // Each entry is checked against all of its ancestors, so an excluded folder's subtree
            // is filtered item by item and still enumerated.
            if (_exclusions.IsExcluded(accumulated, component))
                return true;
        }

        return false;
    }

    public static long GetFolderSize(string path)
    {
        try
        {
            var opts = new EnumerationOptions
            {
                IgnoreInaccessible    = true,
                RecurseSubdirectories = true,
                AttributesToSkip      = FileAttributes.ReparsePoint
            };
            return new DirectoryInfo(path)
                .EnumerateFiles("*", opts)
                .Sum(f => f.Length);
        }
        catch { return 0; }
    }

    /// <summary>
    /// Reads the file version from a file's version resource (e.g. PE header).
    /// Returns null when the file has no version info or cannot be opened.
    /// </summary>
    public static string? GetFileVersion(string path)
    {
        try
        {
            var info = FileVersionInfo.GetVersionInfo(path);
            // An empty version string is turned into null so callers need only one absence test.
            return string.IsNullOrEmpty(info.FileVersion) ? null : info.FileVersion;
        }
        catch
        {
            return null;
        }
    }
}
