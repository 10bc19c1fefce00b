/*
 * Sums the lengths of every file under a folder, recursively, and keeps the total per path,
 * compared case-insensitively, until Clear is called. A missing folder or enumeration error gives
 * 0, which is cached like any other size; an empty path returns 0 uncached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FolderCompare.Models
{
    /// <summary>
    /// Caches folder sizes by full path to avoid rescanning for each comparison row.
    /// </summary>
    public static class FolderSizeCache
    {
        private static readonly Dictionary<string, long> _cache = new(StringComparer.OrdinalIgnoreCase);
        private static readonly object _lock = new();

        public static long Get(string path)
        {
            if (string.IsNullOrEmpty(path)) return 0;
            lock (_lock)
            {
                if (_cache.TryGetValue(path, out var cached))
                    return cached;
            }

            // The scan runs outside the lock, so other lookups are not held up; two callers
            // missing the same path may both scan, and the later write wins.
            var size = ComputeSize(path);
            lock (_lock) _cache[path] = size;
            return size;
        }

        public static void Clear()
        {
            lock (_lock) _cache.Clear();
        }

        private static long ComputeSize(string path)
        {
            try
            {
                // Skipping reparse points keeps linked folders out of the recursion, and
                // unreadable entries are passed over instead of aborting the sum.
                var options = new EnumerationOptions
                {
                    IgnoreInaccessible = true,
                    RecurseSubdirectories = true,
                    AttributesToSkip = FileAttributes.ReparsePoint
                };
                return new DirectoryInfo(path)
                    .EnumerateFiles("*", options)
                    .Sum(f => f.Length);
            }
            catch { return 0; }
        }
    }
}
