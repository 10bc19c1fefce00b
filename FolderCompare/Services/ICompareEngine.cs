/*
 * Contract for comparing two scanned entry lists under given options into result rows,
 * asynchronously, with integer progress reports and optional cancellation.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using FolderCompare.Models;

namespace FolderCompare.Services
{
    public interface ICompareEngine
    {
        Task<List<CompareResult>> CompareAsync(
            IEnumerable<FileEntry> entries1,
            IEnumerable<FileEntry> entries2,
            CompareOptions options,
            IProgress<int> progress,
            CancellationToken ct = default);
    }
}
