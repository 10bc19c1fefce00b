/*
 * Runs a comparison of two folders and holds the state for the main window. A compare run scans
 * each folder through the scan service, then gives both entry lists and a snapshot of the checkbox
 * options to the compare engine, and loads the results into the grid. Each stage writes a line to
 * the log view. The progress bar covers the first scan in its lower half and the second scan in
 * its upper half, then jumps to 100. One cancellation source exists per run, and IsComparing
 * decides whether the Compare or the Cancel command is enabled.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FolderCompare.Models;
using FolderCompare.Services;
using Microsoft.Win32;
using System.IO;
using System.Windows;

namespace FolderCompare.ViewModels
{
    public partial class MainViewModel : ObservableObject
    {
        private readonly IFolderScanService _scanner;
        private readonly ICompareEngine _engine;
        private readonly IExportService _exporter;
        public GridViewModel GridViewModel { get; }
        public LogViewModel LogViewModel { get; }
        public FolderPanelViewModel FolderPanelViewModel { get; }
        /// <summary>
        /// The engine receives this same instance, and only UpdateOptions writes to it.
        /// </summary>
        public CompareOptions Options { get; } = new();

        [ObservableProperty] private bool _compareFileSize;
        [ObservableProperty] private bool _compareFileDate;
        [ObservableProperty] private bool _compareFileVersion;
        [ObservableProperty] private bool _compareFileContent;
        [ObservableProperty] private bool _compareFolderSize;
        [ObservableProperty] private bool _compareFolderDate;
        /// <summary>
        /// Both commands are notified, so the Compare and Cancel buttons swap their enabled state
        /// when a run starts or finishes.
        /// </summary>
        [ObservableProperty, NotifyCanExecuteChangedFor(nameof(CompareCommand), nameof(CancelCommand))]
        private bool _isComparing;
        [ObservableProperty] private int _progressValue;

        /// <summary>
        /// This is non-null only from the start of CompareAsync to its finally block, and Cancel
        /// reads it in that window.
        /// </summary>
        private CancellationTokenSource? _cts;

        private string Folder1Path => FolderPanelViewModel.FolderPath1;
        private string Folder2Path => FolderPanelViewModel.FolderPath2;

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

            // A path change re-evaluates CanCompare, drops any active filter on the grid and clears
            // every comparison checkbox, so a new folder pair starts with a name-only comparison
            // unless the user ticks options again.
            FolderPanelViewModel.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName is nameof(FolderPanelViewModel.FolderPath1) or nameof(FolderPanelViewModel.FolderPath2))
                {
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

        [RelayCommand(CanExecute = nameof(CanCompare))]
        private async Task CompareAsync()
        {
            // A fresh source is made for each run, and CanCompare returns false while IsComparing
            // is true.
            _cts = new CancellationTokenSource();
            IsComparing = true;
            ProgressValue = 0;

            // Options is copied from the checkbox properties only here, so the engine sees the
            // values as they stand at the start of this run; ticks changed during a run do not
            // reach it.
            UpdateOptions();
            LogViewModel.Add(LogLevel.Info, $"Comparison started: '{Folder1Path}'  vs  '{Folder2Path}'");

            try
            {
                // The scanner's report is halved with integer division, so a report of 61 shows as
                // 30.
                var progress = new Progress<int>(n => ProgressValue = n / 2);

                LogViewModel.Add(LogLevel.Info, "Scanning Folder 1...");
                var entries1 = await _scanner.ScanAsync(Folder1Path, progress, _cts.Token);
                LogViewModel.Add(LogLevel.Info, $"Folder 1: {entries1.Count(e => !e.IsFolder)} Files, {entries1.Count(e => e.IsFolder)} Folders found.");

                // The second scan is offset into the upper half, so a report of 61 shows as 80.
                var progress2 = new Progress<int>(n => ProgressValue = 50 + n / 2);

                LogViewModel.Add(LogLevel.Info, "Scanning Folder 2...");
                var entries2 = await _scanner.ScanAsync(Folder2Path, progress2, _cts.Token);
                LogViewModel.Add(LogLevel.Info, $"Folder 2: {entries2.Count(e => !e.IsFolder)} Files, {entries2.Count(e => e.IsFolder)} Folders found.");

                LogViewModel.Add(LogLevel.Info, "Running comparison engine...");
                FolderSizeCache.Clear();
                // Engine progress is discarded, so the bar stays at its last second-scan value
                // until it is set to 100 after the results load.
                var engineProgress = new Progress<int>(_ => { });
                var results = await _engine.CompareAsync(entries1, entries2, Options, engineProgress, _cts.Token);

                GridViewModel.LoadResults(results);
                GridViewModel.ShowAll();

                // Every status other than Same counts as Different, so same plus diff always
                // equals the number of results.
                int same = results.Count(r => r.Status == CompareStatus.Same);
                int diff = results.Count(r => r.Status != CompareStatus.Same);
                LogViewModel.Add(LogLevel.Success, $"Done — Same: {same}  |  Different: {diff}");
                ProgressValue = 100;
            }
            catch (OperationCanceledException)
            {
                LogViewModel.Add(LogLevel.Warning, "Comparison cancelled by user.");
            }
            catch (Exception ex)
            {
                LogViewModel.Add(LogLevel.Error, "Error: " + ex.Message);
            }
            finally
            {
                IsComparing = false;
                _cts?.Dispose();
                _cts = null;
            }
        }

        /// <summary>
        /// Both paths must be non-blank. This is re-checked when either path changes, through the
        /// handler in the constructor, and when IsComparing changes.
        /// </summary>
        private bool CanCompare() =>
            !string.IsNullOrWhiteSpace(Folder1Path) &&
            !string.IsNullOrWhiteSpace(Folder2Path) &&
            !IsComparing;

        [RelayCommand(CanExecute = nameof(CanCancel))]
        private void Cancel()
        {
            _cts?.Cancel();
            LogViewModel.Add(LogLevel.Warning, "Cancel requested...");
        }

        private bool CanCancel() => IsComparing;

        [RelayCommand]
        private void ClearAll()
        {
            // Emptying the paths fires the path-change handler, which also clears the checkboxes
            // and the grid filter and disables Compare.
            FolderPanelViewModel.FolderPath1 = string.Empty;
            FolderPanelViewModel.FolderPath2 = string.Empty;
            GridViewModel.Clear();
            LogViewModel.Clear();
            ProgressValue = 0;
            LogViewModel.Add(LogLevel.Info, "Cleared all data.");
        }

        [RelayCommand]
        private async Task ExportAsync()
        {
            // The dialog opens at the root of the drive that holds the system folder, with C:\
            // used when GetPathRoot returns null.
            var systemDrive = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.System)) ?? @"C:\";

            var dialog = new SaveFileDialog
            {
                Title = "Export Comparison Results",
                Filter = "Excel Workbook (*.xlsx)|*.xlsx|CSV File (*.csv)|*.csv",
                FileName = $"FolderCompare_{DateTime.Now:yyyyMMdd_HHmmss}",
                InitialDirectory = systemDrive
            };

            // ShowDialog returns a nullable bool, so both Cancel (false) and null end the export
            // here.
            if (dialog.ShowDialog() != true) return;

            try
            {
                // Only the rows left by the grid's current filter are exported, so a Same or Diff
                // filter limits the file to those rows.
                var results = GridViewModel.FilteredResults.Cast<CompareResult>();
                // FilterIndex is 1-based, so 1 means the xlsx entry and any other index writes
                // CSV.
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

        [RelayCommand]
        private void Help() =>
            MessageBox.Show(
                "Folder Compare Help\n\n" +
                "1. Browse or drag & drop two folders.\n" +
                "2. Click Compare.\n" +
                "3. OPtional - Select comparison (Size, Date, Version, Content).\n" +
                "4. Click Compare.\n" +
                "5. Use Show All / Same / Diff to filter results.\n" +
                "6. Use Export to save results as .xlsx or .csv.\n\n" +
                "Row Colors:\n" +
                "  Green  = Same\n" +
                "  Red    = Different\n",
                "Help", MessageBoxButton.OK, MessageBoxImage.Information);

        /// <summary>
        /// This copies all six checkbox flags into Options and is called once at the start of each
        /// run.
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
}
