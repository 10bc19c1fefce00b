/*
 * Code-behind that only loads the comparison tree view's XAML-defined layout.
 */
using System.Windows.Controls;

namespace FolderCompare.Views;

public partial class ComparisonTreeView : UserControl
{
    public ComparisonTreeView() => InitializeComponent();
}
