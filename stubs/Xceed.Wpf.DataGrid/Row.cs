/*
 * Stand-in for Xceed DataGrid for WPF's rows: Row is a WPF DataGridRow whose template (Themes/Generic.xaml)
 * makes DataCell cells. DataRow is the row of a data item; InsertionRow and ColumnManagerRow name the
 * fixed header rows a TableView may hold, which the grid maps onto its new-item row and column headers.
 * EditEnding is raised before the row's edit is committed; EndEdit commits it and throws when the commit
 * is cancelled or fails validation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Xceed.Wpf.DataGrid
{
    public class Row : DataGridRow
    {
        public static readonly RoutedEvent EditEndingEvent = EventManager.RegisterRoutedEvent(
            "EditEnding", RoutingStrategy.Bubble, typeof(CancelRoutedEventHandler), typeof(Row));

        static Row()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Row), new FrameworkPropertyMetadata(typeof(Row)));
        }

        public event CancelRoutedEventHandler EditEnding
        {
            add { AddHandler(EditEndingEvent, value); }
            remove { RemoveHandler(EditEndingEvent, value); }
        }

        public CellCollection Cells
        {
            get { return new CellCollection(FindCellsPresenter(this)); }
        }

        public bool IsBeingEdited
        {
            get { return IsEditing; }
        }

        public void EndEdit()
        {
            System.Windows.Controls.DataGrid grid = ItemsControl.ItemsControlFromItemContainer(this) as System.Windows.Controls.DataGrid;
            if (grid != null && IsEditing && !grid.CommitEdit(DataGridEditingUnit.Row, true))
                throw new InvalidOperationException("The row's edit could not be committed.");
        }

        private static DataGridCellsPresenter FindCellsPresenter(DependencyObject element)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                DataGridCellsPresenter presenter = child as DataGridCellsPresenter ?? FindCellsPresenter(child);
                if (presenter != null)
                    return presenter;
            }
            return null;
        }
    }

    public class DataRow : Row
    {
    }

    public class InsertionRow : DataRow
    {
    }

    public class ColumnManagerRow : Row
    {
    }

    /// <summary>
    /// The cells of a row, by column position.
    /// </summary>
    public class CellCollection
    {
        private readonly DataGridCellsPresenter presenter;

        internal CellCollection(DataGridCellsPresenter presenter)
        {
            this.presenter = presenter;
        }

        public Cell this[int index]
        {
            get { return presenter == null ? null : presenter.ItemContainerGenerator.ContainerFromIndex(index) as Cell; }
        }
    }

    /// <summary>
    /// Makes DataCell containers for the row's cells.
    /// </summary>
    internal class RowCellsPresenter : DataGridCellsPresenter
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new DataCell();
        }
    }
}
