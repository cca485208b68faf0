/*
 * Builds a fixed-size tips window with Previous and Next buttons from its markup; its Loaded
 * handler does nothing.
 */
using System.Windows;
using System.Windows.Controls;

namespace PelteDex
{
    /// <summary>
    /// Interaction logic for WinTip.xaml
    /// </summary>
    public partial class WinTip : Window
    {
        /// <summary>
        /// Creates a new WinTip
        /// </summary>
        public WinTip()
        {
            InitializeComponent();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
