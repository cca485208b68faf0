/*
 * A small window that opens the community forum in the browser when any of its images or its
 * underlined text is clicked.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Diagnostics;

namespace PelteDex {
    /// <summary>
    /// Interaction logic for WinFollow.xaml
    /// </summary>
    public partial class WinFollow : Window {

        public WinFollow() {
            InitializeComponent();
        }

        private void OpenForums(object sender, MouseEventArgs e) {
            // Starting a URL through the shell opens it in the default browser.
            Process.Start("http://forums.example/");
        }

        private void Follow_MouseMove(object sender, MouseEventArgs e) {
        }

        /// <summary>
        /// Returns the control's top-left corner in the window's coordinates. The control must be
        /// inside root, or TransformToAncestor throws.
        /// </summary>
        private Point AbsoluteLocation(UIElement control) {
            return control.TransformToAncestor(root).Transform(new Point(0, 0));
        }
    }
}
