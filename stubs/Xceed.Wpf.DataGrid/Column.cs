/*
 * Stand-in for Xceed DataGrid for WPF's Column: a WPF text column bound to the item's FieldName, whose
 * Title is its header.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Xceed.Wpf.DataGrid
{
    public class Column : DataGridTextColumn
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(object), typeof(Column), new PropertyMetadata(null, OnTitleChanged));

        private string fieldName;

        public string FieldName
        {
            get { return fieldName; }
            set
            {
                fieldName = value;
                Binding = new Binding(value);
                SortMemberPath = value;
            }
        }

        public object Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public bool IsMainColumn { get; set; }

        private static void OnTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Column)d).Header = e.NewValue;
        }
    }
}
