/*
 * Contract for computing a file's hash string asynchronously and cancellably, plus a ClearCache
 * call.
 */
using System.Threading;
using System.Threading.Tasks;

namespace FolderCompare.Services
{
    public interface IFileHashService
    {
        Task<string> ComputeHashAsync(string filePath, CancellationToken ct = default);
        void ClearCache();
    }
}
