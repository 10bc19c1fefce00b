using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;

namespace FolderCompare.Views;

/// <summary>
/// Help window; its hyperlinks open in the default browser.
/// </summary>
public partial class HelpWindow : Window
{
    /// <summary>Initialises the help window component.</summary>
    public HelpWindow()
    {
        InitializeComponent();
    }

    /// <summary>Closes the window when the Close button is clicked.</summary>
    private void Close_Click(object sender, RoutedEventArgs e) => Close();

    /// <summary>Opens the hyperlink URL in the default browser.</summary>
    private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
    {
        // UseShellExecute = true lets the shell open the URL in the default browser. With false,
        // Process.Start would try to run it as an executable.
        Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
        // Marks the link as handled so the Hyperlink does not try to navigate by itself.
        e.Handled = true;
    }
}
