/*
 * Collects log entries for display with the newest first, routing Add and Clear onto the UI
 * dispatcher.
 */
using System.Collections.ObjectModel;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FolderCompare.Models;

namespace FolderCompare.ViewModels;

public partial class LogViewModel : ObservableObject
{
    public ObservableCollection<EventLogEntry> LogEntries { get; } = new();

    public void Add(LogLevel level, string message)
    {
        var entry = new EventLogEntry(level, message);
        // InvokeAsync returns without waiting, so the caller is not blocked.
        Application.Current.Dispatcher.InvokeAsync(() => LogEntries.Insert(0, entry));
    }

    public void Clear() =>
        Application.Current.Dispatcher.InvokeAsync(() => LogEntries.Clear());

    [RelayCommand]
    private void ClearLog() => LogEntries.Clear();
}
