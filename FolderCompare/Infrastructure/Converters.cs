/*
 * Value converters for WPF bindings that turn booleans, nulls, strings, status and log-level
 * enums, byte counts and timestamps into visibility, brushes or display text. None of them holds
 * state. Most are one-way and return Binding.DoNothing from ConvertBack, so the binding leaves the
 * source untouched; only the two boolean visibility converters map back. Brush converters build a
 * new brush on every call, and input of an unexpected type gets a fixed default instead of an
 * exception.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace FolderCompare.Infrastructure
{
    /// <summary>True → Visible, False → Collapsed.</summary>
    public class BoolToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// The pattern `is true` matches only a boxed true; null, false or any non-bool value gives
        /// Collapsed.
        /// </summary>
        public object Convert(object? v, Type t, object? p, CultureInfo c)
            => v is true ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Only Visible maps back to true, so Hidden also comes back as false.
        /// </summary>
        public object ConvertBack(object? v, Type t, object? p, CultureInfo c)
            => v is Visibility vis && vis == Visibility.Visible;
    }

    /// <summary>True → Collapsed, False → Visible (inverted).</summary>
    public class InverseBoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object? v, Type t, object? p, CultureInfo c)
            => v is true ? Visibility.Collapsed : Visibility.Visible;

        /// <summary>
        /// Only Collapsed maps back to true; Hidden and Visible both give false.
        /// </summary>
        public object ConvertBack(object? v, Type t, object? p, CultureInfo c)
            => v is Visibility vis && vis == Visibility.Collapsed;
    }

    /// <summary>null → Collapsed, not null → Visible.</summary>
    public class NullToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Any non-null value, including false or an empty string, counts as present.
        /// </summary>
        public object Convert(object? v, Type t, object? p, CultureInfo c)
            => v == null ? Visibility.Collapsed : Visibility.Visible;

        public object ConvertBack(object? v, Type t, object? p, CultureInfo c)
            => System.Windows.Data.Binding.DoNothing;
    }

    /// <summary>ViewMode string → Visible when it matches the parameter.</summary>
    public class ViewModeToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Both value and parameter must be strings and equal case-sensitively; a missing
        /// ConverterParameter always collapses.
        /// </summary>
        public object Convert(object? v, Type t, object? p, CultureInfo c)
            => v is string s && p is string key && s == key
                ? Visibility.Visible
                : Visibility.Collapsed;

        public object ConvertBack(object? v, Type t, object? p, CultureInfo c)
            => System.Windows.Data.Binding.DoNothing;
    }

    /// <summary>CompareStatus → Background color.</summary>
    public class ResultToBackgroundConverter : IValueConverter
    {
        public object Convert(object? v, Type t, object? p, CultureInfo c)
        {
            if (v is Models.CompareStatus status)
            {
                // Every status other than Same, including both folder-only cases, gets the second
                // brush.
                return status == Models.CompareStatus.Same
                    ? new System.Windows.Media.SolidColorBrush(
                        System.Windows.Media.Color.FromRgb(200, 230, 201))   // light green
                    : new System.Windows.Media.SolidColorBrush(
                        System.Windows.Media.Color.FromRgb(255, 205, 210));  // light red
            }
            // Non-status input, such as null, falls back to white.
            return System.Windows.Media.Brushes.White;
        }

        public object ConvertBack(object? v, Type t, object? p, CultureInfo c)
            => System.Windows.Data.Binding.DoNothing;
    }

    /// <summary>CompareStatus → Foreground (text) color.</summary>
    public class ResultToForegroundConverter : IValueConverter
    {
        public object Convert(object? v, Type t, object? p, CultureInfo c)
        {
            if (v is Models.CompareStatus status)
            {
                // Same split as the background converter: Same gets the first brush, every other
                // status the second.
                return status == Models.CompareStatus.Same
                    ? new System.Windows.Media.SolidColorBrush(
                        System.Windows.Media.Color.FromRgb(27, 94, 32))
                    : new System.Windows.Media.SolidColorBrush(
                        System.Windows.Media.Color.FromRgb(183, 28, 28));
            }
            return System.Windows.Media.Brushes.Black;
        }

        public object ConvertBack(object? v, Type t, object? p, CultureInfo c)
            => System.Windows.Data.Binding.DoNothing;
    }

    /// <summary>long bytes → human-readable size string (KB, MB or GB, rounded up).</summary>
    public class FileSizeConverter : IValueConverter
    {
        public object Convert(object? v, Type t, object? p, CultureInfo c)
        {
            // Only a boxed long is formatted; an int or null value shows nothing.
            if (v is not long bytes) return string.Empty;
            // Zero is the only value shown in bytes; any positive count below 1 KB rounds up to "1
            // KB".
            if (bytes == 0) return "0 B";
            const long KB = 1024, MB = KB * 1024, GB = MB * 1024;
            // Adding KB - 1 before dividing rounds up: 1 gives 1 KB and 1536 gives 2 KB.
            var kb = (bytes + KB - 1) / KB;   // round up
            // 1048576 bytes makes kb exactly 1024, so it falls through and shows "1 MB".
            if (kb < 1024) return $"{kb} KB";
            var mb = (bytes + MB - 1) / MB;
            if (mb < 1024) return $"{mb} MB";
            // There is no larger unit, so sizes far beyond a gigabyte stay in GB, such as "1100
            // GB".
            return $"{(bytes + GB - 1) / GB} GB";
        }

        public object ConvertBack(object? v, Type t, object? p, CultureInfo c)
            => System.Windows.Data.Binding.DoNothing;
    }

    /// <summary>DateTime → formatted date/time string.</summary>
    public class DateTimeConverter : IValueConverter
    {
        public object Convert(object? v, Type t, object? p, CultureInfo c)
        {
            if (v is not DateTime dt) return string.Empty;
            // The culture argument c is not used, and the value is formatted without converting
            // its time zone.
            return dt.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public object ConvertBack(object? v, Type t, object? p, CultureInfo c)
            => System.Windows.Data.Binding.DoNothing;
    }

    /// <summary>IsFolder bool → folder/file icon string.</summary>
    public class FolderIconConverter : IValueConverter
    {
        /// <summary>
        /// Only a boxed true selects the folder glyph; false, null or any other value gives the
        /// file glyph.
        /// </summary>
        public object Convert(object? v, Type t, object? p, CultureInfo c)
            => v is true ? "📁" : "📄";

        public object ConvertBack(object? v, Type t, object? p, CultureInfo c)
            => System.Windows.Data.Binding.DoNothing;
    }

    /// <summary>LogLevel → foreground color for the log viewer.</summary>
    public class LogLevelToColorConverter : IValueConverter
    {
        public object Convert(object? v, Type t, object? p, CultureInfo c)
        {
            if (v is Models.LogLevel level)
            {
                // Info and any unlisted value fall into the default arm, which uses the same
                // colour as non-level input below.
                return level switch
                {
                    Models.LogLevel.Success  => new System.Windows.Media.SolidColorBrush(
                        System.Windows.Media.Color.FromRgb(46, 125, 50)),
                    Models.LogLevel.Warning  => new System.Windows.Media.SolidColorBrush(
                        System.Windows.Media.Color.FromRgb(230, 81, 0)),
                    Models.LogLevel.Error    => new System.Windows.Media.SolidColorBrush(
                        System.Windows.Media.Color.FromRgb(198, 40, 40)),
                    _                        => new System.Windows.Media.SolidColorBrush(
                        System.Windows.Media.Color.FromRgb(21, 101, 192))
                };
            }
            return new System.Windows.Media.SolidColorBrush(
                System.Windows.Media.Color.FromRgb(21, 101, 192));
        }

        public object ConvertBack(object? v, Type t, object? p, CultureInfo c)
            => System.Windows.Data.Binding.DoNothing;
    }
}
