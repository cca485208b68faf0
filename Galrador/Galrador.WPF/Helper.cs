/*
 * Extension methods for WPF's DataGrid: the row and cell containers by index, the selected row,
 * whether an edit is open, and the first visual child of a type.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Galrador.WPF
{
    public static class Helper
    {
        public static T GetVisualChild<T>(this Visual parent) where T : Visual
        {
            return WPFUtils.FindVisualChild<T>(parent);
        }

        public static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            return WPFUtils.FindVisualParent<T>(child);
        }

        /// <summary>
        /// The row at the index; a row not yet generated is scrolled into view first.
        /// </summary>
        public static DataGridRow GetRow(this DataGrid grid, int index)
        {
            DataGridRow row = grid.ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow;
            if (row == null)
            {
                grid.UpdateLayout();
                grid.ScrollIntoView(grid.Items[index]);
                row = grid.ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow;
            }
            return row;
        }

        public static DataGridRow GetSelectedRow(this DataGrid grid)
        {
            return grid.ItemContainerGenerator.ContainerFromItem(grid.SelectedItem) as DataGridRow;
        }

        /// <summary>
        /// The cell at a row index and a column display index; a cell not yet generated is
        /// scrolled into view first.
        /// </summary>
        public static DataGridCell GetCell(this DataGrid grid, int row, int column)
        {
            DataGridRow rowContainer = grid.GetRow(row);
            if (rowContainer == null)
                return null;
            DataGridCellsPresenter presenter = rowContainer.GetVisualChild<DataGridCellsPresenter>();
            if (presenter == null)
                return null;
            DataGridCell cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
            if (cell == null)
            {
                grid.ScrollIntoView(rowContainer.Item, grid.Columns[column]);
                cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
            }
            return cell;
        }

        /// <summary>
        /// Whether a row of the grid is being edited or added.
        /// </summary>
        public static bool IsEditing(this DataGrid grid)
        {
            IEditableCollectionView view = grid.Items;
            return view.IsEditingItem || view.IsAddingNew;
        }
    }
}
