/*
 * Searches the provider chosen in the combo box for wines by name, one page at a time, and saves a
 * chosen result into the local store through SqLiteDal. Each operation runs on a new
 * BackgroundWorker held in _worker. While it runs, the page list and result list are disabled and
 * the CanExecute handlers refuse new searches, paging and downloads. Paging goes through
 * PageNumber: every change to it, from the arrows or the page combo, executes the Find command,
 * and a finished search writes the provider's page back. A download hands the wine to SaveWine,
 * which asks before replacing an existing entry and then opens WinViewWine.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PelteDex.Shared;
using Galrador.UI;
using Galrador.WPF;
using PelteDex.Services.WineCom;
using PelteDex.DAL;
using PelteDex.Services.Snooth;

namespace PelteDex
{
	/// <summary>
	/// Interaction logic for WinSearchWineCom.xaml
	/// </summary>
	public partial class WinSearchWineCom
	{
		/// <summary>
		/// PageNumber counts from 1 in the UI. Search passes it to the provider minus one, and the
		/// completed handler adds one to the provider's page. Its callback makes any change start a
		/// new search.
		/// </summary>
		static readonly DependencyProperty PageNumberProperty = DependencyProperty.Register("PageNumber", typeof(int), typeof(WinSearchWineCom), new PropertyMetadata(1, PageNumber_Changed));
		/// <summary>
		/// Only the starting page size; after each search it is replaced by the size the provider
		/// reports.
		/// </summary>
		static readonly DependencyProperty PageSizeProperty = DependencyProperty.Register("PageSize", typeof(int), typeof(WinSearchWineCom), new PropertyMetadata(20));

		public static readonly DependencyProperty ModeProperty = DependencyProperty.Register("Mode", typeof(SearchProviders), typeof(WinSearchWineCom), new PropertyMetadata(SearchProviders.WineDotCom));

		/// <summary>
		/// The current worker, replaced on each search, download or save. The CanExecute handlers
		/// read IsBusy from it, and null means nothing has run yet.
		/// </summary>
		BackgroundWorker _worker;
		/// <summary>
		/// Page count from the last successful search. It is 0 before any search or when nothing
		/// was found, and it limits NextPage.
		/// </summary>
		int _numPages;

		#region Public Properties
		static void PageNumber_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var d2 = d as WinSearchWineCom;
			if (d2 == null) return;

			// Runs the Find command against this window, so Search reads the new PageNumber. WPF
			// calls this only when the value really changes, so writing back an unchanged page
			// after a search starts no further search.
			ApplicationCommands.Find.Execute(null, d2);
		}

		int PageNumber
		{
			get { return Convert.ToInt32(GetValue(PageNumberProperty)); }
			set { SetValue(PageNumberProperty, value); }
		}

		int PageSize
		{
			get { return Convert.ToInt32(GetValue(PageSizeProperty)); }
			set { SetValue(PageSizeProperty, value); }
		}

		public SearchProviders Mode
		{
			get { return (SearchProviders)GetValue(ModeProperty); }
			set { SetValue(ModeProperty, value); }
		}

		public string SearchTerm
		{
			// Reads and writes the text box directly, so it works only after InitializeComponent.
			get { return txtSearchTerm.Text; }
			set { txtSearchTerm.Text = value; }
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="WinSearchWineCom"/> class.
		/// </summary>
		public WinSearchWineCom() : this(String.Empty) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="WinSearchWineCom"/> class.
		/// </summary>
		public WinSearchWineCom(string searchTerm) : this(searchTerm, SearchProviders.WineDotCom) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="WinSearchWineCom"/> class.
		/// </summary>
		public WinSearchWineCom(string searchTerm, SearchProviders provider)
		{
			InitializeComponent();

			// The order matters: the switch below picks by index, 0 for WineComSearch and 1 for
			// SnoothSearch.
			cboProvider.ItemsSource = new IWineServiceProvider[]
			                         	{
			                         		new WineComSearch(),
											new SnoothSearch()
			                         	};

			switch (provider)
			{
				case SearchProviders.Snooth:
					cboProvider.SelectedIndex = 1;
					break;

				case SearchProviders.WineDotCom:
				// Any other enum value falls back to the first provider.
				default:
					cboProvider.SelectedIndex = 0;
					break;
			}

			SearchTerm = searchTerm;
		}
		#endregion

		#region Event Handlers
		void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// A term given to the constructor starts a search once the window is shown.
			if (!String.IsNullOrEmpty(SearchTerm))
				ApplicationCommands.Find.Execute(null, this);
		}
		#endregion

		#region Commands
		void Search(object sender, ExecutedRoutedEventArgs e)
		{
			var selectedProvider = cboProvider.SelectedItem as IWineServiceProvider;
			// Nothing happens when no provider is selected.
			if (selectedProvider == null) return;

			var searchTerm = txtSearchTerm.Text;
			// A term of only whitespace is rejected with an alert; the untrimmed text is what goes
			// to the provider.
			if (searchTerm.Trim().Length == 0)
			{
				DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "NameIsRequired"), I18nUtils.GetString("Errors", "Error"));
				return;
			}

			// Dependency properties and controls can only be read on the UI thread, so the values
			// are copied into locals that the DoWork lambda captures.
			var pageSize = PageSize;
			var pageNum = PageNumber;
			WPFUtils.WaitForWorker(_worker);
			_worker = new BackgroundWorker { WorkerReportsProgress = true };

			_worker.ProgressChanged += (s, pce) => txtStatus.Text = pce.UserState.ToString();

			_worker.DoWork += (s, dwe) => 
			                  	{
			                  		// Providers count pages from zero.
			                  		var result = selectedProvider.FindWines(searchTerm, pageNum - 1, pageSize);
			                  		dwe.Result = result;
			                  	};
			_worker.RunWorkerCompleted += (s, rwe) =>
			                              	{
												cboPage.IsEnabled = true;
												lstWines.IsEnabled = true;

			                              		// On failure the old results and page list stay as
			                              		// they were.
			                              		if (rwe.Error != null)
			                              		{
			                              			txtStatus.Text = String.Empty;
			                              			DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ErrorLoading")+": "+ rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
			                              			return;
			                              		}

			                              		var result = rwe.Result as WineSearchResult;
			                              		if (result != null)
			                              		{
			                              			// The provider's values replace what was asked for;
			                              			// if PageNumber changes here, its callback starts
			                              			// another search.
			                              			PageSize = result.PageSize;
			                              			PageNumber = result.PageNumber + 1;
			                              			// Example: a provider reporting page 0, size 20 and
			                              			// 45 total results gives PageNumber 1 and
			                              			// Ceiling(2.25) = 3 pages, listed as 1, 2, 3 in
			                              			// cboPage.
			                              			_numPages = Convert.ToInt32(Math.Ceiling(result.TotalResults / (double)result.PageSize));

			                              			// With no results the page list is cleared and
			                              			// CanMoveNext stays false.
			                              			if (_numPages > 0)
			                              			{
			                              				var pages = Enumerable.Range(1, _numPages);
			                              				cboPage.ItemsSource = pages;
			                              			}
			                              			else cboPage.ItemsSource = null;

			                              			// Shows the page number that was requested, taken
			                              			// before the search started.
			                              			txtStatus.Text = I18nUtils.GetString("Strings", "PageNumTotalFmt", pageNum.ToString(), _numPages.ToString());

			                              			lstWines.ItemsSource = result.Wines;
			                              		}
			                              	};

			// Disabled here and re-enabled in every completed handler, whether or not the worker
			// failed.
			cboPage.IsEnabled = false;
			lstWines.IsEnabled = false;
			_worker.RunWorkerAsync();
			txtStatus.Text = I18nUtils.GetString("Strings", "Loading");

			WPFUtils.WaitForWorker(_worker);
			// Makes WPF query the CanExecute handlers again now, so the buttons follow the
			// worker's busy state.
			CommandManager.InvalidateRequerySuggested();
		}

		void ViewWine(object sender, ExecutedRoutedEventArgs e)
		{
			// Opens the selected result's web page with the system's default handler for its URL.
			var wine = lstWines.SelectedItem as IServiceWine;
			if (wine == null) return;

			try
			{
				Uri wineUri;
				// Only absolute http or https URLs are opened. Anything else, including a URL that
				// does not parse, returns without a message.
				if (!Uri.TryCreate(wine.Url, UriKind.Absolute, out wineUri) ||
					(wineUri.Scheme != Uri.UriSchemeHttp && wineUri.Scheme != Uri.UriSchemeHttps))
					return;

				System.Diagnostics.Process.Start(wineUri.AbsoluteUri);
			}
			catch (Exception ex)
			{
				DialogBox.ShowAlert(this, ex.Message, I18nUtils.GetString("Errors", "Error"));
			}
		}

		void CanDownloadWine(object sender, CanExecuteRoutedEventArgs e)
		{
			// The parameter is the list's selected item, bound through the Download button's
			// CommandParameter or passed by a double-click, so nothing can be downloaded without a
			// selection.
			e.CanExecute = IsLoaded && (_worker == null || !_worker.IsBusy) && e.Parameter != null;
		}

		void DownloadWine(object sender, ExecutedRoutedEventArgs e)
		{
			// Takes the wine from the command parameter, not from the list.
			var selectedWine = e.Parameter as IServiceWine;
			var selectedProvider = cboProvider.SelectedItem as IWineServiceProvider;
			if (selectedWine == null || selectedProvider == null) return;

			WPFUtils.WaitForWorker(_worker);
			_worker = new BackgroundWorker { WorkerReportsProgress = true };

			_worker.ProgressChanged += (s, pce) => txtStatus.Text = pce.UserState.ToString();

			_worker.DoWork += (s, dwe) =>
			                  	{
			                  		// Runs on the worker thread; an exception from the provider
			                  		// arrives as rwe.Error.
			                  		var result = selectedProvider.DownloadWine(selectedWine);
			                  		dwe.Result = result;
			                  	};

			_worker.RunWorkerCompleted += (s, rwe) =>
			                              	{
												cboPage.IsEnabled = true;
												lstWines.IsEnabled = true;
												txtStatus.Text = string.Empty;
			                              		if (rwe.Error != null)
			                              		{
			                              			txtStatus.Text = string.Empty;
			                              			DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ErrorDownloadingRecipeFmt", rwe.Error.Message), I18nUtils.GetString("Errors", "Error"));
			                              			return;
			                              		}

			                              		var result = rwe.Result as IWine;
			                              		if (result != null)
			                              		{
			                              			// The download's worker has finished by now, so
			                              			// SaveWine starts its own worker in _worker.
			                              			SaveWine(result, false);
			                              		}
			                              	};

			cboPage.IsEnabled = false;
			lstWines.IsEnabled = false;
			txtStatus.Text = I18nUtils.GetString("Strings", "Downloading");
			_worker.RunWorkerAsync();

			WPFUtils.WaitForWorker(_worker);
			CommandManager.InvalidateRequerySuggested();
		}

		/// <summary>
		/// Stores the wine with SqLiteDal on a worker. With overWrite false, an existing entry with
		/// the same WineID raises ItemWithNameExists. The completed handler then asks the user and,
		/// on OK, calls this method again with overWrite true. On success the wine opens in
		/// WinViewWine as a modal dialog.
		/// </summary>
		private void SaveWine(IWine wine, bool overWrite)
		{
			WPFUtils.WaitForWorker(_worker);
			_worker = new BackgroundWorker();

			//if the user wants to overwrite - delete first then insert to avoid key conflict
			if (overWrite)
			{
				_worker.DoWork += (s, dwe) =>
				                  	{
				                  		var sqlite = new SqLiteDal();
				                  		sqlite.DeleteWine(wine);
				                  		sqlite.AddWines(new[] {wine}, null);
				                  	};
			}
			else
			{
				_worker.DoWork += (s, dwe) =>
				                  	{
				                  		// Each worker creates its own SqLiteDal on the worker
				                  		// thread.
				                  		var sqlite = new SqLiteDal();

				                  		// AddWines keeps only the region's ID, so a region the database doesn't
				                  		// know is stored first; a stored one of the same name is taken instead.
				                  		// This runs before the overwrite prompt, so both paths find it stored.
				                  		if (wine.Region != null && sqlite.GetWineRegionByID(wine.Region.RegionID) == null)
				                  		{
				                  			var known = sqlite.GetRegions().FirstOrDefault(r => r.RegionName == wine.Region.RegionName && r.SubRegionName == wine.Region.SubRegionName && r.Country == wine.Region.Country);
				                  			if (known != null)
				                  				wine.Region = known;
				                  			else
				                  				sqlite.AddWineRegions(new[] {wine.Region}, null);
				                  		}

				                  		try
				                  		{
				                  			//check if the wine already exists
				                  			var existing = sqlite.GetWine(wine.WineID);
				                  			// Throwing here lands in the catch below, where the
				                  			// code is not ItemDoesNotExist, so it is rethrown to
				                  			// RunWorkerCompleted. The insert happens only in that
				                  			// catch, when the lookup itself reports
				                  			// ItemDoesNotExist.
				                  			if (existing != null)
				                  				throw new PelteDexException((int)PelteDexExceptionCode.ItemWithNameExists, I18nUtils.GetString("Errors", "ItemExists"));
				                  		}
				                  		catch (PelteDexException ex)
				                  		{
											//don't bubble up item doesn't exist
				                  			if (ex.Code == (int) PelteDexExceptionCode.ItemDoesNotExist)
				                  				sqlite.AddWines(new[] {wine}, null);
				                  			else
				                  				throw;
				                  		}
				                  	};
				
			}

			_worker.RunWorkerCompleted += (s, rwe) =>
			                              	{
												cboPage.IsEnabled = true;
												lstWines.IsEnabled = true;

												txtStatus.Text = string.Empty;
												if (rwe.Error != null)
												{
													// Only the exists error leads to the overwrite
													// prompt; any other failure, including one from the
													// lookup, gets the error alert.
													var ex = rwe.Error as PelteDexException;
													if (ex != null && ex.Code == (int) PelteDexExceptionCode.ItemWithNameExists)
													{
														if (DialogBox.Show(this, I18nUtils.GetString("Strings", "WineExistsOverwritePromptFmt", wine.Name), I18nUtils.GetString("Errors", "ItemExists")) == DialogBoxButton.OK)
														{
															// Calls again with overWrite true; cancelling the
															// prompt leaves the database untouched.
															SaveWine(wine, true);
														}
													}
													else
													{
														txtStatus.Text = string.Empty;
														DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ErrorDownloadingRecipeFmt", rwe.Error.Message), I18nUtils.GetString("Errors", "Error"));
													}
												}
												else
												{
													//switch to view
													var wineWin = new WinViewWine(new ObservableWine(wine)) { Owner = this };
													// Modal, so this handler waits until the viewer is
													// closed.
													wineWin.ShowDialog();
												}
			                              	};

			cboPage.IsEnabled = false;
			lstWines.IsEnabled = false;
			txtStatus.Text = I18nUtils.GetString("Strings", "Loading");
			_worker.RunWorkerAsync();

			WPFUtils.WaitForWorker(_worker);
			CommandManager.InvalidateRequerySuggested();
		}

		void IsItemSelected(object sender, CanExecuteRoutedEventArgs e)
		{
			// View needs a selected result, and it is allowed even while a worker runs.
			e.CanExecute = IsLoaded && lstWines.SelectedItem != null;
		}

		void IsWorkerBusy(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = IsLoaded && (_worker == null || !_worker.IsBusy);
		}

		void CanMoveNext(object sender, CanExecuteRoutedEventArgs e)
		{
			// Example: with 3 pages, Next is enabled on pages 1 and 2 only.
			e.CanExecute = IsLoaded && (_worker == null || !_worker.IsBusy) && _numPages > 0 && PageNumber < _numPages;
		}

		void NextPage(object sender, ExecutedRoutedEventArgs e)
		{
			// Changing PageNumber runs the search through its callback.
			PageNumber++;
		}

		void CanMovePrevious(object sender, CanExecuteRoutedEventArgs e)
		{
			// Previous is disabled on page 1 and does not depend on _numPages.
			e.CanExecute = IsLoaded && (_worker == null || !_worker.IsBusy) && PageNumber > 1;
		}

		void PreviousPage(object sender, ExecutedRoutedEventArgs e)
		{
			PageNumber--;
		}
		#endregion

		#region Child Event Handlers
		void cboPage_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			int i;
			// A null selection, such as after the page list is replaced, becomes an empty string
			// that fails to parse and leaves PageNumber alone. Choosing the current page does not
			// change the value, so no search starts.
			if (Int32.TryParse((cboPage.SelectedValue ?? string.Empty).ToString(), out i))
				PageNumber = i;
		}

		private void itm_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Passes the selection as the parameter, as the Download button does.
			PelteDexCommands.DownloadRecipe.Execute(lstWines.SelectedItem, this);
		}

		private void imgProvider_MouseDown(object sender, MouseButtonEventArgs e)
		{
			try
			{
				var provider = cboProvider.SelectedItem as IWineServiceProvider;
				if (provider == null) return;

				// Opens the selected provider's LinkUrl with the system's default handler; any
				// failure is shown as an alert.
				System.Diagnostics.Process.Start(provider.LinkUrl);
			}
			catch (Exception ex)
			{
				DialogBox.ShowAlert(this, ex.Message, I18nUtils.GetString("Errors", "Error"));
			}
		}
		#endregion
	}
}
