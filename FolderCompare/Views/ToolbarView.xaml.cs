/*
 * Toolbar code-behind that raises plain events for help, settings and theme clicks so a host can
 * react, and exposes methods to focus the search box and relabel the theme button.
 */
using System.Windows;
using System.Windows.Controls;

namespace FolderCompare.Views;

public partial class ToolbarView : UserControl
{
    /// <summary>
    /// Raised with empty arguments; when nothing is subscribed, a click does nothing.
    /// </summary>
    public event System.EventHandler? HelpRequested;
    public event System.EventHandler? SettingsRequested;
    public event System.EventHandler? ThemeToggleRequested;

    public ToolbarView()
    {
        InitializeComponent();
    }

    public void FocusSearchBox()
    {
        SearchBox.Focus();
        // Selecting the current text lets new typing replace the previous query.
        SearchBox.SelectAll();
    }

    /// <summary>
    /// The button names the theme it switches to, so it reads the opposite of the current one.
    /// </summary>
    public void SetThemeLabel(bool isDark) => ThemeButton.Content = isDark ? "Light Theme" : "Dark Theme";

    private void Help_Click(object sender, RoutedEventArgs e)
    {
        HelpRequested?.Invoke(this, System.EventArgs.Empty);
    }

    private void Settings_Click(object sender, RoutedEventArgs e)
    {
        SettingsRequested?.Invoke(this, System.EventArgs.Empty);
    }

    private void Theme_Click(object sender, RoutedEventArgs e)
    {
        ThemeToggleRequested?.Invoke(this, System.EventArgs.Empty);
    }
}
