/*
 * Shows a modal prompt with a caption, a message and one text box. OK sets a positive DialogResult
 * only when no ValidateInput handler is attached or the handler returns true. Cancel closes
 * through IsCancel.
 */
using System.Windows;

namespace PelteDex
{
    public partial class WinInputDialog : System.Windows.Window
    {
        public event ValidateDelegate ValidateInput;
        public delegate bool ValidateDelegate();

        public WinInputDialog(string caption, string message)
        {
            this.InitializeComponent();
            base.Title = caption;
            this.txtDisplayMessage.Text = message;
            this.txtInput.Focus();
            this.txtInput.SelectAll();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (ValidateInput != null)
            {
                // With several handlers attached, only the last one's return value counts. A false
                // result leaves DialogResult unset, so the dialog stays open.
                if (ValidateInput() == true)
                {
                    this.DialogResult = true;
                }
            }
            else
            {
                this.DialogResult = true;
            }
        }

        public string UserInput
        {
            get { return this.txtInput.Text; }
            set { this.txtInput.Text = value; }
        }
    }
}
