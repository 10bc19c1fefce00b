/*
 * Splits DisplayText into runs around every case-insensitive occurrence of SearchTerm and gives
 * each matching run a background taken from a resource key. All six dependency properties share
 * one change callback, and DataContext changes call the same rebuild, so the inline list is
 * regenerated from scratch after any input changes. A block holds the selected hit only when
 * PrimaryRow is the very object in its DataContext and its ColumnKey equals PrimaryColumnKey;
 * there, the match whose zero-based position equals PrimaryOccurrenceIndex is marked active.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace FolderCompare.Controls
{
    /// <summary>
    /// TextBlock whose visible value can be highlighted via a search term.
    /// Exposes DisplayText and SearchTerm as dependency properties so they can be
    /// bound from XAML. The highlight is rebuilt whenever any of the properties or
    /// the DataContext changes.
    /// </summary>
    /// <remarks>
    /// The selected search hit is drawn with the <c>SearchActiveHitBrush</c> resource; all other
    /// matches use <c>SearchHitBrush</c>.
    /// </remarks>
    public class HighlightTextBlock : TextBlock
    {
        public static readonly DependencyProperty DisplayTextProperty =
            DependencyProperty.Register(
                nameof(DisplayText), typeof(string), typeof(HighlightTextBlock),
                new PropertyMetadata(string.Empty, Rebuild));

        public static readonly DependencyProperty SearchTermProperty =
            DependencyProperty.Register(
                nameof(SearchTerm), typeof(string), typeof(HighlightTextBlock),
                new PropertyMetadata(string.Empty, Rebuild));

        public string DisplayText
        {
            get => (string)GetValue(DisplayTextProperty);
            set => SetValue(DisplayTextProperty, value);
        }

        public string SearchTerm
        {
            get => (string)GetValue(SearchTermProperty);
            set => SetValue(SearchTermProperty, value);
        }

        /// <summary>
        /// Compared ordinally with PrimaryColumnKey to decide whether this block is the primary
        /// cell.
        /// </summary>
        public static readonly DependencyProperty ColumnKeyProperty =
            DependencyProperty.Register(
                nameof(ColumnKey), typeof(string), typeof(HighlightTextBlock),
                new PropertyMetadata(string.Empty, Rebuild));

        public string ColumnKey
        {
            get => (string)GetValue(ColumnKeyProperty);
            set => SetValue(ColumnKeyProperty, value);
        }

        /// <summary>
        /// Compared with DataContext by reference, so a distinct but equal row object never makes
        /// this block the primary cell.
        /// </summary>
        public static readonly DependencyProperty PrimaryRowProperty =
            DependencyProperty.Register(
                nameof(PrimaryRow), typeof(object), typeof(HighlightTextBlock),
                new PropertyMetadata(null, Rebuild));

        public static readonly DependencyProperty PrimaryColumnKeyProperty =
            DependencyProperty.Register(
                nameof(PrimaryColumnKey), typeof(string), typeof(HighlightTextBlock),
                new PropertyMetadata(string.Empty, Rebuild));

        /// <summary>
        /// Zero-based count of matches within the primary cell: for "abcabc" and term "bc", 1
        /// selects the hit at index 4.
        /// </summary>
        public static readonly DependencyProperty PrimaryOccurrenceIndexProperty =
            DependencyProperty.Register(
                nameof(PrimaryOccurrenceIndex), typeof(int), typeof(HighlightTextBlock),
                new PropertyMetadata(0, Rebuild));

        public object? PrimaryRow
        {
            get => GetValue(PrimaryRowProperty);
            set => SetValue(PrimaryRowProperty, value);
        }

        public string PrimaryColumnKey
        {
            get => (string)GetValue(PrimaryColumnKeyProperty);
            set => SetValue(PrimaryColumnKeyProperty, value);
        }

        public int PrimaryOccurrenceIndex
        {
            get => (int)GetValue(PrimaryOccurrenceIndexProperty);
            set => SetValue(PrimaryOccurrenceIndexProperty, value);
        }

        /// <summary>
        /// One callback for every property; the cast holds because the properties are registered
        /// only on this type.
        /// </summary>
        private static void Rebuild(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => ((HighlightTextBlock)d).RebuildInlines();

        public HighlightTextBlock()
        {
            // The primary-cell test reads DataContext, which none of the property callbacks watch,
            // so a new data item needs its own rebuild.
            DataContextChanged += (_, _) => RebuildInlines();
        }

        private void RebuildInlines()
        {
            var value = DisplayText ?? string.Empty;
            var term  = SearchTerm  ?? string.Empty;

            // Clearing first keeps repeated rebuilds from appending to the previous runs.
            Inlines.Clear();

            // Without this guard an empty term would make IndexOf return pos each time and the
            // loop would never advance. An empty DisplayText still gets one empty run here, while
            // with a non-empty term it gets no runs at all.
            if (string.IsNullOrEmpty(term))
            {
                Inlines.Add(new Run(value));
                return;
            }

            bool isPrimaryCell = PrimaryRow != null
                                 && ReferenceEquals(PrimaryRow, DataContext)
                                 && string.Equals(ColumnKey, PrimaryColumnKey, StringComparison.Ordinal);
            int occurrence = 0;

            // Example: "Report.txt" with term "rt" yields "Repo", a highlighted "rt", then ".txt"
            // once IndexOf from 6 finds nothing.
            int pos = 0;
            while (pos < value.Length)
            {
                var idx = value.IndexOf(term, pos, StringComparison.OrdinalIgnoreCase);
                if (idx < 0)
                {
                    Inlines.Add(new Run(value[pos..]));
                    break;
                }

                if (idx > pos)
                    Inlines.Add(new Run(value[pos..idx]));

                // Slicing the value rather than reusing the term keeps the displayed casing, so
                // "RT" stays "RT" for the term "rt".
                var run = new Run(value[idx..(idx + term.Length)]);
                // A resource reference, not a fixed brush, so hit colours follow the palette when
                // ThemeManager replaces the merged dictionary.
                run.SetResourceReference(
                    Run.BackgroundProperty,
                    isPrimaryCell && occurrence == PrimaryOccurrenceIndex
                        ? "SearchActiveHitBrush"
                        : "SearchHitBrush");
                Inlines.Add(run);

                occurrence++;
                // Resuming after the whole match keeps hits from overlapping: "aaa" with "aa"
                // gives one hit and a trailing "a".
                pos = idx + term.Length;
            }
        }
    }
}
