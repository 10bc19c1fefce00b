/*
 * Writes comparison results to an Excel workbook or a CSV file, one row per result with path,
 * size, date and version for each side plus the result label. Both exporters run inside Task.Run,
 * so callers can await them without blocking on the synchronous workbook and file writes.
 */
using ClosedXML.Excel;
using FolderCompare.Models;

namespace FolderCompare.Services;

public class ExportService : IExportService
{
    public async Task ExportToExcelAsync(IEnumerable<CompareResult> results, string filePath)
    {
        await Task.Run(() =>
        {
            using var workbook = new XLWorkbook();
            var ws = workbook.Worksheets.Add("Comparison");

            string[] headers =
            [
                "F1 Path", "F1 Size (bytes)", "F1 Date", "F1 Version",
                "F2 Path", "F2 Size (bytes)", "F2 Date", "F2 Version",
                "Result"
            ];

            for (int i = 0; i < headers.Length; i++)
            {
                // ClosedXML indexes are 1-based, so header i lands in column i + 1 of row 1.
                var cell = ws.Cell(1, i + 1);
                cell.Value = headers[i];
                cell.Style.Font.Bold = true;
                cell.Style.Fill.BackgroundColor = XLColor.FromHtml("#1F5C8B");
                cell.Style.Font.FontColor = XLColor.White;
            }

            int row = 2;
            foreach (var r in results)
            {
                ws.Cell(row, 1).Value = r.Folder1Path;
                // A missing size is written as an empty string, while present sizes stay numeric
                // cells.
                if (r.Folder1Size.HasValue)
                    ws.Cell(row, 2).Value = r.Folder1Size.Value;
                else
                    ws.Cell(row, 2).Value = string.Empty;
                // Dates are stored as formatted text, not as spreadsheet date values.
                ws.Cell(row, 3).Value = r.Folder1Date?.ToString("yyyy-MM-dd HH:mm:ss") ?? string.Empty;
                ws.Cell(row, 4).Value = r.Folder1Version;

                ws.Cell(row, 5).Value = r.Folder2Path;
                if (r.Folder2Size.HasValue)
                    ws.Cell(row, 6).Value = r.Folder2Size.Value;
                else
                    ws.Cell(row, 6).Value = string.Empty;
                ws.Cell(row, 7).Value = r.Folder2Date?.ToString("yyyy-MM-dd HH:mm:ss") ?? string.Empty;
                ws.Cell(row, 8).Value = r.Folder2Version;

                ws.Cell(row, 9).Value = r.ResultLabel;

                // Every status other than Same, including one-sided entries, gets the second fill
                // across the whole row.
                var bgColor = r.Status == CompareStatus.Same
                    ? XLColor.FromHtml("#C8E6C9")
                    : XLColor.FromHtml("#FFCDD2");
                ws.Row(row).Style.Fill.BackgroundColor = bgColor;

                row++;
            }

            // Column widths are fitted only after all rows are written, and freezing row 1 keeps
            // the headers visible while scrolling.
            ws.Columns().AdjustToContents();
            ws.SheetView.FreezeRows(1);
            workbook.SaveAs(filePath);
        });
    }

    public async Task ExportToCsvAsync(IEnumerable<CompareResult> results, string filePath)
    {
        await Task.Run(() =>
        {
            var sb = new System.Text.StringBuilder();
            sb.AppendLine("F1 Path,F1 Size,F1 Date,F1 Version,F2 Path,F2 Size,F2 Date,F2 Version,Result");

            foreach (var r in results)
            {
                // Sizes use the invariant culture, so no group separator can put a comma inside a
                // field; result labels are fixed words and are left unescaped.
                sb.AppendLine(string.Join(",",
                    CsvEscape(r.Folder1Path),
                    r.Folder1Size?.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty,
                    r.Folder1Date?.ToString("yyyy-MM-dd HH:mm:ss") ?? string.Empty,
                    CsvEscape(r.Folder1Version),
                    CsvEscape(r.Folder2Path),
                    r.Folder2Size?.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty,
                    r.Folder2Date?.ToString("yyyy-MM-dd HH:mm:ss") ?? string.Empty,
                    CsvEscape(r.Folder2Version),
                    r.ResultLabel));
            }

            // Encoding.UTF8 makes WriteAllText emit a byte order mark before the text.
            File.WriteAllText(filePath, sb.ToString(), System.Text.Encoding.UTF8);
        });
    }

    /// <summary>
    /// Wraps a value in quotes when it holds a comma, quote or newline, doubling inner quotes, so
    /// a"b,c becomes "a""b,c".
    /// </summary>
    private static string CsvEscape(string value) =>
        value.Contains(',') || value.Contains('"') || value.Contains('\n')
            ? $"\"{value.Replace("\"", "\"\"")}\""
            : value;
}
