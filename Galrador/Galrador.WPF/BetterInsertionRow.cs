/*
 * After the base key handling, pressing Enter puts the insertion row's first cell into edit mode.
 */
using System.Windows;
using System.Windows.Input;
using Xceed.Wpf.DataGrid;

namespace Galrador.UI
{
    public class BetterInsertionRow : InsertionRow
    {
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Return || e.Key == Key.Enter)
                Cells[0].BeginEdit();
        }
    }
}
