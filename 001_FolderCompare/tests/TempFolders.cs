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

    private readonly string _root = Path.Combine(Path.GetTempPath(), "fc-" + Guid.NewGuid().ToString("N"));

    public string Folder1 => Path.Combine(_root, "one");
    public string Folder2 => Path.Combine(_root, "two");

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

    public void Dispose() => Directory.Delete(_root, recursive: true);
}
