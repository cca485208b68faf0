/*
 * A small progress dialog whose properties read and write the bar and message text directly,
 * holding no state of their own; the bar's range is 0 to 100.
 */
using System.Windows;
using System.Windows.Controls;

namespace PelteDex
{
    /// <summary>
    /// Interaction logic for WinProgress.xaml
    /// </summary>
    public partial class WinProgress : Window
    {
        public bool IsIndeterminate
        {
            get { return prgStatus.IsIndeterminate; }
            set { prgStatus.IsIndeterminate = value; }
        }

        public string Message
        {
            get { return txtStatus.Text; }
            set { txtStatus.Text = value; }
        }

        public double Value
        {
            get { return prgStatus.Value; }
            set { prgStatus.Value = value; }
        }

        public WinProgress()
        {
            InitializeComponent();
        } 

        /// <summary>
        /// Chaining to this() runs InitializeComponent first, so the named controls exist before
        /// they are set.
        /// </summary>
        public WinProgress(string initialmessage, bool isIndeterminate):this()
        {
            txtStatus.Text = initialmessage;
            prgStatus.IsIndeterminate = isIndeterminate;
        }
    }
}
