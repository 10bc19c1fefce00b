using FolderCompare.Models;
using FolderCompare.Services;
using Xunit;

// FolderScanService's exclusions and FolderSizeCache are static, so tests must not run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FolderCompare.Tests;

/// <summary>
/// Two fresh roots under the temp directory, removed when the test ends.
/// </summary>
public sealed class TempFolders : IDisposable
{
    public static readonly DateTime Time = new(2024, 1, 2, 3, 4, 5);

    public string Root { get; } = Path.Combine(Path.GetTempPath(), "fc-" + Guid.NewGuid().ToString("N"));

    public string Folder1 => Path.Combine(Root, "one");
    public string Folder2 => Path.Combine(Root, "two");

    public TempFolders()
    {
        Directory.CreateDirectory(Folder1);
        Directory.CreateDirectory(Folder2);
    }

    public static void Write(string root, string relativePath, string content, DateTime? time = null)
    {
        var path = Path.Combine(root, relativePath);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, content);
        File.SetLastWriteTime(path, time ?? Time);
    }

    /// <summary>Scans both roots and compares them as MainViewModel does.</summary>
    public async Task<List<CompareResult>> CompareAsync(CompareOptions options, CompareEngine? engine = null)
    {
        var scanner = new FolderScanService();
        var noProgress = new Progress<int>(_ => { });
        var entries1 = await scanner.ScanAsync(Folder1, noProgress);
        var entries2 = await scanner.ScanAsync(Folder2, noProgress);
        engine ??= new CompareEngine(new FileHashService());
        return await engine.CompareAsync(entries1, entries2, options, noProgress);
    }

    public void Dispose() => Directory.Delete(Root, recursive: true);
}
