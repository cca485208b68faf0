/*
 * Shows one product with its healthier and cheaper alternatives. Setting Food starts a background
 * fetch of each alternative's details by product id, using a search service that logs in on first
 * use. The completion handler stores the results in HealthierAlternative and CheaperAlternative,
 * which the XAML binds by element name. DisplayMode switches between a vertical and a horizontal
 * layout through data triggers.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Galrador.UI;
using PelteDex.Properties;
using PelteDex.Services;
using PelteDex.Services.Tesco;
using PelteDex.Shared;

namespace PelteDex
{
	public partial class TescoFoodSummary
	{
		/// <summary>
		/// Vertical shows the stacked grid; Horizontal hides it and shows the three-column grid.
		/// </summary>
		public static readonly DependencyProperty DisplayModeProperty = DependencyProperty.Register("DisplayMode", typeof (Orientation), typeof (TescoFoodSummary), new UIPropertyMetadata(Orientation.Vertical));

		public Orientation DisplayMode
		{
			get { return (Orientation) GetValue(DisplayModeProperty); }
			set { SetValue(DisplayModeProperty, value); }
		}
		
		public static readonly DependencyProperty FoodProperty =
			DependencyProperty.Register(
				"Food",
				typeof (ITescoProduct),
				typeof (TescoFoodSummary),
				new UIPropertyMetadata(default(ITescoProduct), Food_Changed));

		/// <summary>
		/// Only an ObservableTescoProduct starts a fetch; null or any other ITescoProduct returns
		/// early and leaves the previous alternatives displayed.
		/// </summary>
		private static void Food_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var ctl = (TescoFoodSummary) d;
			var newFood = e.NewValue as ObservableTescoProduct;
			if (newFood == null) return;

			var worker = new BackgroundWorker();
			ITescoProduct healthierAlternative = null;
			ITescoProduct cheaperAlternative = null;

			worker.DoWork += delegate
			                 	{
			                 		// The provider is created here on the worker thread; null
			                 		// means login was not possible, and both alternatives then
			                 		// stay null.
			                 		var src = ctl.GetProvider();
			                 		if (src == null) return;

			                 		// A product is fetched only when its id is non-blank, and a
			                 		// stub carrying just that ProductId is passed to
			                 		// GetProductDetails.
			                 		if (!string.IsNullOrWhiteSpace(newFood.HealthierAlternativeProductId))
			                 		{
			                 			healthierAlternative = src.GetProductDetails(new ObservableTescoProduct { ProductId = newFood.HealthierAlternativeProductId });
			                 		}
			                 		if (!string.IsNullOrWhiteSpace(newFood.CheaperAlternativeProductId))
			                 		{
			                 			cheaperAlternative = src.GetProductDetails(new ObservableTescoProduct { ProductId = newFood.CheaperAlternativeProductId });
			                 		}
			                 	};

			worker.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs rwe)
			                             	{
			                             		if (!ReferenceEquals(ctl.Food, newFood)) return;
			                             		if (rwe.Error != null)
			                             		{
													DialogBox.ShowAlert(ctl.Parent as Window, I18nUtils.GetString("Errors", "ErrorDeletingFmt", rwe.Error.Message), I18nUtils.GetString("Errors", "Error"));
			                             		}
			                             		// Both are assigned even after an error, so an
			                             		// alternative that was not fetched becomes null and
			                             		// clears the one shown before.
			                             		ctl.CheaperAlternative = cheaperAlternative;
			                             		ctl.HealthierAlternative = healthierAlternative;
			                             	};

			worker.RunWorkerAsync();
		}

		public ITescoProduct Food
		{
			get { return GetValue(FoodProperty) as ITescoProduct; }
			set { SetValue(FoodProperty, value); }
		}
		
		public static readonly DependencyProperty HealthierAlternativeProperty =
			DependencyProperty.Register(
				"HealthierAlternative",
				typeof (ITescoProduct),
				typeof (TescoFoodSummary),
				new UIPropertyMetadata(default(ITescoProduct)));

		public ITescoProduct HealthierAlternative
		{
			get { return GetValue(HealthierAlternativeProperty) as ITescoProduct; }
			set { SetValue(HealthierAlternativeProperty, value); }
		}

		public static readonly DependencyProperty CheaperAlternativeProperty =
			DependencyProperty.Register(
				"CheaperAlternative",
				typeof (ITescoProduct),
				typeof (TescoFoodSummary),
				new UIPropertyMetadata(default(ITescoProduct)));

		public ITescoProduct CheaperAlternative
		{
			get { return GetValue(CheaperAlternativeProperty) as ITescoProduct; }
			set { SetValue(CheaperAlternativeProperty, value); }
		}
		#region Instance variables
		private TescoSearch svc;
		private readonly object svcLock = new object();

		#endregion

		public TescoFoodSummary()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Returns the cached service; while none exists, each call checks the settings again, and
		/// it returns null when credentials are missing.
		/// </summary>
		private TescoSearch GetProvider()
		{
			lock (svcLock)
			if (svc == null)
			{
				// Both username and password must be non-blank, otherwise the prompt is shown and
				// no service is created.
				if (string.IsNullOrWhiteSpace(Settings.Default.TescoUsername) || string.IsNullOrWhiteSpace(Settings.Default.TescoPassword))
				{
					Dispatcher.Invoke(new Action(() => DialogBox.ShowAlert(this.Parent as Window, I18nUtils.GetString("Errors", "TescoCredentialsRequiredPrompt"), I18nUtils.GetString("Errors", "Error"))));
				}
				else
				{
					try
					{
						var search = new TescoSearch {Username = Settings.Default.TescoUsername, Password = Settings.Default.TescoPassword};
						search.Login();
						svc = search;
					}
					catch (Exception ex)
					{
						Dispatcher.Invoke(new Action(() => DialogBox.ShowAlert(this.Parent as Window, ex.Message, I18nUtils.GetString("Errors", "Error"))));
					}
				}
			}

			return svc;
		}
	}
}
