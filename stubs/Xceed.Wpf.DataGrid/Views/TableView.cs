/*
 * Stand-in for Xceed DataGrid for WPF's views: a TableView only carries the settings the grid maps onto
 * WPF's DataGrid (row selector pane, default headers, fixed header rows).
 */
using System.Collections.ObjectModel;
using System.Windows;

namespace Xceed.Wpf.DataGrid.Views
{
    public abstract class ViewBase
    {
        protected ViewBase()
        {
            UseDefaultHeadersFooters = true;
            FixedHeaders = new ObservableCollection<DataTemplate>();
        }

        public bool UseDefaultHeadersFooters { get; set; }

        public ObservableCollection<DataTemplate> FixedHeaders { get; private set; }
    }

    public class TableView : ViewBase
    {
        public TableView()
        {
            ShowRowSelectorPane = true;
        }

        public bool ShowRowSelectorPane { get; set; }
    }
}
