/*
 * Stand-in for Xceed DataGrid for WPF's DataGridControl, built on WPF's own DataGrid. Rows are DataRow
 * containers whose cells are DataCell, so row and cell styles written for the Xceed types apply. The
 * View's settings map onto the WPF grid: ShowRowSelectorPane onto the row headers, an InsertionRow in
 * FixedHeaders onto the new-item row (made from that template), and UseDefaultHeadersFooters=False
 * without a ColumnManagerRow onto hidden column headers. The Delete command raises DeletingSelectedItems,
 * which may cancel, and then removes the selected items through the items' view (a DataGridCollectionView
 * raises RemovingItem).
 * Row.EditEnding is raised on the row before a row edit is committed, and cancelling it keeps the edit open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Xceed.Wpf.DataGrid.Views;
using ViewBase = Xceed.Wpf.DataGrid.Views.ViewBase;

namespace Xceed.Wpf.DataGrid
{
    public class DataGridControl : System.Windows.Controls.DataGrid
    {
        private ViewBase view;
        private DataTemplate insertionRowTemplate;
        private object itemForContainer;

        static DataGridControl()
        {
            CommandManager.RegisterClassCommandBinding(typeof(DataGridControl),
                new CommandBinding(ApplicationCommands.Delete, OnExecutedDelete, OnCanExecuteDelete));
        }

        public event EventHandler<CancelRoutedEventArgs> DeletingSelectedItems;

        public bool AutoCreateColumns
        {
            get { return AutoGenerateColumns; }
            set { AutoGenerateColumns = value; }
        }

        public bool ReadOnly
        {
            get { return IsReadOnly; }
            set { IsReadOnly = value; }
        }

        public ViewBase View
        {
            get { return view; }
            set
            {
                view = value;
                if (IsInitialized)
                    ApplyView();
            }
        }

        public static DataGridContext GetDataGridContext(DependencyObject container)
        {
            DependencyObject element = container;
            DataGridControl grid = null;
            while (element != null && grid == null)
            {
                grid = ItemsControl.ItemsControlFromItemContainer(element) as DataGridControl ?? element as DataGridControl;
                element = VisualTreeHelper.GetParent(element);
            }
            return grid == null ? null : new DataGridContext(grid);
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            ApplyView();
        }

        // ItemsControl asks IsItemItsOwnContainerOverride for an item just before it asks for its
        // container, so the new-item row can be made from the FixedHeaders' InsertionRow template
        // (with the handlers the template names, such as Loaded).
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            itemForContainer = item;
            return base.IsItemItsOwnContainerOverride(item);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            if (insertionRowTemplate != null && itemForContainer == CollectionView.NewItemPlaceholder)
                return insertionRowTemplate.LoadContent();
            return new DataRow();
        }

        protected override void OnRowEditEnding(DataGridRowEditEndingEventArgs e)
        {
            Row row = e.Row as Row;
            if (e.EditAction == DataGridEditAction.Commit && row != null)
            {
                CancelRoutedEventArgs args = new CancelRoutedEventArgs(Row.EditEndingEvent, row);
                row.RaiseEvent(args);
                if (args.Cancel)
                    e.Cancel = true;
            }
            base.OnRowEditEnding(e);
        }

        private void ApplyView()
        {
            TableView table = view as TableView ?? new TableView();

            insertionRowTemplate = null;
            bool columnManagerRow = false;
            foreach (DataTemplate template in table.FixedHeaders)
            {
                object content = template.LoadContent();
                if (content is InsertionRow)
                    insertionRowTemplate = template;
                columnManagerRow |= content is ColumnManagerRow;
            }

            DataGridHeadersVisibility headers = DataGridHeadersVisibility.None;
            if (table.UseDefaultHeadersFooters || columnManagerRow)
                headers |= DataGridHeadersVisibility.Column;
            if (table.ShowRowSelectorPane)
                headers |= DataGridHeadersVisibility.Row;
            HeadersVisibility = headers;
            CanUserAddRows = insertionRowTemplate != null;
        }

        private static void OnCanExecuteDelete(object sender, CanExecuteRoutedEventArgs e)
        {
            DataGridControl grid = (DataGridControl)sender;
            IEditableCollectionView items = grid.Items;
            e.CanExecute = grid.SelectedItems.Count > 0 && items.CanRemove && !items.IsAddingNew && !items.IsEditingItem;
            e.Handled = true;
        }

        private static void OnExecutedDelete(object sender, ExecutedRoutedEventArgs e)
        {
            DataGridControl grid = (DataGridControl)sender;
            e.Handled = true;

            CancelRoutedEventArgs args = new CancelRoutedEventArgs();
            if (grid.DeletingSelectedItems != null)
                grid.DeletingSelectedItems(grid, args);
            if (args.Cancel)
                return;

            IEditableCollectionView items = grid.Items;
            List<object> selected = grid.SelectedItems.Cast<object>().Where(i => i != CollectionView.NewItemPlaceholder).ToList();
            foreach (object item in selected)
                items.Remove(item);
        }
    }
}
