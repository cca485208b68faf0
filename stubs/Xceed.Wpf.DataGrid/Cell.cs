/*
 * Stand-in for Xceed DataGrid for WPF's cells: a WPF DataGridCell that knows its row and can start
 * editing itself.
 */
using System.Windows.Controls;

namespace Xceed.Wpf.DataGrid
{
    public class Cell : DataGridCell
    {
        public Row ParentRow
        {
            get { return DataGridRow.GetRowContainingElement(this) as Row; }
        }

        public void BeginEdit()
        {
            System.Windows.Controls.DataGrid grid = ItemsControl.ItemsControlFromItemContainer(ParentRow) as System.Windows.Controls.DataGrid;
            if (grid == null)
                return;
            grid.CurrentCell = new DataGridCellInfo(this);
            grid.BeginEdit();
        }
    }

    public class DataCell : Cell
    {
    }
}
