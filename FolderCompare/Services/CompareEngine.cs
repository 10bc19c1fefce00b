/*
 * Pairs the entries of two folder scans by relative path, gives each pair a status and returns the
 * results sorted by path. CompareAsync walks the union of both sides' paths and filters them by
 * the selected options. It passes pairs present on both sides to DetermineStatusAsync, which
 * checks the selected attributes and may hash file contents through the injected hasher.
 */
using FolderCompare.Models;

namespace FolderCompare.Services;

public class CompareEngine(IFileHashService hasher) : ICompareEngine
{
    private readonly IFileHashService _hasher = hasher;

    public async Task<List<CompareResult>> CompareAsync(
        IEnumerable<FileEntry> entries1,
        IEnumerable<FileEntry> entries2,
        CompareOptions options,
        IProgress<int> progress,
        CancellationToken ct = default)
    {
        // Key by RelativePath only — OrdinalIgnoreCase handles case-insensitive matching.
        var dict1 = entries1.ToDictionary(e => e.RelativePath, StringComparer.OrdinalIgnoreCase);
        // Two entries on one side whose relative paths differ only in case would collide under
        // this comparer and make ToDictionary throw.
        var dict2 = entries2.ToDictionary(e => e.RelativePath, StringComparer.OrdinalIgnoreCase);

        var allPaths = dict1.Keys.Union(dict2.Keys, StringComparer.OrdinalIgnoreCase).ToList();
        var rawResults = new List<CompareResult>(allPaths.Count);

        bool hasFileOptions = options.CompareFileSize || options.CompareFileDate ||
                              options.CompareFileVersion || options.CompareFileContent;
        bool hasFolderOptions = options.CompareFolderSize || options.CompareFolderDate;
        bool anySelected = hasFileOptions | hasFolderOptions;

        int total = allPaths.Count;
        int processed = 0;

        foreach (string key in allPaths)
        {
            if (ct.IsCancellationRequested)
                return [];

            var e1 = dict1.GetValueOrDefault(key);
            var e2 = dict2.GetValueOrDefault(key);

            // The type comes from the Folder 1 entry when present, else from the Folder 2 entry.
            bool isFolder = (e1?.IsFolder ?? e2?.IsFolder) == true;

            // When nothing is selected, no filtering happens: one-sided paths become OnlyInFolder
            // results, and two-sided pairs come out Same because DetermineStatusAsync then checks
            // nothing.
            if (anySelected)
            {
                // only pairs present on both sides are compared
                if (e1 == null || e2 == null) { processed++; continue; }

                // type matches neither compared type → out of scope
                if (isFolder && hasFileOptions && !hasFolderOptions) { processed++; continue; }
                // For example, with only file options selected, a folder pair is left out of the
                // results entirely rather than marked Same or Different.
                if (!isFolder && hasFolderOptions && !hasFileOptions) { processed++; continue; }

                // FileVersion is loaded lazily — only for pairs that reached this point.
                // Mismatched types and unselected-option pairs never pay the I/O cost.
                if (options.CompareFileVersion && !isFolder)
                {
                    string va = FolderScanService.GetFileVersion(e1.Path) ?? "";
                    string vb = FolderScanService.GetFileVersion(e2.Path) ?? "";
                    // A pair where neither file carries a version is dropped from the results
                    // rather than compared.
                    if (string.IsNullOrEmpty(va) && string.IsNullOrEmpty(vb))
                    { processed++; continue; }
                    e1.Version = va;
                    e2.Version = vb;
                }
            }

            CompareStatus status;
            if (e1 == null)
                status = CompareStatus.OnlyInFolder2;
            else if (e2 == null)
                status = CompareStatus.OnlyInFolder1;
            else
                status = await DetermineStatusAsync(e1, e2, options, ct);

            rawResults.Add(new CompareResult { Folder1Entry = e1, Folder2Entry = e2, Status = status });

            processed++;
            // With 250 paths and none skipped, reports go out at 100, 200 and 250, giving 40, 80
            // and 100 percent; skipped pairs advance the count but never report.
            if (processed % 100 == 0 || processed == total)
            {
                progress.Report((int)((double)processed / total * 100));
                await Task.Yield();
            }
        }

        // A skipped last path bypasses the report above, so completion is reported here too.
        if (total > 0) progress.Report(100);

        return rawResults.OrderBy(r => r.RelativePath, StringComparer.OrdinalIgnoreCase).ToList();
    }

    // ── Comparison logic ─────────────────────────────────────────────────

    private async Task<CompareStatus> DetermineStatusAsync(
        FileEntry e1, FileEntry e2,
        CompareOptions opts, CancellationToken ct)
    {
        // Checks run cheapest first and the first mismatch returns Different, so Same means every
        // selected check passed.
        if (!e1.IsFolder)
        {
            if (opts.CompareFileSize && e1.SizeBytes != e2.SizeBytes)
                return CompareStatus.Different;
            if (opts.CompareFileDate && e1.Modified != e2.Modified)
                return CompareStatus.Different;
            if (opts.CompareFileVersion)
            {
                // Versions compare case-insensitively, and a missing version counts as an empty
                // string.
                string a = e1.Version ?? "", b = e2.Version ?? "";
                if (!string.Equals(a, b, StringComparison.OrdinalIgnoreCase))
                    return CompareStatus.Different;
            }
            if (opts.CompareFileContent)
            {
                // Lengths are compared before hashing, so files of different size are never read.
                if (e1.SizeBytes != e2.SizeBytes)
                    return CompareStatus.Different;
                string h1 = await _hasher.ComputeHashAsync(e1.Path, ct);
                string h2 = await _hasher.ComputeHashAsync(e2.Path, ct);
                if (!string.Equals(h1, h2, StringComparison.Ordinal))
                    return CompareStatus.Different;
            }
        }
        else
        {
            if (opts.CompareFolderSize)
            {
                // The scan sets SizeBytes only for files, so folder sizes here normally come from
                // a recursive walk via GetFolderSize.
                long s1 = e1.SizeBytes > 0 ? e1.SizeBytes : FolderScanService.GetFolderSize(e1.Path);
                long s2 = e2.SizeBytes > 0 ? e2.SizeBytes : FolderScanService.GetFolderSize(e2.Path);
                if (s1 != s2)
                    return CompareStatus.Different;
            }
            if (opts.CompareFolderDate && e1.Modified != e2.Modified)
                return CompareStatus.Different;
        }

        return CompareStatus.Same;
    }
}
