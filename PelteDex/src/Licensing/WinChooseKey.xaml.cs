/*
 * Lists the licence keys of the user's orders and returns the one chosen: ShowDialog gives true
 * when a key was chosen, and SelectedLicense holds it.
 */
using System.Collections.Generic;
using System.Windows;

namespace PelteDex.Licensing
{
    /// <summary>
    /// Interaction logic for WinChooseKey.xaml
    /// </summary>
    public partial class WinChooseKey : Window
    {
        public LicenseKey SelectedLicense
        {
            get { return lstKeys.SelectedItem as LicenseKey; }
        }

        public WinChooseKey(IEnumerable<LicenseKey> keys)
        {
            InitializeComponent();
            lstKeys.ItemsSource = keys;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedLicense != null)
                DialogResult = true;
        }
    }
}
