/*
 * Shows one wine in a dialog: the constructor stores it in the Wine dependency property, the XAML
 * binds the embedded view to it, and each change puts the wine's name in the window title.
 */
using PelteDex.Shared;
using System.Windows;

namespace PelteDex
{
	/// <summary>
	/// Interaction logic for WinViewWine.xaml
	/// </summary>
	public partial class WinViewWine
	{
		public static readonly DependencyProperty WineProperty = DependencyProperty.Register("Wine", typeof(ObservableWine), typeof(WinViewWine), new UIPropertyMetadata(new ObservableWine(), Wine_Changed));
		private static void Wine_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var dialog = (WinViewWine)d;
			var newWine = e.NewValue as IWine;
			if (newWine != null)
				dialog.Title = newWine.Name;
		}

		public ObservableWine Wine
		{
			get { return GetValue(WineProperty) as ObservableWine; }
			set { SetValue(WineProperty, value); }
		}

		public WinViewWine(IWine wine)
		{
			InitializeComponent();
			// A wine that is not already an ObservableWine is wrapped in a new one.
			this.Wine = wine as ObservableWine ?? new ObservableWine(wine);
		}
	}
}
