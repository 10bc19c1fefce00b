using System.Windows;
using System.Windows.Controls;

namespace FolderCompare.Views;

public partial class ToolbarView : UserControl
{
    public event System.EventHandler? HelpRequested;

    public ToolbarView()
    {
        InitializeComponent();
    }

    public void FocusSearchBox()
    {
        SearchBox.Focus();
        // Selecting all lets the next keystroke replace the previous query.
        SearchBox.SelectAll();
    }

    private void Help_Click(object sender, RoutedEventArgs e)
    {
        // Does nothing without a subscriber.
        HelpRequested?.Invoke(this, System.EventArgs.Empty);
    }
}
