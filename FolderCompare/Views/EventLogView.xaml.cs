using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using FolderCompare.ViewModels;

namespace FolderCompare.Views;

/// <summary>Code-behind for <see cref="EventLogView"/>; scrolls to the first entry whenever the log collection changes.</summary>
public partial class EventLogView : UserControl
{
    /// <summary>Kept so the handler can be detached from a view model that is replaced.</summary>
    private NotifyCollectionChangedEventHandler? _autoScroll;

    /// <summary>Initialises the component; attaches auto-scroll whenever the DataContext changes.</summary>
    public EventLogView()
    {
        InitializeComponent();

        // Attach the auto-scroll handler to the view model assigned as DataContext, after detaching
        // it from the one before, so a replaced view model neither keeps this view nor scrolls it.
        DataContextChanged += (_, e) =>
        {
            if (e.OldValue is LogViewModel old)
                old.LogEntries.CollectionChanged -= _autoScroll;
            AttachAutoScroll();
        };
    }

    /// <summary>
    /// Returns without subscribing unless the DataContext is a LogViewModel. The handler scrolls to
    /// the entry at index 0, not to the last entry.
    /// </summary>
    private void AttachAutoScroll()
    {
        if (DataContext is not LogViewModel vm) return;

        _autoScroll = (_, _) =>
        {
            // Posted to dispatcher so the item is measured before ScrollIntoView is called
            Dispatcher.InvokeAsync(() =>
            {
                // The collection can be empty by the time the posted callback runs, for example
                // after a clear.
                if (vm.LogEntries.Count > 0)
                    LogList.ScrollIntoView(vm.LogEntries[0]);
            });
        };
        vm.LogEntries.CollectionChanged += _autoScroll;
    }
}
