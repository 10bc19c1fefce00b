/*
 * Computes SHA-256 hashes of files as hex strings and caches them per path and last-write time.
 */
using System.Collections.Concurrent;
using System.Security.Cryptography;

namespace FolderCompare.Services;

public class FileHashService : IFileHashService
{
    // key = $"{path}|{lastWriteTicks}"  —  value = hex SHA-256
    private readonly ConcurrentDictionary<string, string> _cache = new();

    public async Task<string> ComputeHashAsync(string filePath, CancellationToken ct = default)
    {
        var info = new FileInfo(filePath);
        // Including the write time in the key means an edited file misses the cache and is hashed
        // again; old entries stay until ClearCache.
        string key = $"{filePath}|{info.LastWriteTimeUtc.Ticks}";

        if (_cache.TryGetValue(key, out var cached))
            return cached;

        using var sha256 = SHA256.Create();
        // FileShare.Read lets other readers open the file while it is being hashed.
        await using var stream = new FileStream(
            filePath, FileMode.Open, FileAccess.Read, FileShare.Read,
            bufferSize: 4096, useAsync: true);

        string hex = Convert.ToHexString(await sha256.ComputeHashAsync(stream, ct));
        _cache[key] = hex;
        return hex;
    }

    public void ClearCache() => _cache.Clear();
}
