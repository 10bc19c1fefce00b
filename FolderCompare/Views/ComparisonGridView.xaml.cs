/*
 * Code-behind for a grid of CompareResult rows. It scrolls to the view model's selected item,
 * copies the current cell's displayed text on Ctrl+C, and drives a two-item context menu. A right
 * mouse press hit-tests the grid and records the row, the side (F1 or F2) and the cell text. The
 * menu's Opened and Click handlers only read those fields, so they depend on that press having run
 * first. Files dropped on the grid set one of the two folder paths.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using FolderCompare.Infrastructure;
using FolderCompare.Models;
using FolderCompare.ViewModels;

namespace FolderCompare.Views
{
    public partial class ComparisonGridView : UserControl
    {
        /// <summary>
        /// Null when the click missed a cell; otherwise true for any column whose header does not
        /// start with "F2", so the Result column counts as the F1 side.
        /// </summary>
        private bool? _rightClickedF1;
        private Point _rightClickPos;
        private CompareResult? _rightClickedRow;
        private string? _rightClickedCellValue;
        private GridViewModel? _vm;

        public ComparisonGridView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object s, DependencyPropertyChangedEventArgs e)
        {
            // Unsubscribes from the old view model before switching, so a replaced DataContext no
            // longer scrolls this grid.
            if (_vm != null) _vm.PropertyChanged -= OnVmPropertyChanged;
            _vm = DataContext as GridViewModel;
            if (_vm != null) _vm.PropertyChanged += OnVmPropertyChanged;
        }

        private void OnVmPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(GridViewModel.SelectedItem))
            {
                if (_vm?.SelectedItem != null)
                    MainGrid.ScrollIntoView(_vm.SelectedItem);
            }
        }

        // Ctrl+C — copy cell text
        private void MainGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.C && Keyboard.Modifiers == ModifierKeys.Control)
            {
                var row = MainGrid.CurrentCell.Item as CompareResult;
                string? value = GetCellText(row, MainGrid.CurrentCell.Column?.Header?.ToString());
                if (!string.IsNullOrEmpty(value))
                {
                    Clipboard.SetText(value);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Maps a column header to the text the cell shows; headers must match the grid's column
        /// headers exactly, and an unknown header or missing row yields null, which disables
        /// copying.
        /// </summary>
        private string? GetCellText(CompareResult? row, string? header)
        {
            if (row == null || header == null) return null;
            return header switch
            {
                "F1 Path" => row.Folder1Path,
                "F1 Size" => FormatSize(row.Folder1Size),
                "F1 Date" => row.Folder1Date?.ToString("yyyy-MM-dd HH:mm:ss") ?? string.Empty,
                "F1 Version" => row.Folder1Version,
                "F2 Path" => row.Folder2Path,
                "F2 Size" => FormatSize(row.Folder2Size),
                "F2 Date" => row.Folder2Date?.ToString("yyyy-MM-dd HH:mm:ss") ?? string.Empty,
                "F2 Version" => row.Folder2Version,
                "Result" => row.ResultLabel,
                _ => null
            };
        }

        private static string FormatSize(long? bytes)
        {
            if (bytes == null) return string.Empty;
            // The size cells render through the same converter, so the copied text is what is shown.
            return (string)new FileSizeConverter().Convert(bytes, typeof(string), null, CultureInfo.InvariantCulture);
        }

        protected override void OnPreviewMouseRightButtonDown(MouseButtonEventArgs e)
        {
            _rightClickPos = e.GetPosition(MainGrid);
            ResolveRightClickTarget();
            base.OnPreviewMouseRightButtonDown(e);
        }

        // resolve rowcol we right-clicked
        private void ResolveRightClickTarget()
        {
            // Cleared first so a press outside any row leaves the menu disabled instead of acting
            // on the previous target.
            _rightClickedRow = null;
            _rightClickedF1 = null;
            _rightClickedCellValue = null;

            // Any exception during hit-testing leaves the fields cleared, so the menu opens with
            // both items disabled.
            try
            {
                var hit = VisualTreeHelper.HitTest(MainGrid, _rightClickPos);
                if (hit?.VisualHit == null) return;

                DependencyObject? current = hit.VisualHit;
                DataGridCell? cell = null;
                DataGridRow? row = null;

                // Walks up from the hit visual until both the enclosing cell and row are found; a
                // non-Visual element such as a text run ends the walk, since GetParent needs a
                // Visual.
                while (current != null)
                {
                    if (cell == null && current is DataGridCell c) cell = c;
                    if (row == null && current is DataGridRow r) row = r;
                    if (cell != null && row != null) break;
                    current = current is Visual ? VisualTreeHelper.GetParent(current) : null;
                }

                _rightClickedRow = row?.Item as CompareResult;

                if (cell != null)
                {
                    string? header = cell.Column?.Header?.ToString();
                    _rightClickedF1 = header == null || !header.StartsWith("F2");
                    _rightClickedCellValue = GetCellText(_rightClickedRow, header);
                }
            }
            catch { }
        }

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            if (sender is not ContextMenu cm) return;

            var row = _rightClickedRow;
            bool f1ok = !string.IsNullOrEmpty(row?.Folder1Path);
            bool f2ok = !string.IsNullOrEmpty(row?.Folder2Path);
            // Without a clicked cell, the side falls back to F1 when the row has a folder 1 path,
            // otherwise F2; a row with only a folder 2 path therefore opens folder 2.
            bool f1 = _rightClickedF1 ?? f1ok;
            bool hasValue = !string.IsNullOrEmpty(_rightClickedCellValue);
            bool hasFolder = f1 ? f1ok : f2ok;

            // Items are addressed by position: index 0 must be the copy item and index 1 the
            // Explorer item.
            if (cm.Items[0] is MenuItem m0)
            {
                m0.Header = "Copy";
                m0.IsEnabled = hasValue;
            }

            if (cm.Items[1] is MenuItem m1)
            {
                m1.Header = "Open in Explorer";
                m1.IsEnabled = hasFolder;
            }
        }

        private void MenuCopyPath_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(_rightClickedCellValue))
                Clipboard.SetText(_rightClickedCellValue);
        }

        private void MenuOpenExplorer_Click(object sender, RoutedEventArgs e)
        {
            var row = _rightClickedRow;
            if (row == null) return;

            // Uses the same side choice as ContextMenu_Opened, so the item opens the path that
            // enabled it.
            string? path = (_rightClickedF1 ?? !string.IsNullOrEmpty(row.Folder1Path))
                ? row.Folder1Path : row.Folder2Path;

            // The /select switch opens the containing folder with the item highlighted; the path
            // is quoted so spaces survive.
            if (!string.IsNullOrEmpty(path))
                System.Diagnostics.Process.Start("explorer.exe", $"/select,\"{path}\"");
        }

        private void MainGrid_DragOver(object sender, DragEventArgs e)
        {
            e.Effects = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
            e.Handled = true;
        }

        private void MainGrid_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetData(DataFormats.FileDrop) is not string[] paths || paths.Length == 0) return;
            var window = Window.GetWindow(this);
            if (window?.DataContext is not MainViewModel vm) return;

            // Only the first dropped path is used, and the split is measured against the window,
            // not the grid: in a 1000-pixel window, X=499 sets folder 1 and X=500 sets folder 2.
            if (e.GetPosition(window).X < window.ActualWidth / 2)
                vm.FolderPanelViewModel.FolderPath1 = paths[0];
            else
                vm.FolderPanelViewModel.FolderPath2 = paths[0];
            e.Handled = true;
        }
    }
}
