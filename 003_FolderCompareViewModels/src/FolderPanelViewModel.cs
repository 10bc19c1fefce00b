/*
 * Holds the two folder paths to compare and a drag-over flag for each, with commands that fill a
 * path from a folder picker or exchange the two paths. Both browse commands share one helper that
 * returns null on cancel, so cancelling leaves the existing path unchanged.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace FolderCompare.ViewModels;

/// <summary>
/// Handles folder selection state (Folder 1, Folder 2, drag-drop, browse).
/// </summary>
public partial class FolderPanelViewModel : ObservableObject
{
    [ObservableProperty] private string _folderPath1 = string.Empty;
    [ObservableProperty] private string _folderPath2 = string.Empty;
    [ObservableProperty] private bool _isDragOver1;
    [ObservableProperty] private bool _isDragOver2;

    [RelayCommand]
    private void BrowseFolder1()
    {
        var result = BrowseFolder("Select Folder 1", FolderPath1);
        if (result is not null) FolderPath1 = result;
    }

    [RelayCommand]
    private void BrowseFolder2()
    {
        var result = BrowseFolder("Select Folder 2", FolderPath2);
        if (result is not null) FolderPath2 = result;
    }

    /// <summary>
    /// The tuple assignment reads both paths before writing either, so no temporary is needed.
    /// </summary>
    [RelayCommand]
    private void SwapFolders()
    {
        (FolderPath1, FolderPath2) = (FolderPath2, FolderPath1);
    }

    private static string? BrowseFolder(string title, string currentPath)
    {
        // Falls back to the root of the drive holding the system folder, such as C:\ for
        // C:\Windows.
        var systemDrive = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.System)) ?? @"C:\";
        // A blank or no longer existing path is not used as the starting folder.
        var initialDir = !string.IsNullOrWhiteSpace(currentPath) && Directory.Exists(currentPath)
            ? currentPath
            : systemDrive;

        var dialog = new Microsoft.Win32.OpenFolderDialog
        {
            Title = title,
            InitialDirectory = initialDir
        };
        // ShowDialog returns a nullable bool, and only true counts as a chosen folder.
        return dialog.ShowDialog() == true ? dialog.FolderName : null;
    }
}
