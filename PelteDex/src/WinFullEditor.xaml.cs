/*
 * A plain text-editing dialog whose Text property reads and writes the single text box, so callers
 * can pass text in and read it back after ShowDialog.
 */
using System.Windows; 
using System.Windows.Controls;

using PelteDex;

namespace PelteDex {
	public partial class WinFullEditor {

		public string Text {
			get {
				return this.txt.Text;
			}
			set {
				this.txt.Text = value;
			}
		}

		public WinFullEditor() {
			this.InitializeComponent();
		}

		public WinFullEditor(string caption, string text) : this() {
			this.Title = caption;
			this.Text = text;			
		}

		private void btnReturn_Click(object sender, RoutedEventArgs e) {
			// Setting DialogResult closes the window and makes ShowDialog return true, while
			// Cancel only closes it.
			this.DialogResult = true;
		}
		private void btnCancel_Click(object sender, RoutedEventArgs e) {
			this.Close();
		}
	}
}
