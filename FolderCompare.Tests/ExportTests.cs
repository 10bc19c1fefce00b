/*
 * Checks the CSV and Excel exports of a small compare result. The result holds a pair whose name
 * has a comma and quotes and that differs only in size, plus a file found in the first folder
 * alone. Both exports are read back and checked against the same nine-column layout.
 */
using ClosedXML.Excel;
using FolderCompare.Models;
using FolderCompare.Services;
using Xunit;

namespace FolderCompare.Tests;

public class ExportTests
{
    /// <summary>
    /// The comma and the quotes force CSV quoting, with each inner quote doubled.
    /// </summary>
    private const string Quoted = "a,\"b\".txt";
    /// <summary>
    /// TempFolders.Time in the format both exports write.
    /// </summary>
    private const string Date = "2024-01-02 03:04:05";

    /// <summary>Compares two trees with no option, as the grid holds them before export.</summary>
    private static async Task<List<CompareResult>> Results(TempFolders t)
    {
        TempFolders.Write(t.Folder1, Quoted, "abc");
        TempFolders.Write(t.Folder2, Quoted, "abcd");
        TempFolders.Write(t.Folder1, "only1.txt", "12345");
        return await t.CompareAsync(new CompareOptions());
    }

    [Fact]
    public async Task Csv_QuotesPathsAndWritesSizesDatesAndLabels()
    {
        using var t = new TempFolders();
        var file = Path.Combine(t.Root, "out.csv");

        await new ExportService().ExportToCsvAsync(await Results(t), file);

        var quoted1 = "\"" + Path.Combine(t.Folder1, "a,\"\"b\"\".txt") + "\"";
        var quoted2 = "\"" + Path.Combine(t.Folder2, "a,\"\"b\"\".txt") + "\"";
        // The size-only difference reads Same because no option was set; the one-sided row leaves
        // its version and second-folder fields empty, reads Diff, and its plain path stays
        // unquoted.
        Assert.Equal(new[]
        {
            "F1 Path,F1 Size,F1 Date,F1 Version,F2 Path,F2 Size,F2 Date,F2 Version,Result",
            $"{quoted1},3,{Date},,{quoted2},4,{Date},,Same",
            $"{Path.Combine(t.Folder1, "only1.txt")},5,{Date},,,,,,Diff",
        }, File.ReadAllLines(file));
    }

    [Fact]
    public async Task Xlsx_ReadsBackHeaderValuesAndResult()
    {
        using var t = new TempFolders();
        var file = Path.Combine(t.Root, "out.xlsx");

        await new ExportService().ExportToExcelAsync(await Results(t), file);

        using var workbook = new XLWorkbook(file);
        var ws = workbook.Worksheet("Comparison");
        Assert.Equal("F1 Path", ws.Cell(1, 1).GetString());
        Assert.Equal("Result", ws.Cell(1, 9).GetString());
        Assert.Equal(Path.Combine(t.Folder1, Quoted), ws.Cell(2, 1).GetString());
        // Sizes are read back as numbers, not text.
        Assert.Equal(3, ws.Cell(2, 2).GetDouble());
        Assert.Equal(Date, ws.Cell(2, 3).GetString());
        Assert.Equal(4, ws.Cell(2, 6).GetDouble());
        Assert.Equal("Same", ws.Cell(2, 9).GetString());
        Assert.Equal("Diff", ws.Cell(3, 9).GetString());
        Assert.True(ws.Cell(3, 6).IsEmpty());
    }
}
