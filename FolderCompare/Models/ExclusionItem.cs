/*
 * Holds one editable exclusion string and notifies bindings when it changes.
 */
using System.ComponentModel;

namespace FolderCompare.Models;

/// <summary>
/// A single row in the exclusion list.
/// </summary>
public class ExclusionItem : INotifyPropertyChanged
{
    private string _value = string.Empty;

    public ExclusionItem() { }

    /// <summary>
    /// Assigns the field directly, so construction raises no PropertyChanged.
    /// </summary>
    public ExclusionItem(string value) => _value = value;

    // ── INotifyPropertyChanged ───────────────────────────────────────────

    public event PropertyChangedEventHandler? PropertyChanged;

    // ── Public properties ────────────────────────────────────────────────

    public string Value
    {
        get => _value;
        set
        {
            // Assigning the current string again raises no event, so bound views are not refreshed
            // for nothing.
            if (_value == value) return;
            _value = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
        }
    }
}
