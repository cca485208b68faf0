/*
 * Shows a shopping list as a paged flow document and prints it. RefreshView builds the document
 * from _list and the slider's column width, rounded to an int (300 by default, from 100 to 800).
 * Print reuses whatever document the viewer holds, so the printout matches the last refresh rather
 * than the current slider position.
 */
using System;
using System.Printing;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Documents;
using Galrador.UI;
using PelteDex.Shared;


namespace PelteDex
{
    /// <summary>
    /// Interaction logic for WinShoppingListPrintPreview.xaml
    /// </summary>
    public partial class WinShoppingListPrintPreview : Window
    {
        private IShoppingList _list;

        /// <summary>
        /// Initializes a new instance of the <see cref="WinShoppingListPrintPreview"/> class.
        /// </summary>
        public WinShoppingListPrintPreview(IShoppingList list)
        {
            InitializeComponent();

            _list = list;
            // _list is assigned first because the Refresh binding runs RefreshView, which reads
            // it. The preview is therefore filled inside the constructor, before the caller shows
            // the window.
            NavigationCommands.Refresh.Execute(null, this);
        }

        /// <summary>
        /// Refreshes the view based on the <c>_list</c> shopping list.
        /// </summary>
        private void RefreshView(object sender, ExecutedRoutedEventArgs e)
        {
            FlowDocument doc = FlowDocumentPrinter.GenerateView(_list, Convert.ToInt32(sldColumnWidth.Value));
            this.reader.Document = doc;
        }

        private void CloseWindow(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }

        private void Print(object sender, ExecutedRoutedEventArgs e)
        {
            IDocumentPaginatorSource idocument = reader.Document;
            try
            {
                PrintDialog pd = new PrintDialog();
                if (pd.ShowDialog() == true)
                {
                    PrintQueue queue = pd.PrintQueue;
                    //using the whole paper size as output size
                    int margin = 5;
                    // A 5-unit margin is taken off each side, so an 800 by 1000 printable area
                    // gives a 790 by 990 page.
                    Size pageSize = new Size(pd.PrintableAreaWidth - margin * 2, pd.PrintableAreaHeight - margin * 2);
                    idocument.DocumentPaginator.PageSize = pageSize;
                    pd.PrintDocument(idocument.DocumentPaginator,  _list.Name);
                }
            }
            catch (Exception x)
            {
                // A failure in the print dialog or while printing is shown to the user and does
                // not propagate.
                DialogBox.ShowAlert(this, x.Message,  I18nUtils.GetString("Errors", "Error"));
            }
        }

    }
}
