/*
 * Keeps the full set of comparison results behind a filtered WPF collection view and drives the
 * grid's filtering and text search over it. The view's filter combines an optional status
 * predicate, set by the ShowAll, ShowSame and ShowDiff commands, with a case-insensitive search
 * over every piece of text a row carries. Whenever the rows, the status filter or the search text
 * change, the view is refreshed and the match list is rebuilt from the rows that pass the filter,
 * with one entry for each occurrence in each column. The previous and next commands move a cursor
 * through that list, and the SearchPrimary properties tell the grid which row, column and
 * occurrence to highlight.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FolderCompare.Models;

namespace FolderCompare.ViewModels;

public partial class GridViewModel : ObservableObject
{
    // One resolved position in the results grid.  `ColumnKey` is the models-
    // level column key (F1Path/F1Size/F1Date/F1Version, F2Path/...) and
    // `OccurrenceIndex` is the zero-based position of the match within that
    // column's model-level text.
    private record SearchMatch(CompareResult Row, string ColumnKey, int OccurrenceIndex);

    // The column keys in on-screen order.
    private static readonly string[] SearchColumns =
        ["F1Path", "F1Size", "F1Date", "F1Version", "F2Path", "F2Size", "F2Date", "F2Version"];

    /// <summary>
    /// Owns every loaded row, whether or not it passes the filter; the match list is built by
    /// walking this collection directly rather than through the view.
    /// </summary>
    private readonly BulkObservableCollection<CompareResult> _allResults = new();

    /// <summary>
    /// This is the default view of _allResults, so any other binding that takes the default view of
    /// that collection shares this same filter.
    /// </summary>
    public ICollectionView FilteredResults { get; }

    [ObservableProperty] private CompareResult? _selectedItem;
    [ObservableProperty] private string _viewMode = "Path";
    [ObservableProperty] private string _activeFilter = "All";

    // Every change refreshes the filter and the search matches.
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(SearchMatchCount), nameof(SearchMatchIndex), nameof(SearchCounter))]
    private string _searchText = string.Empty;

    /// <summary>
    /// Rebuilt from scratch by UpdateSearchMatches, with entries in row order, then column order,
    /// then occurrence order.
    /// </summary>
    private List<SearchMatch> _searchMatches = new();
    /// <summary>
    /// Zero-based cursor into _searchMatches that only means something while the list is non-empty,
    /// which is why every property below checks Count first.
    /// </summary>
    private int _searchMatchIndex;
    /// <summary>
    /// Null means no status restriction; the Show commands set it and ApplyFilter reads it.
    /// </summary>
    private System.Func<CompareResult, bool>? _statusFilter;

    public int SearchMatchCount => _searchMatches.Count;
    /// <summary>
    /// These are one-based for display and 0 when nothing matches; for example, cursor 2 of 10
    /// matches gives 3 and a counter of "3 / 10", while no matches gives "0 / 0".
    /// </summary>
    public int SearchMatchIndex => _searchMatches.Count > 0 ? _searchMatchIndex + 1 : 0;
    public string SearchCounter => $"{(_searchMatches.Count == 0 ? 0 : _searchMatchIndex + 1)} / {_searchMatches.Count}";

    // The current match the grid should scroll/select to.
    public CompareResult? SearchPrimaryMatch => _searchMatches.Count > 0 ? _searchMatches[_searchMatchIndex].Row : null;
    public string SearchPrimaryColumnKey => _searchMatches.Count > 0 ? _searchMatches[_searchMatchIndex].ColumnKey : string.Empty;
    public int SearchPrimaryOccurrenceIndex => _searchMatches.Count > 0 ? _searchMatches[_searchMatchIndex].OccurrenceIndex : 0;

    public GridViewModel()
    {
        // The filter runs per row on each Refresh and reads _statusFilter and SearchText as they
        // are at that moment.
        FilteredResults = CollectionViewSource.GetDefaultView(_allResults);
        FilteredResults.Filter = ApplyFilter;
    }

    public void LoadResults(IReadOnlyList<CompareResult> results)
    {
        // Invoke blocks until the UI thread has applied the new rows, so this may be called from a
        // non-UI thread and returns only after the collection has been updated.
        Application.Current.Dispatcher.Invoke(() =>
        {
            // One Reset notification and one deferred refresh for the whole
            // batch — the grid re-evaluates its row and cell style triggers
            // once, instead of once per inserted item/column.
            using (FilteredResults.DeferRefresh())
            {
                _allResults.ReplaceAll(results);
            }
            // The current search text and status filter are kept, so matches are recomputed
            // against the new rows and the cursor restarts at the first match.
            UpdateSearchMatches();
        });
    }

    public void Clear()
    {
        Application.Current.Dispatcher.Invoke(() =>
        {
            _allResults.Clear();
            // Matches are dropped before SearchText is reset; if the text was already empty its
            // change handler does not run, so the explicit notification below still pushes an
            // empty counter to the view.
            _searchMatches.Clear();
            SearchText = string.Empty;
            NotifySearchChanged();
        });
    }

    [RelayCommand]
    public void ShowAll()
    {
        ActiveFilter = "All";
        _statusFilter = null;
        // Refresh re-runs ApplyFilter over every row, and the match list is then rebuilt so it
        // holds only rows the new filter leaves visible.
        FilteredResults.Refresh();
        UpdateSearchMatches();
    }

    [RelayCommand]
    private void ShowSame()
    {
        ActiveFilter = "Same";
        _statusFilter = r => r.Status == CompareStatus.Same;
        FilteredResults.Refresh();
        UpdateSearchMatches();
    }

    [RelayCommand]
    private void ShowDiff()
    {
        ActiveFilter = "Diff";
        // Every status other than Same counts as a difference here.
        _statusFilter = r => r.Status != CompareStatus.Same;
        FilteredResults.Refresh();
        UpdateSearchMatches();
    }

    [RelayCommand]
    private void PrevSearch()
    {
        if (_searchMatches.Count == 0) return;

        // At the first match the user is asked before wrapping: Yes jumps to the last match, and
        // No clears the search text, which removes the text filter and empties the match list
        // through OnSearchTextChanged.
        if (_searchMatchIndex == 0)
        {
            var result = MessageBox.Show("Search completed. Do you want to search again?", "Search Completed",
                MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (result == MessageBoxResult.Yes)
            {
                _searchMatchIndex = _searchMatches.Count - 1;
                SelectedItem = _searchMatches[_searchMatchIndex].Row;
                NotifySearchChanged();
            }
            else
            {
                SearchText = string.Empty;
            }
            return;
        }

        _searchMatchIndex--;
        // Selecting the row lets the grid scroll to it, and NotifySearchChanged then updates the
        // counter and highlight properties.
        SelectedItem = _searchMatches[_searchMatchIndex].Row;
        NotifySearchChanged();
    }

    [RelayCommand]
    private void NextSearch()
    {
        if (_searchMatches.Count == 0) return;

        // This mirrors PrevSearch: at the last match, Yes wraps to the first match and No clears
        // the search.
        if (_searchMatchIndex == _searchMatches.Count - 1)
        {
            var result = MessageBox.Show("Search completed. Do you want to search again?", "Search Completed",
                MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (result == MessageBoxResult.Yes)
            {
                _searchMatchIndex = 0;
                SelectedItem = _searchMatches[_searchMatchIndex].Row;
                NotifySearchChanged();
            }
            else
            {
                SearchText = string.Empty;
            }
            return;
        }

        _searchMatchIndex++;
        SelectedItem = _searchMatches[_searchMatchIndex].Row;
        NotifySearchChanged();
    }

    [RelayCommand]
    private void CopyFolder1Path()
    {
        // Nothing is copied when no row is selected or the row has no path on that side.
        if (SelectedItem?.Folder1Path is { Length: > 0 } path) Clipboard.SetText(path);
    }

    [RelayCommand]
    private void CopyFolder2Path()
    {
        if (SelectedItem?.Folder2Path is { Length: > 0 } path) Clipboard.SetText(path);
    }

    [RelayCommand]
    private void OpenInExplorer1()
    {
        // The /select switch opens Explorer on the containing folder with the item highlighted,
        // and the path is quoted so that spaces survive.
        if (SelectedItem?.Folder1Path is { Length: > 0 } path)
            Process.Start("explorer.exe", $"/select,\"{path}\"");
    }

    [RelayCommand]
    private void OpenInExplorer2()
    {
        if (SelectedItem?.Folder2Path is { Length: > 0 } path)
            Process.Start("explorer.exe", $"/select,\"{path}\"");
    }

    private bool ApplyFilter(object obj)
    {
        // Non-result items are hidden; a result is shown only when it passes the status predicate
        // and, if the search text is not blank, contains the trimmed term somewhere.
        if (obj is not CompareResult r) return false;
        if (_statusFilter is not null && !_statusFilter(r)) return false;
        if (!string.IsNullOrWhiteSpace(SearchText) && !MatchesSearch(r, SearchText.Trim())) return false;
        return true;
    }

    // Searches every piece of text a result carries — paths, sizes, dates,
    // versions and the result label — independently of which columns are
    // currently displayed, so a value in a hidden column (e.g. a date while
    // viewing Path/Version) still matches.  Sizes are tested as raw bytes and
    // as the rounded display form (KB/MB/GB); dates as yyyy-MM-dd HH:mm:ss.
    private static bool MatchesSearch(CompareResult r, string term)
    {
        // Returns at the first field that contains the term, so a row is kept if any single form
        // matches.
        foreach (var text in SearchableFields(r))
        {
            if (!string.IsNullOrEmpty(text)
                && text.Contains(term, System.StringComparison.OrdinalIgnoreCase))
                return true;
        }
        return false;
    }

    private static IEnumerable<string> SearchableFields(CompareResult r)
    {
        // MatchesSearch skips null or empty entries, so a field without a value never matches.
        yield return r.RelativePath;
        yield return r.Folder1Path;
        yield return r.Folder2Path;
        yield return r.Folder1Version;
        yield return r.Folder2Version;
        yield return r.ResultLabel;
        foreach (var size in SizeForms(r.Folder1Size)) yield return size;
        foreach (var size in SizeForms(r.Folder2Size)) yield return size;
        yield return DateForm(r.Folder1Date);
        yield return DateForm(r.Folder2Date);
    }

    private static IEnumerable<string> SizeForms(long? size)
    {
        // A missing size yields nothing; otherwise the raw count comes first, then one rounded
        // unit form, so 1536 bytes gives "1536" and then (1536+1023)/1024 = 2, giving "2 KB".
        if (size is not { } bytes) yield break;
        yield return bytes.ToString();
        if (bytes == 0) { yield return "0 B"; yield break; }
        // Adding the divisor minus one makes the integer division round up; for 1048576 bytes, kb
        // = 1024, which is not under 1024, so mb = 1 and the result is "1 MB".
        var kb = (bytes + 1023) / 1024;
        if (kb < 1024) { yield return $"{kb} KB"; yield break; }
        var mb = (bytes + 1024L * 1024 - 1) / (1024L * 1024);
        if (mb < 1024) { yield return $"{mb} MB"; yield break; }
        yield return $"{(bytes + 1024L * 1024 * 1024 - 1) / (1024L * 1024 * 1024)} GB";
    }

    /// <summary>
    /// A missing date gives an empty string, so it neither matches nor adds any occurrences.
    /// </summary>
    private static string DateForm(DateTime? date) =>
        date is { } d ? d.ToString("yyyy-MM-dd HH:mm:ss") : string.Empty;

    private void UpdateSearchMatches()
    {
        _searchMatches.Clear();
        // The cursor resets to the first match on every rebuild, so any change to the search,
        // filter or rows restarts navigation from the top.
        _searchMatchIndex = 0;

        if (!string.IsNullOrWhiteSpace(SearchText))
        {
            var term = SearchText.Trim();
            // Row order (as displayed), then column order within the row and
            // occurrence order within the column — F1..F2 search direction.
            foreach (var r in _allResults.Where(ApplyFilter))
            {
                var rowHasMatch = false;
                foreach (var key in SearchColumns)
                {
                    // Each occurrence in a cell becomes its own match; for example, the term "ab"
                    // in "ab_ab.dll" adds indices 0 and 1 for that column.
                    var cellCount = CountOccurrences(CellText(r, key), term);
                    for (var i = 0; i < cellCount; i++)
                    {
                        _searchMatches.Add(new SearchMatch(r, key, i));
                        rowHasMatch = true;
                    }
                }

                // A row that matched only on a field with no grid column text
                // hit (relative path, result label, raw size) still gets a
                // single row-only match.
                if (!rowHasMatch)
                {
                    // An empty column key marks a match that points at the row only, not at a
                    // cell.
                    _searchMatches.Add(new SearchMatch(r, string.Empty, 0));
                }
            }
        }

        NotifySearchChanged();
    }

    // The rendered model-level text of a result for a given column key.
    private static string CellText(CompareResult r, string columnKey) => columnKey switch
    {
        "F1Path" => r.Folder1Path,
        "F1Size" => SizeText(r.Folder1Size),
        "F1Date" => DateForm(r.Folder1Date),
        "F1Version" => r.Folder1Version,
        "F2Path" => r.Folder2Path,
        "F2Size" => SizeText(r.Folder2Size),
        "F2Date" => DateForm(r.Folder2Date),
        "F2Version" => r.Folder2Version,
        _ => string.Empty,
    };

    // The rounded size rendering used for the size cells.
    private static string SizeText(long? size)
    {
        // Must give the same rounded text as the last form from SizeForms, or a row kept by the
        // filter on a size would find no cell occurrence here and fall back to a row-only match.
        if (size is not { } bytes) return string.Empty;
        if (bytes == 0) return "0 B";
        var kb = (bytes + 1023) / 1024;
        if (kb < 1024) return $"{kb} KB";
        var mb = (bytes + 1024L * 1024 - 1) / (1024L * 1024);
        return mb < 1024 ? $"{mb} MB" : $"{(bytes + 1024L * 1024 * 1024 - 1) / (1024L * 1024 * 1024)} GB";
    }

    // Counts the non-overlapping, case-insensitive occurrences of a search term.
    private static int CountOccurrences(string text, string term)
    {
        // An empty term returns 0 up front, because IndexOf would keep finding an empty string at
        // the same start and the loop would never advance.
        if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(term)) return 0;
        var count = 0;
        var start = 0;
        while ((start = text.IndexOf(term, start, System.StringComparison.OrdinalIgnoreCase)) >= 0)
        {
            count++;
            // Skipping past the whole term keeps the count non-overlapping: "aa" in "aaa" is found
            // at 0, the search resumes at 2 and finds nothing, giving 1.
            start += term.Length;
        }
        return count;
    }

    private void NotifySearchChanged()
    {
        // All six are raised together because each reads the same list and cursor.
        OnPropertyChanged(nameof(SearchMatchCount));
        OnPropertyChanged(nameof(SearchMatchIndex));
        OnPropertyChanged(nameof(SearchCounter));
        OnPropertyChanged(nameof(SearchPrimaryMatch));
        OnPropertyChanged(nameof(SearchPrimaryColumnKey));
        OnPropertyChanged(nameof(SearchPrimaryOccurrenceIndex));
    }

    partial void OnSearchTextChanged(string value)
    {
        // Runs after the generated setter has stored the new text, so ApplyFilter and
        // UpdateSearchMatches see the new value; the generator calls it only when the value
        // actually changes.
        FilteredResults.Refresh();
        UpdateSearchMatches();
    }
}
