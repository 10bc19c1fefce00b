/*
 * Runs a two-folder comparison for a WPF window and keeps the window's state in step with it.
 * CompareAsync reads both paths from the folder panel and rejects pairs that overlap. It then
 * scans each folder, runs the engine off the UI thread with the checkbox options copied into
 * Options, and hands the results to the grid, logging each step. IsComparing and _cts are shared
 * with Cancel: a token source exists only while a run is active, and IsComparing switches which of
 * Compare and Cancel can execute. Exclusions are loaded in the constructor and pushed into
 * FolderScanService before any scan.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FolderCompare.Models;
using FolderCompare.Services;
using Microsoft.Win32;
using System.Windows;

namespace FolderCompare.ViewModels;

public partial class MainViewModel : ObservableObject
{
    private readonly IFolderScanService _scanner;
    private readonly ICompareEngine _engine;
    private readonly IExportService _exporter;

    // ── Sub-ViewModels ────────────────────────────────────────────────────────
    public GridViewModel GridViewModel { get; }
    public LogViewModel LogViewModel { get; }
    public FolderPanelViewModel FolderPanelViewModel { get; }

    /// <summary>
    /// The paths are read live from the panel on every access, so CanCompare and CompareAsync
    /// always see its current text.
    /// </summary>
    private string Folder1Path => FolderPanelViewModel.FolderPath1;
    private string Folder2Path => FolderPanelViewModel.FolderPath2;

    // ── Options ──────────────────────────────────────────────────────────
    [ObservableProperty] private bool _compareFileSize;
    [ObservableProperty] private bool _compareFileDate;
    [ObservableProperty] private bool _compareFileVersion;
    [ObservableProperty] private bool _compareFileContent;
    [ObservableProperty] private bool _compareFolderSize;
    [ObservableProperty] private bool _compareFolderDate;
    /// <summary>
    /// One instance is reused across runs; UpdateOptions overwrites all six flags from the checkbox
    /// properties just before scanning.
    /// </summary>
    public CompareOptions Options { get; } = new();

    // ── Commands state ────────────────────────────────────────────────────
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(CompareCommand))]
    [NotifyCanExecuteChangedFor(nameof(CancelCommand))]
    private bool _isComparing;
    /// <summary>
    /// Runs from 0 to 100. Folder 1 fills the lower half and folder 2 the upper half through
    /// integer division: a scanner report of 75 becomes 37 for folder 1 and 87 for folder 2.
    /// </summary>
    [ObservableProperty] private int _progressValue;

    /// <summary>
    /// Non-null only between the start of CompareAsync and its finally block. Cancel uses a
    /// null-conditional call, so it does nothing outside a run.
    /// </summary>
    private CancellationTokenSource? _cts;

    public MainViewModel(
        IFolderScanService scanner,
        ICompareEngine engine,
        IExportService exporter,
        GridViewModel gridViewModel,
        LogViewModel logViewModel,
        FolderPanelViewModel folderPanelViewModel)
    {
        _scanner = scanner;
        _engine = engine;
        _exporter = exporter;

        GridViewModel = gridViewModel;
        LogViewModel = logViewModel;
        FolderPanelViewModel = folderPanelViewModel;

        // Load exclusions once at startup - used silently during scanning
        LoadExclusions();

        // Any change to either path re-evaluates whether Compare can run, resets the grid filter
        // and clears the options, so a new pair starts with all checks off until they are ticked.
        FolderPanelViewModel.PropertyChanged += (_, e) =>
        {
            // Other panel property changes are ignored, so only edits to the two paths trigger the
            // reset.
            if (e.PropertyName is nameof(FolderPanelViewModel.FolderPath1)
                               or nameof(FolderPanelViewModel.FolderPath2))
            {
                // The paths are computed from the panel, so no generated property notifies the
                // command. Without this call the Compare button would keep a stale enabled state.
                CompareCommand.NotifyCanExecuteChanged();
                GridViewModel.ShowAll();

                CompareFileSize = false;
                CompareFileDate = false;
                CompareFileVersion = false;
                CompareFileContent = false;
                CompareFolderSize = false;
                CompareFolderDate = false;
            }
        };
    }

    // ── Compare ───────────────────────────────────────────────────────────────
    [RelayCommand(CanExecute = nameof(CanCompare))]
    private async Task CompareAsync()
    {
        // Guard against the "child is a descendant of the other" case (and source == dest),
        // before building two FileEntry trees that would otherwise never share a key.
        if (PathsOverlap(Folder1Path, Folder2Path, out var overlapReason))
        {
            LogViewModel.Add(LogLevel.Error, overlapReason);
            MessageBox.Show(
                overlapReason,
                "Cannot compare these folders",
                MessageBoxButton.OK,
                MessageBoxImage.Warning);
            return;
        }

        // A fresh source is needed for each run because the previous one is disposed in the
        // finally block.
        _cts = new CancellationTokenSource();
        // Through NotifyCanExecuteChangedFor, this disables Compare and enables Cancel until the
        // finally block sets it back.
        IsComparing = true;
        ProgressValue = 0;

        // Copies the checkboxes before any await, so ticking a box mid-run does not alter the
        // options the engine receives.
        UpdateOptions();

        LogViewModel.Add(LogLevel.Info, $"Comparison started: '{Folder1Path}'  vs  '{Folder2Path}'");

        try
        {
            // Both Progress instances are created on the UI thread, so their callbacks are posted
            // back to it, and ProgressValue is set there even when the scanner reports from
            // another thread.
            var p1 = new Progress<int>(v => ProgressValue = v / 2);
            var p2 = new Progress<int>(v => ProgressValue = 50 + v / 2);

            LogViewModel.Add(LogLevel.Info, "Scanning Folder 1...");
            var entries1 = await _scanner.ScanAsync(Folder1Path, p1, _cts.Token);
            LogViewModel.Add(LogLevel.Info, $"Folder 1: {entries1.Count(e => !e.IsFolder)} Files, {entries1.Count(e => e.IsFolder)} Folders found.");

            // Turns a cancel that arrived during or after the first scan into the catch path
            // below, before folder 2 is scanned.
            if (_cts.IsCancellationRequested)
                throw new OperationCanceledException(_cts.Token);

            LogViewModel.Add(LogLevel.Info, "Scanning Folder 2...");
            var entries2 = await _scanner.ScanAsync(Folder2Path, p2, _cts.Token);
            LogViewModel.Add(LogLevel.Info, $"Folder 2: {entries2.Count(e => !e.IsFolder)} Files, {entries2.Count(e => e.IsFolder)} Folders found.");

            LogViewModel.Add(LogLevel.Info, "Running comparison engine...");
            // Empties the static size cache before the engine runs, so sizes stored by an earlier
            // run are not carried over.
            FolderSizeCache.Clear();

            // Engine progress is discarded, so the bar stays where the second scan left it until
            // it is set to 100.
            var noProgress = new Progress<int>(_ => { });
            // Task.Run keeps the engine off the UI thread. Passing the token means a cancel issued
            // before the task starts raises OperationCanceledException instead of running the
            // engine.
            var results = await Task.Run(
                       () => _engine.CompareAsync(entries1, entries2, Options, noProgress, _cts.Token),
                       _cts.Token);

            // Handles an engine that returns normally after cancellation: its results are dropped
            // and the bar is reset. The exception path leaves the bar where it was.
            if (_cts.IsCancellationRequested)
            {
                LogViewModel.Add(LogLevel.Warning, "Comparison cancelled by user.");
                ProgressValue = 0;
                return;
            }

            GridViewModel.LoadResults(results);
            GridViewModel.ShowAll();

            // Every result falls into exactly one of the two counts, so Same plus Different equals
            // the number of results.
            var same = results.Count(r => r.Status == CompareStatus.Same);
            var diff = results.Count(r => r.Status != CompareStatus.Same);
            LogViewModel.Add(LogLevel.Success, $"Done - Same: {same}  |  Different: {diff}");

            ProgressValue = 100;
        }
        catch (OperationCanceledException)
        {
            // Reached by a cancelled scan, a cancelled Task.Run, or the explicit throw between the
            // scans.
            LogViewModel.Add(LogLevel.Warning, "Comparison cancelled by user.");
        }
        catch (Exception ex)
        {
            // Any other failure is only logged. The grid keeps its previous contents and the bar
            // is not reset.
            LogViewModel.Add(LogLevel.Error, $"Error: {ex.Message}");
        }
        finally
        {
            // Runs on every exit, including the early return on cancellation, so the commands are
            // always re-enabled and the token source released.
            IsComparing = false;
            _cts?.Dispose();
            _cts = null;
        }
    }

    // ── Exclusions ────────────────────────────────────────────────────────

    /// <summary>Exclusion settings - applied to the scanner.</summary>
    private ExclusionSettings _exclusions = new();

    public ExclusionSettings Exclusions => _exclusions;

    private void LoadExclusions()
    {
        _exclusions = ExclusionSettings.Load();
        // Exclusions go through a static method on FolderScanService, not through the injected
        // _scanner.
        FolderScanService.ApplyExclusions(_exclusions);
    }

    /// <summary>
    /// Replaces the settings wholesale and applies them to later scans. The log reports only the
    /// folder exclusion count.
    /// </summary>
    public void ApplyExclusions(ExclusionSettings settings)
    {
        _exclusions = settings;
        FolderScanService.ApplyExclusions(_exclusions);
        LogViewModel.Add(LogLevel.Success,
            $"Exclusions saved. Folders: {_exclusions.FolderExclusions.Count}");
    }

    /// <summary>
    /// Empty or whitespace-only paths keep Compare disabled, as does a run in progress.
    /// </summary>
    private bool CanCompare() =>
        !string.IsNullOrWhiteSpace(Folder1Path)
        && !string.IsNullOrWhiteSpace(Folder2Path)
        && !IsComparing;

    [RelayCommand(CanExecute = nameof(CanCancel))]
    private void Cancel()
    {
        // Cancellation is cooperative: the run stops only when the scanner or engine observes the
        // token, or at the explicit check between the scans.
        _cts?.Cancel();
        LogViewModel.Add(LogLevel.Warning, "Cancel requested...");
    }

    private bool CanCancel() => IsComparing;

    [RelayCommand]
    private void ClearAll()
    {
        // Each assignment raises the panel handler from the constructor, which also clears the
        // option checkboxes and re-evaluates CanCompare, now false.
        FolderPanelViewModel.FolderPath1 = string.Empty;
        FolderPanelViewModel.FolderPath2 = string.Empty;
        GridViewModel.Clear();
        LogViewModel.Clear();
        ProgressValue = 0;
        LogViewModel.Add(LogLevel.Info, "Cleared all data.");
    }

    // ── Export ────────────────────────────────────────────────────────────────
    [RelayCommand]
    private async Task ExportAsync()
    {
        // Root of the system drive, C:\ when none can be derived
        var systemDriveRoot = Path.GetPathRoot(
            Environment.GetFolderPath(Environment.SpecialFolder.System)) ?? "C:\\";

        // The file name carries a timestamp only; the chosen filter supplies the extension.
        var dialog = new Microsoft.Win32.SaveFileDialog
        {
            Title = "Export Comparison Results",
            Filter = "Excel Workbook (*.xlsx)|*.xlsx|CSV File (*.csv)|*.csv",
            FileName = $"FolderCompare_{DateTime.Now:yyyyMMdd_HHmmss}",
            InitialDirectory = systemDriveRoot
        };

        // ShowDialog returns a nullable bool, so both false and null count as a cancelled dialog.
        if (dialog.ShowDialog() != true) return;

        try
        {
            // Only the rows currently in the grid's FilteredResults are exported, so an active
            // Same or Diff filter limits the file.
            var results = GridViewModel.FilteredResults.Cast<CompareResult>();

            // FilterIndex is 1-based: 1 is the Excel entry, and any other value writes CSV.
            if (dialog.FilterIndex == 1)
                await _exporter.ExportToExcelAsync(results, dialog.FileName);
            else
                await _exporter.ExportToCsvAsync(results, dialog.FileName);

            LogViewModel.Add(LogLevel.Success, "Exported to: " + dialog.FileName);
        }
        catch (Exception ex)
        {
            LogViewModel.Add(LogLevel.Error, "Export failed: " + ex.Message);
        }
    }

    // ── Help ──────────────────────────────────────────────────────────────────
    [RelayCommand]
    private void Help() => MessageBox.Show(
        "Folder Compare Help\n\n" +
        "1. Browse or drag & drop two folders.\n" +
        "2. Click Compare.\n" +
        "3. OPtional - Select comparison (Size, Date, Version, Content).\n" +
        "4. Click Compare.\n" +
        "5. Use Show All / Same / Diff to filter results.\n" +
        "6. Use Export to save results as .xlsx or .csv.\n" +
        "\nRow Colors:\n  Green  = Same\n  Red    = Different\n",
        "Help", MessageBoxButton.OK, MessageBoxImage.Information);

    // ── Helpers ───────────────────────────────────────────────────────────────
    /// <summary>
    /// Returns true when the two selected folders cannot be compared meaningfully because
    /// one is the same folder as the other or is nested inside it. Comparing across such a
    /// pair yields two disjoint trees and every item would otherwise show up as "Different".
    /// </summary>
    private static bool PathsOverlap(string path1, string path2, out string reason)
    {
        reason = string.Empty;
        try
        {
            // GetFullPath resolves relative segments and trimming drops a trailing separator, so
            // "C:\Data\" and "C:\Data" compare equal. A drive root such as "C:\" keeps its
            // separator.
            var p1 = Path.TrimEndingDirectorySeparator(Path.GetFullPath(path1));
            var p2 = Path.TrimEndingDirectorySeparator(Path.GetFullPath(path2));

            // Uses a case-insensitive comparison, so two paths that differ only in letter case
            // count as the same folder.
            if (string.Equals(p1, p2, StringComparison.OrdinalIgnoreCase))
            {
                reason = "Folder 1 and Folder 2 are the same folder.\n\n" +
                         "Choose two different folders to compare.";
                return true;
            }

            // The parent is checked with a separator appended, unless it ends in one as a drive root
            // does, so a sibling sharing a prefix, such as "C:\Data2" against "C:\Data", is not
            // treated as nested.
            if (IsInside(p2, p1))
            {
                reason = $"Folder 2 is inside Folder 1.\n\n{p1}\n{p2}\n\n" +
                         "Folder 1 is scanned recursively, so it already contains every file in Folder 2 - " +
                         "but at a different relative path. Nothing would line up and every row would be " +
                         "reported as different.\n\nPick two folders that do not contain one another.";
                return true;
            }

            // Both directions are tested because either folder may be the enclosing one.
            if (IsInside(p1, p2))
            {
                reason = $"Folder 1 is inside Folder 2.\n\n{p1}\n{p2}\n\n" +
                         "Folder 2 is scanned recursively, so it already contains every file in Folder 1 - " +
                         "but at a different relative path. Nothing would line up and every row would be " +
                         "reported as different.\n\nPick two folders that do not contain one another.";
                return true;
            }
        }
        catch
        {
            // Path could not be resolved - let the scan report the problem rather than refusing here.
        }

        // Reached when the folders are disjoint or when resolving a path threw. In both cases
        // reason stays empty.
        return false;
    }

    /// <summary>
    /// With parent "D:\", which already ends in a separator, the prefix stays "D:\", and child
    /// "D:\X" counts as inside. Appending another separator would give "D:\\", which no child
    /// matches.
    /// </summary>
    private static bool IsInside(string child, string parent) =>
        child.StartsWith(Path.EndsInDirectorySeparator(parent) ? parent : parent + Path.DirectorySeparatorChar,
            StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Copies every flag on each call, so an unticked box clears a flag left set by an earlier run.
    /// </summary>
    private void UpdateOptions()
    {
        Options.CompareFileSize = CompareFileSize;
        Options.CompareFileDate = CompareFileDate;
        Options.CompareFileVersion = CompareFileVersion;
        Options.CompareFileContent = CompareFileContent;
        Options.CompareFolderSize = CompareFolderSize;
        Options.CompareFolderDate = CompareFolderDate;
    }
}
