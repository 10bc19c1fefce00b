/*
 * Lets a DataGrid's rows be reordered by dragging. Setting the attached IsEnabled flag subscribes
 * three handlers to the grid, and clearing it unsubscribes them. Mouse-down records the row under
 * the pointer and its index in static fields shared by every grid using the behaviour, mouse-move
 * starts a move drag carrying that row's item, and drop moves the item inside the grid's
 * ObservableCollection. With any other ItemsSource type, a drop only clears the recorded source.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using FolderCompare.Models;

namespace FolderCompare.Infrastructure
{
    /// <summary>
    /// Attached behavior for drag-and-drop row reordering in a DataGrid.
    /// Usage: local:DragDropBehavior.IsEnabled="True" on the DataGrid.
    /// </summary>
    public static class DragDropBehavior
    {
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(DragDropBehavior),
                new PropertyMetadata(false, OnIsEnabledChanged));

        /// <summary>
        /// Static, so a single drag is tracked at a time across all grids that use the behaviour.
        /// </summary>
        private static DataGridRow? _dragSource;
        private static int _dragSourceIndex;

        public static bool GetIsEnabled(DependencyObject obj) => (bool)obj.GetValue(IsEnabledProperty);
        public static void SetIsEnabled(DependencyObject obj, bool value) => obj.SetValue(IsEnabledProperty, value);

        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not DataGrid grid) return;

            if ((bool)e.NewValue)
            {
                grid.PreviewMouseLeftButtonDown += Grid_MouseDown;
                grid.PreviewMouseMove += Grid_MouseMove;
                grid.Drop += Grid_Drop;
                grid.AllowDrop = true;
            }
            else
            {
                grid.PreviewMouseLeftButtonDown -= Grid_MouseDown;
                grid.PreviewMouseMove -= Grid_MouseMove;
                grid.Drop -= Grid_Drop;
            }
        }

        private static void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // OriginalSource is the innermost element hit; walking up finds its row. Clicks on
            // headers or empty space give null and index -1, so no drag starts.
            _dragSource = FindAncestor<DataGridRow>((DependencyObject)e.OriginalSource);
            _dragSourceIndex = _dragSource != null
                ? ((DataGrid)sender).ItemContainerGenerator.IndexFromContainer(_dragSource)
                : -1;
        }

        private static void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && _dragSource != null)
            {
                // DoDragDrop runs its own loop and returns only after the drag ends.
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
            // -1 means the target has no generated container; the same index means a row dropped
            // on itself, which changes nothing.
            if (targetIndex < 0 || targetIndex == _dragSourceIndex) return;

            if (grid.ItemsSource is ObservableCollection<CompareResult> collection)
            {
                // Row indexes follow the grid's sorted view, so both positions are taken from the
                // collection itself.
                var item = (CompareResult)_dragSource.DataContext;
                int sourceIndex = collection.IndexOf(item);
                targetIndex = collection.IndexOf((CompareResult)targetRow.DataContext);
                // Insert uses the target's index from before removal: in A,B,C,D, A dropped on C
                // gives B,C,A,D, while D dropped on B gives A,D,B,C.
                collection.RemoveAt(sourceIndex);
                collection.Insert(targetIndex, item);
            }

            // Clearing stops later mouse moves from starting a new drag without a fresh
            // mouse-down.
            _dragSource = null;
        }

        /// <summary>
        /// Checks the starting element itself before its parents and returns null once the visual
        /// tree has no further parent.
        /// </summary>
        private static T? FindAncestor<T>(DependencyObject? current) where T : DependencyObject
        {
            while (current != null)
            {
                if (current is T ancestor) return ancestor;
                current = VisualTreeHelper.GetParent(current);
            }
            return null;
        }
    }
}
