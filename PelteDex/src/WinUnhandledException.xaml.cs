/*
 * Shows an exception that reached the application unhandled: its message and its full details,
 * which the user can copy.
 */
using System;
using System.Windows;

namespace PelteDex
{
    /// <summary>
    /// Interaction logic for WinUnhandledException.xaml
    /// </summary>
    public partial class WinUnhandledException : Window
    {
        public WinUnhandledException(Exception exception)
        {
            InitializeComponent();
            txtMessage.Text = exception.Message;
            txtDetails.Text = exception.ToString();
        }

        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(txtDetails.Text);
        }
    }
}
