/*
 * Checks how ExclusionSettings cleans its list through a save and load, how FolderScanService
 * drops excluded folders during a scan, and how IsExcluded matches plain names and backslash
 * fragments.
 */
using FolderCompare.Models;
using FolderCompare.Services;
using Xunit;

namespace FolderCompare.Tests;

public class ExclusionTests
{
    [Fact]
    public void SaveThenLoad_KeepsTrimmedDistinctNonBlankEntries()
    {
        // Trimming turns " bin " into bin, so BIN is a case-duplicate and is dropped, as are both
        // blank entries; the first spelling and the order are kept.
        var settings = new ExclusionSettings { FolderExclusions = [" bin ", "BIN", "", "  ", "obj"] };

        Assert.True(settings.Save());

        Assert.Equal(["bin", "obj"], ExclusionSettings.Load().FolderExclusions);
    }

    [Fact]
    public async Task Scan_SkipsExcludedFolderAtAnyDepth_WithAllItHolds()
    {
        using var t = new TempFolders();
        TempFolders.Write(t.Folder1, Path.Combine("bin", "deep", "a.txt"), "a");
        TempFolders.Write(t.Folder1, Path.Combine("keep", "bin", "b.txt"), "b");
        // binary only starts with bin, so it stays in the scan: names match whole, not by prefix.
        TempFolders.Write(t.Folder1, Path.Combine("keep", "binary", "c.txt"), "c");
        FolderScanService.ApplyExclusions(new ExclusionSettings { FolderExclusions = ["BIN"] });
        try
        {
            var entries = await new FolderScanService().ScanAsync(t.Folder1, new Progress<int>(_ => { }));

            Assert.Equal(
                new[] { "keep", Path.Combine("keep", "binary"), Path.Combine("keep", "binary", "c.txt") },
                entries.Select(e => e.RelativePath).Order());
        }
        finally
        {
            // The exclusions are static, so they are cleared even when an assert fails, keeping
            // later scans unfiltered.
            FolderScanService.ApplyExclusions(new ExclusionSettings());
        }
    }

    [Fact]
    public void IsExcluded_MatchesNamesExactly_AndBackslashEntriesAsPathFragments()
    {
        var settings = new ExclusionSettings { FolderExclusions = ["node_modules", @"src\gen\"] };

        Assert.True(settings.IsExcluded(@"C:\p\Node_Modules", "Node_Modules"));
        Assert.False(settings.IsExcluded(@"C:\p\node_modules_old", "node_modules_old"));
        Assert.True(settings.IsExcluded(@"C:\p\src\gen", "gen"));
        Assert.False(settings.IsExcluded(@"C:\p\lib\gen", "gen"));
    }
}
