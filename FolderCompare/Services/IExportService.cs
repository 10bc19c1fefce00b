using System.Collections.Generic;
using System.Threading.Tasks;
using FolderCompare.Models;

namespace FolderCompare.Services
{
    /// <summary>
    /// Both methods take any sequence of results, and the path is where the file is written.
    /// </summary>
    public interface IExportService
    {
        /// <summary>
        /// Exports compare results as an Excel (.xlsx) file.
        /// </summary>
        Task ExportToExcelAsync(IEnumerable<CompareResult> results, string filePath);

        /// <summary>
        /// Exports compare results as a CSV file.
        /// </summary>
        Task ExportToCsvAsync(IEnumerable<CompareResult> results, string filePath);
    }
}
