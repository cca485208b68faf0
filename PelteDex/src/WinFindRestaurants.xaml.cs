/*
 * Searches a provider for restaurants near a typed latitude and longitude and shows the results in
 * a paged list. FindRestaurants checks and saves the input, reads the term, page and page size on
 * the UI thread, runs the provider search on a BackgroundWorker and replaces Restaurants when it
 * finishes. Paging works by changing PageNumber, whose change callback runs the Find command
 * again. The command checks stay disabled while _worker is busy. Selecting a result moves the map
 * marker to it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using PelteDex.Core;
using PelteDex.Properties;
using PelteDex.Services;
using PelteDex.Shared;
using GMap.NET;
using Galrador.UI;
using GMap.NET.WindowsPresentation;
using Utils = PelteDex.Core.Utils;

namespace PelteDex
{
	public partial class WinFindRestaurants : Window
	{
		/// <summary>
		/// Holds the worker of the latest search. When it is null or no longer busy, the paging and
		/// busy-gated commands can run again.
		/// </summary>
		private BackgroundWorker _worker;
		private int _numPages;
		/// <summary>
		/// Term and position of the latest search, so a new search starts again from page 1.
		/// </summary>
		private string _lastSearch;

		/// <summary>
		/// The default is page 1. Every change to the value calls PageNumber_Changed, which runs
		/// the search again for the new page.
		/// </summary>
		private static readonly DependencyProperty PageNumberProperty =
			DependencyProperty.Register("PageNumber", typeof(int), typeof(WinFindRestaurants), new PropertyMetadata(1, PageNumber_Changed));

		/// <summary>
		/// The number of results asked of the provider per page, 20 unless set.
		/// </summary>
		private static readonly DependencyProperty PageSizeProperty =
			DependencyProperty.Register("PageSize", typeof(int), typeof(WinFindRestaurants), new PropertyMetadata(20));

		/// <summary>
		/// 1 based page number
		/// </summary>
		private int PageNumber
		{
			get { return Convert.ToInt32(GetValue(PageNumberProperty)); }
			set { SetValue(PageNumberProperty, value); }
		}

		private int PageSize
		{
			get { return Convert.ToInt32(GetValue(PageSizeProperty)); }
			set { SetValue(PageSizeProperty, value); }
		}

		/// <summary>
		/// Controls PageNumberProperty change events
		/// </summary>
		private static void PageNumber_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			WinFindRestaurants window = d as WinFindRestaurants;
			if (window == null) return;

			// Executing Find on the window goes through its command bindings, so a page change
			// from the buttons or the page combo box starts a new search with the same term and
			// position. For example, moving from page 1 to 2 asks for the second block of 20.
			ApplicationCommands.Find.Execute(null, window);
		}

		public string SearchTerm
		{
			get { return txtSearch.Text; }
			set { txtSearch.Text = value; }
		}

		/// <summary>
		/// The default collection in the metadata is a single instance shared by every window until
		/// a search assigns a new collection.
		/// </summary>
		public static readonly DependencyProperty RestaurantsProperty =
			DependencyProperty.Register("Restaurants", typeof(ObservableCollection<ILocation>), typeof(WinFindRestaurants), new UIPropertyMetadata(new ObservableCollection<ILocation>()));
		
		/// <summary>
		/// Gets or sets the found restaurant collection
		/// </summary>
		public ObservableCollection<ILocation> Restaurants
		{
			get { return GetValue(RestaurantsProperty) as ObservableCollection<ILocation>; }
			set { SetValue(RestaurantsProperty, value); }
		}

		public static readonly DependencyProperty SelectedRestaurantProperty =
			DependencyProperty.Register("SelectedRestaurant", typeof(ILocation), typeof(WinFindRestaurants), new UIPropertyMetadata(null, SelectedRestaurant_Changed));

		private static void SelectedRestaurant_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			WinFindRestaurants win = (WinFindRestaurants)d;
			ILocation selected = e.NewValue as ILocation;

			if (selected != null)
			{
				// The marker is moved before it is made visible, so it never shows at the old
				// position; Hidden keeps its layout space.
				win.mapLocation.Position = new PointLatLng(selected.Latitude, selected.Longitude);
				win.mapLocation.Visibility = Visibility.Visible;
			}
			else
			{
				win.mapLocation.Visibility = Visibility.Hidden;
			}
		}

		public ObservableCollection<ILocation> SelectedRestaurant
		{
			get { return GetValue(SelectedRestaurantProperty) as ObservableCollection<ILocation>; }
			set { SetValue(SelectedRestaurantProperty, value); }
		}

		public WinFindRestaurants()
		{
			InitializeComponent();

			// Sets up available providers
			cboProvider.ItemsSource = new List<OpenDiningSearch>
			{
				new OpenDiningSearch()
			};
			// Selecting the first provider lets FindRestaurants find a provider without the user
			// touching the combo box.
			cboProvider.SelectedIndex = 0;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Restores the last position that Validate saved.
			txtLatitude.Text = Settings.Default.PosLatitude.ToString();
			txtLongitude.Text = Settings.Default.PosLongitude.ToString();
		}

		/// <summary>
		/// Displays/hides a status message
		/// </summary>
		/// <param name="message"></param>
		private void SetStatus(string message)
		{
			// Hide message if null
			if (message == null)
			{
				// The progress bar and label are shown and hidden together; a null message hides
				// both.
				prgStatus.Visibility = Visibility.Hidden;
				lblStatus.Visibility = Visibility.Hidden;
				return;
			}

			// Otherwise show message
			prgStatus.Visibility = Visibility.Visible;
			lblStatus.Visibility = Visibility.Visible;
			lblStatus.Text = message;
		}

		private void lst_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// A double-click goes through the Open command, which opens the selected restaurant's
			// page.
			ApplicationCommands.Open.Execute(null, this);
		}

		private void txtName_KeyDown(object sender, KeyEventArgs e)
		{
			// Starts the search through the Find command, so it follows the same can-execute rule
			// as the button.
			if (e.Key == Key.Return || e.Key == Key.Return || e.Key == Key.Tab)
			{
				ApplicationCommands.Find.Execute(null, this);
			}
		}

		/// <summary>
		/// Fires when the user hits enter in the name textbox
		/// </summary>
		private void FindRestaurants(object sender, ExecutedRoutedEventArgs e)
		{
			// Validate shows its own error dialogs and saves valid coordinates, so on failure this
			// method just returns.
			if (!Validate())
				return;

			double lat;
			double lng;
			// The text is parsed again here because Validate does not return the values.
			if (!double.TryParse(txtLatitude.Text, out lat) || !double.TryParse(txtLongitude.Text, out lng))
				return;

			IRestaurantServiceProvider provider = cboProvider.SelectedItem as IRestaurantServiceProvider;
			if (provider == null)
				return;

			// A new term or position goes back to page 1; setting PageNumber runs Find again for
			// that page.
			string search = SearchTerm + "|" + lat + "|" + lng;
			if (search != _lastSearch)
			{
				_lastSearch = search;
				if (PageNumber != 1)
				{
					PageNumber = 1;
					return;
				}
			}

			// Asynchronously load in background
			_worker = new BackgroundWorker();
			// The term, page and size are read now on the UI thread, because controls and
			// dependency properties cannot be read from the worker thread in DoWork.
			string term = SearchTerm;
			int pageNum = PageNumber;
			int pageSize = PageSize;
			List<ILocation> restaurants = null;
			// The result goes into a captured local, which the completed handler reads back on the
			// UI thread.
			_worker.DoWork += (s, dwe) => restaurants = provider.SearchRestaurants(term, lat, lng, pageNum, pageSize);
			_worker.RunWorkerCompleted += (s, rwe) =>
			{
				// The status is cleared first, so the loading indicator goes away on both success
				// and error.
				SetStatus(null);
				if (rwe.Error != null)
				{
					// On an error the earlier results stay in the list.
					DialogBox.Show(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
					return;
				}

				// Transfer to observable collection
				Restaurants = new ObservableCollection<ILocation>(restaurants);
				// A full page means another page may follow
				_numPages = restaurants.Count >= pageSize ? pageNum + 1 : pageNum;
			};

			// The status is shown before the worker starts. While it is busy, the paging commands
			// are disabled until RunWorkerCompleted.
			SetStatus(I18nUtils.GetString("Strings", "Loading"));
			_worker.RunWorkerAsync();
		}

		/// <summary>
		/// Validates input
		/// </summary>
		/// <returns>True if valid</returns>
		private bool Validate()
		{
			// Both checks always run, so the user can see two dialogs in a row, and focus then
			// ends on the search box.
			bool valid = true;
			double dbl1 = 0, dbl2 = 0;

			// A latitude or longitude of exactly zero counts as missing, so 0 and 51.5 is refused
			// just like an empty box.
			if (!double.TryParse(txtLatitude.Text, out dbl1) || !double.TryParse(txtLongitude.Text, out dbl2) || dbl1 == 0 || dbl2 == 0)
			{
				DialogBox.Show(this, I18nUtils.GetString("Errors", "LatLngRequired"), I18nUtils.GetString("Errors", "Error"));
				txtLatitude.Focus();
				valid = false;
			}
			// Save as default if no errors
			else
			{
				// The coordinates are saved even if the search term check then fails, so the next
				// window opens at this position.
				Settings.Default.PosLatitude = dbl1;
				Settings.Default.PosLongitude = dbl2;
				Settings.Default.Save();
			}

			if (string.IsNullOrWhiteSpace(SearchTerm))
			{
				DialogBox.Show(this, I18nUtils.GetString("Errors", "LocationRequired"), I18nUtils.GetString("Errors", "Error"));
				txtSearch.Focus();
				valid = false;
			}

			return valid;
		}

		private void SearchLocations(object sender, ExecutedRoutedEventArgs e)
		{
			// Only a dialog accepted with a chosen location overwrites the coordinates; the search
			// is not run again.
			WinFindLocations win = new WinFindLocations{ Owner = this };
			if (win.ShowDialog() == true && win.SelectedLocation != null)
			{
				txtLatitude.Text = win.SelectedLocation.Latitude.ToString();
				txtLongitude.Text = win.SelectedLocation.Longitude.ToString();
			}
		}

		/// Opens the selected restaurant's URL
		private void OpenRestaurantUrl(object sender, ExecutedRoutedEventArgs e)
		{
			ILocation restaurant = lstRestaurants.SelectedItem as ILocation;
			// A result without a URL does nothing.
			if (restaurant != null && !string.IsNullOrWhiteSpace(restaurant.Url))
			{
				Utils.OpenUrl(restaurant.Url);
			}
		}

		private void OpenURL(object sender, RequestNavigateEventArgs e)
		{
			// The hyperlink opens the selected result through the Open command, not the link's own
			// target.
			ApplicationCommands.Open.Execute(null, this);
		}

		#region Close

		/// <summary>
		/// Closes the window
		/// </summary>
		private void CloseWindow(object sender, ExecutedRoutedEventArgs e)
		{
			Close();
		}

		#endregion

		#region Pagination

		/// <summary>
		/// Allows execution while no search is running
		/// </summary>
		private void IsWorkerBusy(object sender, CanExecuteRoutedEventArgs e)
		{
			// Commands stay disabled until the window has loaded and while a search runs.
			e.CanExecute = IsLoaded && (_worker == null || !_worker.IsBusy);
		}

		/// <summary>
		/// Conditional navigation forward a page
		/// </summary>
		private void CanMoveNext(object sender, CanExecuteRoutedEventArgs e)
		{
			// Next is allowed only while _numPages is positive and the current page is below it;
			// for example, page 3 of 3 disables it.
			e.CanExecute = IsLoaded && (_worker == null || !_worker.IsBusy) && _numPages > 0 && PageNumber < _numPages;
		}

		/// <summary>
		/// Navigate forward a page
		/// </summary>
		private void NextPage(object sender, ExecutedRoutedEventArgs e)
		{
			PageNumber++;
		}

		/// <summary>
		/// Conditional navigation back a page
		/// </summary>
		private void CanMovePrevious(object sender, CanExecuteRoutedEventArgs e)
		{
			// Previous stops at page 1, which keeps PageNumber 1 based.
			e.CanExecute = IsLoaded && (_worker == null || !_worker.IsBusy) && PageNumber > 1;
		}

		/// <summary>
		/// Navigate back a page
		/// </summary>
		private void PreviousPage(object sender, ExecutedRoutedEventArgs e)
		{
			PageNumber--;
		}

		#endregion

		private void cboPage_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			int page = -1;
			// A null selection becomes an empty string, which fails to parse and leaves the page
			// as it is. A parsed page equal to the current one raises no change callback, so no
			// new search starts.
			if (int.TryParse((cboPage.SelectedValue ?? string.Empty).ToString(), out page))
			{
				PageNumber = page;
			}
		}

		private void imgProvider_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Any exception from starting the link is shown as an alert instead of ending the
			// application.
			try
			{
				IRecipeServiceProvider provider = cboProvider.SelectedItem as IRecipeServiceProvider;
				if (provider == null) return;

				Process.Start(provider.LinkUrl);
			}
			catch (Exception ex)
			{
				DialogBox.ShowAlert(this, ex.Message, I18nUtils.GetString("Errors", "Error"));
			}
		}
	}
}
