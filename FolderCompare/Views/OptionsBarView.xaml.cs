using System.Windows.Controls;

namespace FolderCompare.Views;

/// <summary>Code-behind for <see cref="OptionsBarView"/>; contains no event handlers.</summary>
public partial class OptionsBarView : UserControl
{
    /// <summary>Initialises the component.</summary>
    public OptionsBarView()
    {
        // Must run first so that the elements declared in XAML exist.
        InitializeComponent();
    }
}
