/*
 * Stand-in for Xceed DataGrid for WPF's DataGridContext: maps a row container back to its data item
 * through the owning grid's container generator.
 */
using System.Windows;

namespace Xceed.Wpf.DataGrid
{
    public class DataGridContext
    {
        private readonly DataGridControl grid;

        internal DataGridContext(DataGridControl grid)
        {
            this.grid = grid;
        }

        public object GetItemFromContainer(DependencyObject container)
        {
            object item = grid.ItemContainerGenerator.ItemFromContainer(container);
            return item == DependencyProperty.UnsetValue ? null : item;
        }
    }
}
