using System.Windows;
using System.Windows.Controls;
using FolderCompare.ViewModels;

namespace FolderCompare.Views;

/// <summary>Code-behind for <see cref="FolderSelectionView"/>; handles the drag-over highlight and drop of folders.</summary>
public partial class FolderSelectionView : UserControl
{
    /// <summary>Gets the <see cref="FolderPanelViewModel"/> bound to this view.</summary>
    private FolderPanelViewModel? VM => DataContext as FolderPanelViewModel;

    /// <summary>Initialises the component.</summary>
    public FolderSelectionView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Sets the copy effect for a file-drop and flags folder panel 1 as the current drag target.
    /// </summary>
    private void Folder1_DragEnter(object s, DragEventArgs e)
    {
        // Only file-drop data gets the Copy effect, and anything else shows the no-drop cursor.
        // The highlight flag below is set whatever the data type.
        e.Effects = e.Data.GetDataPresent(DataFormats.FileDrop)
            ? DragDropEffects.Copy
            : DragDropEffects.None;
        if (VM is not null) VM.IsDragOver1 = true;
        // Marking the routed event handled keeps parent elements' ordinary handlers from also
        // reacting to it.
        e.Handled = true;
    }

    /// <summary>Clears the drag-target flag of folder panel 1 when the drag leaves.</summary>
    private void Folder1_DragLeave(object s, DragEventArgs e)
    {
        if (VM is not null) VM.IsDragOver1 = false;
        e.Handled = true;
    }

    /// <summary>Keeps the copy effect cursor visible while the drag pointer moves over folder 1.</summary>
    private void Folder1_DragOver(object s, DragEventArgs e)
    {
        // Effects is set on every DragOver as well as on DragEnter, so the cursor matches the
        // dragged data on each move.
        e.Effects = e.Data.GetDataPresent(DataFormats.FileDrop)
            ? DragDropEffects.Copy
            : DragDropEffects.None;
        e.Handled = true;
    }

    /// <summary>Sets folder path 1 to the first dropped item and clears the highlight.</summary>
    private void Folder1_Drop(object s, DragEventArgs e)
    {
        // With no view model, the drop is left unhandled and the highlight flag is not cleared.
        if (VM is null) return;
        VM.IsDragOver1 = false;
        // Only the first dropped path is used and any extra items are ignored. The path is not
        // checked to be a directory, so a dropped file's path is assigned too.
        if (e.Data.GetData(DataFormats.FileDrop) is string[] dropped && dropped.Length > 0)
            VM.FolderPath1 = dropped[0];
        e.Handled = true;
    }

    /// <summary>
    /// Sets the copy effect for a file-drop and flags folder panel 2 as the current drag target.
    /// </summary>
    private void Folder2_DragEnter(object s, DragEventArgs e)
    {
        e.Effects = e.Data.GetDataPresent(DataFormats.FileDrop)
            ? DragDropEffects.Copy
            : DragDropEffects.None;
        if (VM is not null) VM.IsDragOver2 = true;
        e.Handled = true;
    }

    /// <summary>Clears the drag-target flag of folder panel 2 when the drag leaves.</summary>
    private void Folder2_DragLeave(object s, DragEventArgs e)
    {
        if (VM is not null) VM.IsDragOver2 = false;
        e.Handled = true;
    }

    /// <summary>Keeps the copy effect cursor visible while the drag pointer moves over folder 2.</summary>
    private void Folder2_DragOver(object s, DragEventArgs e)
    {
        e.Effects = e.Data.GetDataPresent(DataFormats.FileDrop)
            ? DragDropEffects.Copy
            : DragDropEffects.None;
        e.Handled = true;
    }

    /// <summary>Sets folder path 2 to the first dropped item and clears the highlight.</summary>
    private void Folder2_Drop(object s, DragEventArgs e)
    {
        if (VM is null) return;
        VM.IsDragOver2 = false;
        // Same rule as panel 1: only the first path is taken, unchecked, and an empty or non-file
        // drop leaves FolderPath2 unchanged.
        if (e.Data.GetData(DataFormats.FileDrop) is string[] dropped && dropped.Length > 0)
            VM.FolderPath2 = dropped[0];
        e.Handled = true;
    }
}
