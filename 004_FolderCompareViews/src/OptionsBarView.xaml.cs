/*
 * Code-behind for an options bar control that only loads its XAML markup.
 */
using System.Windows.Controls;

namespace FolderCompare.Views;

public partial class OptionsBarView : UserControl
{
    public OptionsBarView()
    {
        InitializeComponent();
    }
}
