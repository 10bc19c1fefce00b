/*
 * Code-behind for a comparison tree control; it only loads its XAML markup.
 */
using System.Windows.Controls;

namespace FolderCompare.Views;

public partial class ComparisonTreeView : UserControl
{
    public ComparisonTreeView()
    {
        InitializeComponent();
    }
}
