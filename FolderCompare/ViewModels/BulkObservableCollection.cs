using System.Collections.Specialized;
using System.ComponentModel;

namespace FolderCompare.ViewModels;

/// <summary>
/// An ObservableCollection that supports bulk replacement with a single
/// collection-changed notification (Reset), avoiding O(n) individual events.
/// </summary>
public class BulkObservableCollection<T> : System.Collections.ObjectModel.ObservableCollection<T>
{
    public void ReplaceAll(IEnumerable<T> items)
    {
        // Throws if a handler is still running inside a change event, since Items is edited
        // directly.
        CheckReentrancy();
        Items.Clear();
        foreach (var item in items)
            Items.Add(item);

        // Items bypasses the per-item events, so Count, the indexer and a single Reset are raised
        // by hand once filling ends.
        OnPropertyChanged(new PropertyChangedEventArgs("Count"));
        OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }
}
