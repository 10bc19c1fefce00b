using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using FolderCompare.Models;

namespace FolderCompare.Views;

/// <summary>
/// Edits the exclusion list on a clone, so Cancel or a failed save leaves the settings in use
/// untouched.
/// </summary>
public partial class SettingsWindow : Window
{
    private readonly ExclusionSettings _settings;
    private readonly ObservableCollection<ExclusionItem> _items;

    /// <summary>
    /// Set only after a successful save; MainWindow applies it when the dialog returns true.
    /// </summary>
    public ExclusionSettings? Result { get; private set; }

    public SettingsWindow(ExclusionSettings settings)
    {
        InitializeComponent();
        _settings = settings.Clone();
        _items = new ObservableCollection<ExclusionItem>(
            _settings.FolderExclusions.Select(value => new ExclusionItem(value)));
        ExclusionGrid.ItemsSource = _items;
    }

    private void Add_Click(object sender, RoutedEventArgs e)
    {
        var item = new ExclusionItem();
        _items.Add(item);
        // The new row opens for typing at once, so Add is one click, not three.
        ExclusionGrid.SelectedItem = item;
        ExclusionGrid.ScrollIntoView(item);
        ExclusionGrid.CurrentCell = new DataGridCellInfo(item, ExclusionGrid.Columns[0]);
        ExclusionGrid.Focus();
        ExclusionGrid.BeginEdit();
    }

    private void Remove_Click(object sender, RoutedEventArgs e)
    {
        // An open edit is ended first, so the grid does not hold a row that has left the list.
        ExclusionGrid.CommitEdit(DataGridEditingUnit.Row, true);
        if (ExclusionGrid.SelectedItem is ExclusionItem item) _items.Remove(item);
    }

    private void Save_Click(object sender, RoutedEventArgs e)
    {
        // Save normalises the list, so blank rows and case-duplicates are dropped there.
        _settings.FolderExclusions = _items.Select(i => i.Value).ToList();
        if (!_settings.Save())
        {
            MessageBox.Show(this, "The exclusions could not be written to the settings file.",
                "Save failed", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }
        Result = _settings;
        DialogResult = true;
    }
}
