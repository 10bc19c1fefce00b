/*
 * Checks how CompareEngine marks pairs from two scanned trees under each compare option. MakeTrees
 * builds a fresh pair of trees for each test, with one kind of difference per file. Compare scans
 * both trees through TempFolders and turns the results into a path-to-status map. Each test
 * asserts the whole map, so it checks both the statuses and which pairs appear at all. One test
 * drives the engine directly with a cancelled token, and another reuses one engine across two
 * compares to check its hash cache.
 */
using FolderCompare.Models;
using FolderCompare.Services;
using Xunit;

namespace FolderCompare.Tests;

public class CompareTests
{
    /// <summary>
    /// Built with Path.Combine so the separator matches the relative paths the scanner reports on
    /// the running platform.
    /// </summary>
    private static readonly string Inner = Path.Combine("sub", "inner.txt");

    /// <summary>
    /// One pair per kind of difference: equal, size, date, content only, one-sided, a subfolder.
    /// </summary>
    private static TempFolders MakeTrees()
    {
        var t = new TempFolders();
        foreach (var root in new[] { t.Folder1, t.Folder2 })
        {
            TempFolders.Write(root, "same.txt", "abc");
            TempFolders.Write(root, Inner, "inner");
            // Writing inner.txt changes the folder's write time, so both sub folders are reset to
            // the same time afterwards; otherwise the folder date check could see them as
            // different.
            Directory.SetLastWriteTime(Path.Combine(root, "sub"), TempFolders.Time);
        }
        TempFolders.Write(t.Folder1, "size.txt", "abc");
        // Contents differ by one byte in length, 3 against 4, so the size check catches this pair.
        TempFolders.Write(t.Folder2, "size.txt", "abcd");
        TempFolders.Write(t.Folder1, "date.txt", "abc");
        // Same bytes but one hour later, so only the date check tells these apart.
        TempFolders.Write(t.Folder2, "date.txt", "abc", TempFolders.Time.AddHours(1));
        TempFolders.Write(t.Folder1, "content.txt", "abc");
        // Same length and write time but different bytes, so only the content check catches this
        // pair.
        TempFolders.Write(t.Folder2, "content.txt", "xyz");
        TempFolders.Write(t.Folder1, "only1.txt", "1");
        TempFolders.Write(t.Folder2, "only2.txt", "2");
        return t;
    }

    /// <summary>
    /// ToDictionary throws on a repeated relative path, so a duplicate result fails the test
    /// instead of being hidden.
    /// </summary>
    private static async Task<Dictionary<string, CompareStatus>> Compare(
        TempFolders t, CompareOptions options, CompareEngine? engine = null) =>
        (await t.CompareAsync(options, engine)).ToDictionary(r => r.RelativePath, r => r.Status);

    [Fact]
    public async Task NoOption_PairsByRelativePath()
    {
        using var t = MakeTrees();
        var results = await Compare(t, new CompareOptions());

        // With no option set, every two-sided pair is Same whatever its size, date or content;
        // only whether an entry exists on each side is judged.
        Assert.Equal(new Dictionary<string, CompareStatus>
        {
            ["content.txt"] = CompareStatus.Same,
            ["date.txt"] = CompareStatus.Same,
            ["only1.txt"] = CompareStatus.OnlyInFolder1,
            ["only2.txt"] = CompareStatus.OnlyInFolder2,
            ["same.txt"] = CompareStatus.Same,
            ["size.txt"] = CompareStatus.Same,
            ["sub"] = CompareStatus.Same,
            [Inner] = CompareStatus.Same,
        }, results);
    }

    [Fact]
    public async Task FileChecks_MarkEachDifference_AndLeaveOutOneSidedPairsAndFolders()
    {
        using var t = MakeTrees();
        var results = await Compare(t, new CompareOptions
        {
            CompareFileSize = true, CompareFileDate = true, CompareFileContent = true
        });

        // The expected map has no one-sided files and no sub folder, so with file checks on those
        // pairs are left out rather than marked.
        Assert.Equal(new Dictionary<string, CompareStatus>
        {
            ["content.txt"] = CompareStatus.Different,
            ["date.txt"] = CompareStatus.Different,
            ["same.txt"] = CompareStatus.Same,
            ["size.txt"] = CompareStatus.Different,
            [Inner] = CompareStatus.Same,
        }, results);
    }

    [Fact]
    public async Task FolderOption_LeavesFilesOut()
    {
        using var t = MakeTrees();
        var results = await Compare(t, new CompareOptions { CompareFolderDate = true });

        Assert.Equal(new Dictionary<string, CompareStatus> { ["sub"] = CompareStatus.Same }, results);
    }

    [Fact]
    public async Task VersionOption_LeavesOutPairsWithoutVersion()
    {
        using var t = MakeTrees();
        // An assembly carries a file version; the text files carry none.
        var dll = typeof(CompareTests).Assembly.Location;
        // Both copies are byte-identical, so their versions match; the text files carry no version
        // and are expected to be absent.
        File.Copy(dll, Path.Combine(t.Folder1, "lib.dll"));
        File.Copy(dll, Path.Combine(t.Folder2, "lib.dll"));

        var results = await Compare(t, new CompareOptions { CompareFileVersion = true });

        Assert.Equal(new Dictionary<string, CompareStatus> { ["lib.dll"] = CompareStatus.Same }, results);
    }

    [Fact]
    public async Task CancelledToken_GivesEmptyList()
    {
        using var t = MakeTrees();
        var noProgress = new Progress<int>(_ => { });
        var entries = await new FolderScanService().ScanAsync(t.Folder1, noProgress);

        // The token is cancelled before the call, and the engine is expected to return an empty
        // list rather than throw.
        var results = await new CompareEngine(new FileHashService())
            .CompareAsync(entries, entries, new CompareOptions(), noProgress, new CancellationToken(true));

        Assert.Empty(results);
    }

    [Fact]
    public async Task RewrittenFile_WithNewWriteTime_IsHashedAgain()
    {
        using var t = MakeTrees();
        // One engine for both runs, as the app's singleton keeps its hash cache between compares.
        var engine = new CompareEngine(new FileHashService());
        var options = new CompareOptions { CompareFileContent = true };
        Assert.Equal(CompareStatus.Same, (await Compare(t, options, engine))["same.txt"]);

        // Same length as before but a later write time; if the hash cached from the first run were
        // reused, the status would stay Same.
        TempFolders.Write(t.Folder2, "same.txt", "abd", TempFolders.Time.AddMinutes(1));

        Assert.Equal(CompareStatus.Different, (await Compare(t, options, engine))["same.txt"]);
    }
}
