/*
 * Lists the suppliers in the database and adds (by company name) or deletes them; WinAddWine opens
 * it from its ManageSuppliers command and reloads its supplier list after it closes.
 */
using System.Windows;
using PelteDex.DAL;
using PelteDex.Shared;

namespace PelteDex
{
    public partial class WinManageSuppliers : Window
    {
        public WinManageSuppliers()
        {
            InitializeComponent();
            LoadSuppliers();
        }

        private void LoadSuppliers()
        {
            lstSuppliers.ItemsSource = new SqLiteDal().GetSuppliers();
        }

        private void AddSupplier(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtCompany.Text))
                return;
            new SqLiteDal().AddSuppliers(new ISupplier[] { new SupplierBase { Company = txtCompany.Text.Trim() } }, null);
            txtCompany.Clear();
            LoadSuppliers();
        }

        private void DeleteSupplier(object sender, RoutedEventArgs e)
        {
            var supplier = lstSuppliers.SelectedItem as ISupplier;
            if (supplier == null)
                return;
            new SqLiteDal().DeleteSupplier(supplier);
            LoadSuppliers();
        }
    }
}
