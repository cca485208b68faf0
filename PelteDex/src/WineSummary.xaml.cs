/*
 * Shows the wine held in the Wine property and opens its web link when the hyperlink raises
 * GoToPage, whose parameter is the bound Url.
 */
using System;
using PelteDex.Core;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace PelteDex {
	public partial class WineSummary : UserControl {

		public static readonly DependencyProperty WineProperty = 
			DependencyProperty.Register("Wine", typeof(ObservableWine), typeof(WineSummary), new UIPropertyMetadata(null));

		public ObservableWine Wine {
			get { return GetValue(WineProperty) as ObservableWine; }
			set { SetValue(WineProperty, value); }
		}

		public WineSummary () {
			this.InitializeComponent();
		}

		private void OpenUrl(object sender, ExecutedRoutedEventArgs e) {
			// Convert.ToString turns a null parameter into an empty string instead of null before
			// it reaches Utils.OpenUrl.
			string url = Convert.ToString(e.Parameter);
			Utils.OpenUrl(url);
		}

		#region events
		public event RequestNavigateEventHandler RequestNavigate;
		#endregion
	}
}
