/*
 * WPF helpers for a folder-comparison view. An attached behavior lets a DataGrid bound to an
 * ObservableCollection<CompareResult> reorder rows by dragging. A TextBlock subclass rebuilds its
 * inlines to highlight case-insensitive search matches, with one chosen occurrence shown in a
 * stronger color. The rest are value converters for visibility, status colors, file sizes, dates,
 * icons and log levels. Drag state lives in static fields shared by every grid using the behavior,
 * so a press must be recorded before a move can start a drag or a drop can act on it.
 */
using FolderCompare.Models;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace FolderCompare.Helpers
{
    // --- ویژگی Drag & Drop برای جابجایی ردیف‌ها ---
    public static class DragDropBehavior
    {
        /// <summary>
        /// When set true on a DataGrid, it hooks the press, move and drop handlers and sets
        /// AllowDrop. When set false, it unhooks them. On any element that is not a DataGrid,
        /// setting it does nothing.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(DragDropBehavior), new PropertyMetadata(false, OnIsEnabledChanged));

        public static bool GetIsEnabled(DependencyObject obj) => (bool)obj.GetValue(IsEnabledProperty);
        public static void SetIsEnabled(DependencyObject obj, bool value) => obj.SetValue(IsEnabledProperty, value);

        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DataGrid dg)
            {
                if ((bool)e.NewValue)
                {
                    dg.PreviewMouseLeftButtonDown += Grid_MouseDown;
                    dg.PreviewMouseMove += Grid_MouseMove;
                    dg.Drop += Grid_Drop;
                    dg.AllowDrop = true;
                }
                else
                {
                    dg.PreviewMouseLeftButtonDown -= Grid_MouseDown;
                    dg.PreviewMouseMove -= Grid_MouseMove;
                    dg.Drop -= Grid_Drop;
                }
            }
        }

        /// <summary>
        /// Static, so one pending drag is shared across all grids. It is set on every press and
        /// reset to null only when a drop passes every check and index test.
        /// </summary>
        private static DataGridRow _dragSource;
        /// <summary>
        /// This is the row's position in the grid's displayed order, or -1 when the press was not
        /// on a row.
        /// </summary>
        private static int _dragSourceIndex;

        /// <summary>
        /// The source row and its index are captured here, at press time. The drop later checks the
        /// row against the dragged data and moves its item by its place in the collection.
        /// </summary>
        private static void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Presses on headers or empty space find no row and leave null, which stops
            // Grid_MouseMove from starting a drag.
            _dragSource = FindAncestor<DataGridRow>((DependencyObject)e.OriginalSource);
            _dragSourceIndex = _dragSource != null ? ((DataGrid)sender).ItemContainerGenerator.IndexFromContainer(_dragSource) : -1;
        }

        private static void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            // The row's DataContext becomes the drag payload, and Grid_Drop compares it by
            // reference. DoDragDrop does not return until the drop completes or is cancelled.
            if (e.LeftButton == MouseButtonState.Pressed && _dragSource != null)
            {
                DragDrop.DoDragDrop(_dragSource, _dragSource.DataContext, DragDropEffects.Move);
            }
        }

        private static void Grid_Drop(object sender, DragEventArgs e)
        {
            if (sender is not DataGrid grid) return;
            var targetRow = FindAncestor<DataGridRow>((DependencyObject)e.OriginalSource);
            // The static source is only this drop's row when it belongs to this grid and is the
            // dragged data; a row from another grid, or outside data after a click, moves nothing.
            if (targetRow == null || _dragSource == null
                || ItemsControl.ItemsControlFromItemContainer(_dragSource) != grid
                || e.Data.GetData(typeof(CompareResult)) != _dragSource.DataContext) return;

            int targetIndex = grid.ItemContainerGenerator.IndexFromContainer(targetRow);
            // Equal indexes mean the row was dropped on itself. For example, pressing row 2 and
            // dropping on row 2 moves nothing.
            if (targetIndex < 0 || targetIndex == _dragSourceIndex) return;

            // If ItemsSource is any other type, nothing moves, but the pending drag is still
            // cleared below.
            if (grid.ItemsSource is System.Collections.ObjectModel.ObservableCollection<CompareResult> items)
            {
                // Row indexes follow the grid's sorted view, so both positions are taken from the
                // collection itself.
                var item = (CompareResult)_dragSource.DataContext;
                // Example with items [A,B,C,D]: dragging A (0) onto C (2) removes A to give
                // [B,C,D], then inserts at 2 to give [B,C,A,D], so A lands after C. Dragging D (3)
                // onto B (1) gives [A,B,C], then [A,D,B,C], so D lands before B.
                int sourceIndex = items.IndexOf(item);
                targetIndex = items.IndexOf((CompareResult)targetRow.DataContext);
                items.RemoveAt(sourceIndex);
                items.Insert(targetIndex, item);
            }
            _dragSource = null;
        }

        /// <summary>
        /// Checks the starting element first, so it returns that element if it is already a T.
        /// Otherwise it climbs visual parents and returns null when the root is passed without a
        /// match.
        /// </summary>
        private static T FindAncestor<T>(DependencyObject current) where T : DependencyObject
        {
            while (current != null)
            {
                if (current is T ancestor) return ancestor;
                current = VisualTreeHelper.GetParent(current);
            }
            return null;
        }
    }

    // --- کنترل نمایش متن با هایلایت ---
    public class HighlightTextBlock : TextBlock
    {
        /// <summary>
        /// All four properties share the Rebuild callback, so changing any one of them regenerates
        /// every inline from scratch.
        /// </summary>
        public static readonly DependencyProperty DisplayTextProperty = DependencyProperty.Register(
            "DisplayText", typeof(string), typeof(HighlightTextBlock), new PropertyMetadata(string.Empty, Rebuild));

        public static readonly DependencyProperty SearchTermProperty = DependencyProperty.Register(
            "SearchTerm", typeof(string), typeof(HighlightTextBlock), new PropertyMetadata(string.Empty, Rebuild));

        public static readonly DependencyProperty PrimaryMatchTextProperty = DependencyProperty.Register(
            "PrimaryMatchText", typeof(string), typeof(HighlightTextBlock), new PropertyMetadata(string.Empty, Rebuild));

        public static readonly DependencyProperty PrimaryOccurrenceIndexProperty = DependencyProperty.Register(
            "PrimaryOccurrenceIndex", typeof(int), typeof(HighlightTextBlock), new PropertyMetadata(0, Rebuild));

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

        public string PrimaryMatchText
        {
            get => (string)GetValue(PrimaryMatchTextProperty);
            set => SetValue(PrimaryMatchTextProperty, value);
        }

        public int PrimaryOccurrenceIndex
        {
            get => (int)GetValue(PrimaryOccurrenceIndexProperty);
            set => SetValue(PrimaryOccurrenceIndexProperty, value);
        }

        private static void Rebuild(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((HighlightTextBlock)d).RebuildInlines();
        }

        private void RebuildInlines()
        {
            string text = DisplayText ?? string.Empty;
            string term = SearchTerm ?? string.Empty;
            // Old runs are cleared first, so each rebuild reflects only the current property
            // values.
            Inlines.Clear();
            // With no search term, the text appears as a single unhighlighted run. Empty text with
            // a term produces no inlines at all.
            if (string.IsNullOrEmpty(term))
            {
                Inlines.Add(new Run(text));
                return;
            }

            // Orange highlighting applies only when the whole text equals PrimaryMatchText,
            // ignoring case. Even then, only the occurrence numbered PrimaryOccurrenceIndex
            // (zero-based) gets orange; all other matches get yellow.
            var isPrimary = !string.IsNullOrEmpty(PrimaryMatchText) &&
                            text.Equals(PrimaryMatchText, StringComparison.OrdinalIgnoreCase);
            var primaryBrush = new SolidColorBrush(Color.FromRgb(255, 165, 0));
            var plainBrush = new SolidColorBrush(Color.FromRgb(255, 241, 118));

            // index is the scan position and matchIndex counts matches. Example: text "abcabc",
            // term "ABC", primary index 1. The first match is at 0 and is yellow, so index becomes
            // 3. The second match is at 3 and is orange, so index becomes 6 and the loop ends.
            var index = 0;
            var matchIndex = 0;
            while (index < text.Length)
            {
                int found = text.IndexOf(term, index, StringComparison.OrdinalIgnoreCase);
                if (found < 0)
                {
                    Inlines.Add(new Run(text.Substring(index)));
                    break;
                }

                if (found > index)
                {
                    Inlines.Add(new Run(text.Substring(index, found - index)));
                }

                var isActivePrimary = isPrimary && matchIndex == PrimaryOccurrenceIndex;
                // The highlighted run takes its characters from the text, so the original casing
                // is kept rather than the term's.
                var hl = new Run(text.Substring(found, term.Length))
                {
                    Background = isActivePrimary ? primaryBrush : plainBrush
                };
                Inlines.Add(hl);
                matchIndex++;

                // Scanning resumes after the match, so matches never overlap. For example, "aaa"
                // with the term "aa" yields one match, followed by a plain "a".
                index = found + term.Length;
            }
        }
    }

    // --- Converterهای استاندارد ---
    public class BoolToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// ConvertBack returns true only for Visible. Collapsed and Hidden both map to false.
        /// </summary>
        public object Convert(object v, Type t, object p, CultureInfo c) => v is bool b && b ? Visibility.Visible : Visibility.Collapsed;
        public object ConvertBack(object v, Type t, object p, CultureInfo c) => v is Visibility vis && vis == Visibility.Visible;
    }

    public class InverseBoolToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// This mirrors the converter above: true hides the element, and ConvertBack returns true
        /// only for Collapsed.
        /// </summary>
        public object Convert(object v, Type t, object p, CultureInfo c) => v is bool b && b ? Visibility.Collapsed : Visibility.Visible;
        public object ConvertBack(object v, Type t, object p, CultureInfo c) => v is Visibility vis && vis == Visibility.Collapsed;
    }

    public class NullToVisibilityConverter : IValueConverter
    {
        public object Convert(object v, Type t, object p, CultureInfo c) => v == null ? Visibility.Collapsed : Visibility.Visible;
        public object ConvertBack(object v, Type t, object p, CultureInfo c) => Binding.DoNothing;
    }

    public class ViewModeToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// The element is shown only when the bound value and the ConverterParameter are both
        /// strings and are exactly equal, including case.
        /// </summary>
        public object Convert(object v, Type t, object p, CultureInfo c) => (v is string mode && p is string target && mode == target) ? Visibility.Visible : Visibility.Collapsed;
        public object ConvertBack(object v, Type t, object p, CultureInfo c) => Binding.DoNothing;
    }

    public class ResultToBackgroundConverter : IValueConverter
    {
        public object Convert(object v, Type t, object p, CultureInfo c)
        {
            if (v is CompareStatus s)
            {
                // Match gives green and every other status gives red. A value that is not a
                // CompareStatus falls back to white.
                return s == CompareStatus.Match ? new SolidColorBrush(Color.FromRgb(200, 230, 201)) : new SolidColorBrush(Color.FromRgb(255, 205, 210));
            }
            return Brushes.White;
        }
        public object ConvertBack(object v, Type t, object p, CultureInfo c) => Binding.DoNothing;
    }

    public class ResultToForegroundConverter : IValueConverter
    {
        public object Convert(object v, Type t, object p, CultureInfo c)
        {
            if (v is CompareStatus s)
            {
                // Uses the same status split as the background converter, with darker shades for
                // readable text.
                return s == CompareStatus.Match ? new SolidColorBrush(Color.FromRgb(27, 94, 32)) : new SolidColorBrush(Color.FromRgb(183, 28, 28));
            }
            return Brushes.Black;
        }
        public object ConvertBack(object v, Type t, object p, CultureInfo c) => Binding.DoNothing;
    }

    public class FileSizeConverter : IValueConverter
    {
        public object Convert(object v, Type t, object p, CultureInfo c)
        {
            // Only a boxed long is accepted. An int or a null yields an empty string.
            if (v is not long bytes)
                return string.Empty;

            if (bytes == 0) return "0 B";
            // Each unit rounds up. For example, 1 byte shows "1 KB" and 1500 bytes gives 2523/1024
            // = "2 KB". At 1,048,576 bytes the KB value reaches 1024, so the next step gives "1
            // MB".
            var kb = (bytes + 1023) / 1024;
            if (kb < 1024) return $"{kb} KB";
            // bytes is a long, so these sums are computed as long even though the divisors are int
            // constants.
            var mb = (bytes + (1024 * 1024) - 1) / (1024 * 1024);
            if (mb < 1024) return $"{mb} MB";
            var gb = (bytes + (1024 * 1024 * 1024) - 1) / (1024 * 1024 * 1024);
            return $"{gb} GB";
        }
        public object ConvertBack(object v, Type t, object p, CultureInfo c) => Binding.DoNothing;
    }

    public class DateTimeConverter : IValueConverter
    {
        public object Convert(object v, Type t, object p, CultureInfo c)
        {
            if (v is not DateTime dt)
                return string.Empty;

            // The result uses the current thread culture rather than the binding's culture
            // argument.
            return dt.ToString("yyyy-MM-dd HH:mm:ss");
        }
        public object ConvertBack(object v, Type t, object p, CultureInfo c) => Binding.DoNothing;
    }

    public class FolderIconConverter : IValueConverter
    {
        /// <summary>
        /// true gives the folder glyph. False, null or any other value gives the document glyph.
        /// </summary>
        public object Convert(object v, Type t, object p, CultureInfo c) => v is bool b && b ? "📁" : "📄";
        public object ConvertBack(object v, Type t, object p, CultureInfo c) => Binding.DoNothing;
    }

    public class LogLevelToColorConverter : IValueConverter
    {
        public object Convert(object v, Type t, object p, CultureInfo c)
        {
            if (v is LogLevel l)
            {
                // Success, Warning and Error each get their own color. Any other level, and any
                // input that is not a LogLevel, gets the same blue.
                return l switch
                {
                    LogLevel.Success => new SolidColorBrush(Color.FromRgb(46, 125, 50)),
                    LogLevel.Warning => new SolidColorBrush(Color.FromRgb(230, 81, 0)),
                    LogLevel.Error => new SolidColorBrush(Color.FromRgb(198, 40, 40)),
                    _ => new SolidColorBrush(Color.FromRgb(21, 101, 192))
                };
            }
            return new SolidColorBrush(Color.FromRgb(21, 101, 192));
        }
        public object ConvertBack(object v, Type t, object p, CultureInfo c) => Binding.DoNothing;
    }
}
