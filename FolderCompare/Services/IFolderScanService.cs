using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using FolderCompare.Models;

namespace FolderCompare.Services
{
    /// <summary>
    /// A progress value is reported while scanning runs, and the token allows a long scan to be
    /// cancelled before it finishes.
    /// </summary>
    public interface IFolderScanService
    {
        /// <summary>
        /// Enumerates the files and sub-folders under <paramref name="rootPath"/> and
        /// returns them as a list of <see cref="FileEntry"/>.
        /// </summary>
        /// <param name="rootPath">Absolute path to the root folder.</param>
        /// <param name="progress">Progress reporter.</param>
        /// <param name="cancellationToken">Cancellation support.</param>
        Task<List<FileEntry>> ScanAsync(
            string rootPath,
            IProgress<int> progress,
            CancellationToken cancellationToken = default);
    }
}
