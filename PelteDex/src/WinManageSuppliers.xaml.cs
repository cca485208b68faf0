/*
 * Lists the suppliers stored in the database and shows the chosen one in a SupplierView. New and
 * Edit open WinAddSupplier and write its result through SqLiteDal; Delete removes the chosen
 * supplier. The list is read again after every change.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PelteDex.DAL;
using PelteDex.Shared;
using Galrador.UI;

namespace PelteDex
{
    public partial class WinManageSuppliers : Window
    {
        public WinManageSuppliers()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LoadSuppliers();
        }

        private void LoadSuppliers()
        {
            try
            {
                // Suppliers are sorted by Company and materialised with ToList; if the read fails,
                // the previous list stays in place.
                lstSuppliers.ItemsSource = new SqLiteDal().GetSuppliers().OrderBy(s => s.Company).ToList();
            }
            catch (Exception ex)
            {
                DialogBox.ShowAlert(this, ex.Message, I18nUtils.GetString("Errors", "ErrorLoading"));
            }
        }

        private void lstSuppliers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ISupplier supplier = lstSuppliers.SelectedItem as ISupplier;
            // The view gets the selection wrapped in an ObservableSupplier, or null when nothing
            // is selected, which clears it.
            supplierView.Supplier = supplier == null ? null : new ObservableSupplier(supplier);
        }

        private void lstSuppliers_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Runs ApplicationCommands.Properties on this window, and only when a supplier is
            // selected.
            if (lstSuppliers.SelectedItem != null)
                ApplicationCommands.Properties.Execute(null, this);
        }

        private void IsItemSelected(object sender, CanExecuteRoutedEventArgs e)
        {
            // IsLoaded keeps the commands disabled until the window has loaded and filled the
            // list.
            e.CanExecute = IsLoaded && lstSuppliers.SelectedItem != null;
        }

        private void AddSupplier(object sender, ExecutedRoutedEventArgs e)
        {
            WinAddSupplier win = new WinAddSupplier { Owner = this };
            // Nothing is stored unless WinAddSupplier returns true; after an add the list is read
            // again.
            if (win.ShowDialog() != true)
                return;

            new SqLiteDal().AddSuppliers(new ISupplier[] { win.Supplier }, null);
            LoadSuppliers();
        }

        private void EditSupplier(object sender, ExecutedRoutedEventArgs e)
        {
            ISupplier supplier = lstSuppliers.SelectedItem as ISupplier;
            WinAddSupplier win = new WinAddSupplier(supplier) { Owner = this };
            // The edited result from the dialog is written with EditSupplier, then the list is
            // reloaded.
            if (win.ShowDialog() != true)
                return;

            new SqLiteDal().EditSupplier(win.Supplier);
            LoadSuppliers();
        }

        private void DeleteSupplier(object sender, ExecutedRoutedEventArgs e)
        {
            ISupplier supplier = lstSuppliers.SelectedItem as ISupplier;
            // Only an explicit OK deletes; Cancel is the default button.
            if (DialogBox.Show(this, I18nUtils.GetString("Strings", "ConfirmRemoval"), I18nUtils.GetString("Strings", "ConfirmRemoval"),
                    DialogBoxType.OkCancel, DialogBoxIcon.Question, DialogBoxButton.Cancel) != DialogBoxButton.OK)
                return;

            new SqLiteDal().DeleteSupplier(supplier);
            LoadSuppliers();
        }
    }
}
