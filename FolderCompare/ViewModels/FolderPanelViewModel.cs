/*
 * Holds the two folder paths to compare and their drag-over flags as observable properties, with
 * commands to pick either path by folder dialog or swap them.
 */
using System.IO;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Win32;

namespace FolderCompare.ViewModels;

public partial class FolderPanelViewModel : ObservableObject
{
    [ObservableProperty]
    private string _folderPath1 = string.Empty;

    [ObservableProperty]
    private string _folderPath2 = string.Empty;

    [ObservableProperty]
    private bool _isDragOver1;

    [ObservableProperty]
    private bool _isDragOver2;

    [RelayCommand]
    private void BrowseFolder1()
    {
        var path = BrowseFolder("Select Folder 1", FolderPath1);
        // Cancelling leaves the path unchanged.
        if (path != null) FolderPath1 = path;
    }

    [RelayCommand]
    private void BrowseFolder2()
    {
        var path = BrowseFolder("Select Folder 2", FolderPath2);
        if (path != null) FolderPath2 = path;
    }

    [RelayCommand]
    private void SwapFolders()
    {
        // The old first path is kept aside, since assigning FolderPath1 first would lose it.
        var temp = FolderPath1;
        FolderPath1 = FolderPath2;
        FolderPath2 = temp;
    }

    private static string? BrowseFolder(string title, string currentPath)
    {
        var defaultPath = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.System)) ?? "C:\\";
        // Starts the dialog at the current path only if it exists; otherwise at the system drive
        // root, or C:\ when none is found.
        var startPath = !string.IsNullOrWhiteSpace(currentPath) && Directory.Exists(currentPath) ? currentPath : defaultPath;
        var dialog = new OpenFolderDialog { Title = title, InitialDirectory = startPath };
        return dialog.ShowDialog() == true ? dialog.FolderName : null;
    }
}
