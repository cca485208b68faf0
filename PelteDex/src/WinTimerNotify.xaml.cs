/*
 * Shows the finished-timer message in a topmost window centred on its owner. The window is either
 * a normal size or maximized without borders, depending on the constructor flag. The message also
 * becomes the title.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PelteDex
{
    /// <summary>
    /// Interaction logic for WinTimerNotify.xaml
    /// </summary>
    public partial class WinTimerNotify : Window
    {
        /// <summary>
        /// Creates a new WinTimerNotify
        /// </summary>
        /// <param name="message">The message to use for the timer notification</param>
        public WinTimerNotify(string message, bool fullScreen)
        {
            InitializeComponent();
            this.Title = message;
            this.txtMessage.Text = message;
            if (fullScreen)
            {
                // Removing the window style along with maximizing hides the title bar and borders,
                // so the message fills the screen.
                this.WindowState = System.Windows.WindowState.Maximized;
                this.WindowStyle = System.Windows.WindowStyle.None;
            }
            else
            {
                this.WindowState = System.Windows.WindowState.Normal;
            }
            // Fixed colours keep the message readable whatever the system theme.
            this.Background = System.Windows.Media.Brushes.White;
            this.Foreground = System.Windows.Media.Brushes.Black;
        }

        /// <summary>
        /// The close button is both default and cancel, so Enter or Escape also raise Close.
        /// </summary>
        private void CloseWindow(object sender, ExecutedRoutedEventArgs e) { Close(); }
    }
}
