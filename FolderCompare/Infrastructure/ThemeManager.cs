/*
 * Switches between two colour resource dictionaries and keeps the choice in a small JSON text file
 * under the user's application data folder. Apply replaces position 0 of the application's merged
 * dictionaries, so dynamically referenced resources pick up the new palette, and records the theme
 * in Current. Toggle flips and saves it, and LoadSaved reads it back.
 */
using System;
using System.IO;
using System.Windows;

namespace FolderCompare.Infrastructure
{
    public enum AppTheme { Light, Dark }

    /// <summary>
    /// Switches the palette by swapping the first merged dictionary.
    /// </summary>
    public static class ThemeManager
    {
        private const string LightUri = "pack://application:,,,/Resources/LightColors.xaml";
        private const string DarkUri  = "pack://application:,,,/Resources/DarkColors.xaml";

        public static AppTheme Current { get; private set; } = AppTheme.Light;

        public static void Apply(AppTheme theme)
        {
            var app = Application.Current;
            // Without an application object nothing changes, and Current keeps its old value.
            if (app == null) return;

            var dict = new ResourceDictionary
            {
                Source = new Uri(theme == AppTheme.Dark ? DarkUri : LightUri, UriKind.Absolute)
            };

            // Position 0 is taken to hold the palette; merged dictionaries at later positions stay
            // untouched.
            if (app.Resources.MergedDictionaries.Count == 0)
                app.Resources.MergedDictionaries.Add(dict);
            else
                app.Resources.MergedDictionaries[0] = dict;

            Current = theme;
        }

        public static void Toggle()
        {
            Apply(Current == AppTheme.Dark ? AppTheme.Light : AppTheme.Dark);
            Save();
        }

        private static string SettingsPath =>
            Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "Solvelix Folder Compare", "theme.json");

        public static void Save()
        {
            try
            {
                var dir = Path.GetDirectoryName(SettingsPath);
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                // The text is built by hand and can only hold "Dark" or "Light".
                File.WriteAllText(SettingsPath,
                    "{ \"Theme\": \"" + (Current == AppTheme.Dark ? "Dark" : "Light") + "\" }");
            }
            catch { /* best effort */ }
        }

        public static void LoadSaved()
        {
            try
            {
                // Any occurrence of the quoted word Dark, in any case, selects Dark; a missing
                // file, other content or a read error ends in Light.
                if (File.Exists(SettingsPath) &&
                    File.ReadAllText(SettingsPath).IndexOf("\"Dark\"", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    Apply(AppTheme.Dark);
                    return;
                }
            }
            catch { /* fall through to default */ }
            // Light is applied explicitly, so a palette dictionary is loaded even when no setting
            // was saved.
            Apply(AppTheme.Light);
        }
    }
}
