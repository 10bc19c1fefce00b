/*
 * Passes folders dropped from the file system to the FolderPanelViewModel in the DataContext, with
 * one drop target for each compared side. For each side, enter and leave toggle a drag-over flag,
 * over keeps the cursor effect current, and drop clears the flag and stores the path. The two
 * sides differ only in which flag and path they use.
 */
using System.Windows;
using System.Windows.Controls;
using FolderCompare.ViewModels;

namespace FolderCompare.Views;

public partial class FolderSelectionView : UserControl
{
    /// <summary>
    /// Null when the DataContext is missing or of another type, in which case the handlers leave
    /// the model untouched.
    /// </summary>
    private FolderPanelViewModel? VM => DataContext as FolderPanelViewModel;

    public FolderSelectionView()
    {
        InitializeComponent();
    }

    private void Folder1_DragEnter(object s, DragEventArgs e)
    {
        e.Effects = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
        if (VM != null) VM.IsDragOver1 = true;
        e.Handled = true;
    }

    private void Folder1_DragLeave(object s, DragEventArgs e)
    {
        if (VM != null) VM.IsDragOver1 = false;
        e.Handled = true;
    }

    private void Folder1_DragOver(object s, DragEventArgs e)
    {
        // Set again on each move so that only file drops show the Copy cursor.
        e.Effects = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
        e.Handled = true;
    }

    private void Folder1_Drop(object s, DragEventArgs e)
    {
        if (VM == null) return;
        VM.IsDragOver1 = false;
        // Only the first dropped path is kept; a drop of other data leaves the path unchanged.
        if (e.Data.GetData(DataFormats.FileDrop) is string[] paths && paths.Length > 0)
            VM.FolderPath1 = paths[0];
        e.Handled = true;
    }

    private void Folder2_DragEnter(object s, DragEventArgs e)
    {
        e.Effects = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
        if (VM != null) VM.IsDragOver2 = true;
        e.Handled = true;
    }

    private void Folder2_DragLeave(object s, DragEventArgs e)
    {
        if (VM != null) VM.IsDragOver2 = false;
        e.Handled = true;
    }

    private void Folder2_DragOver(object s, DragEventArgs e)
    {
        e.Effects = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
        e.Handled = true;
    }

    private void Folder2_Drop(object s, DragEventArgs e)
    {
        if (VM == null) return;
        VM.IsDragOver2 = false;
        if (e.Data.GetData(DataFormats.FileDrop) is string[] paths && paths.Length > 0)
            VM.FolderPath2 = paths[0];
        e.Handled = true;
    }
}
