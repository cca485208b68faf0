/*
 * Searches the recipe provider picked in cboProvider by keyword, one page at a time, and downloads
 * a chosen recipe into the local SqLiteDal database. Search, download and save each run on a new
 * BackgroundWorker kept in _worker, and every command's CanExecute checks that worker, so only one
 * job runs at once. PageNumber is one-based in the window and zero-based toward the provider.
 * Changing it by the arrows, the page list or a search result runs Find again. A download hands
 * its result to SaveRecipe, which asks before overwriting and then shows the recipe.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PelteDex.Services.FatSecret;
using PelteDex.Shared;
using PelteDex.DAL;
using Galrador.UI;
using Galrador.WPF;

namespace PelteDex
{
	/// <summary>
	/// Online Search window
	/// </summary>
	public partial class WinOnlineSearch : Window
	{
		/// <summary>
		/// The current background job, null before the first search. Search, DownloadRecipe and
		/// SaveRecipe replace it, and the CanExecute handlers read IsBusy from it.
		/// </summary>
		BackgroundWorker _worker;
		/// <summary>
		/// Page count from the latest search result. It stays 0 until a result arrives, which keeps
		/// NextPage disabled.
		/// </summary>
		int _numPages;
		/// <summary>
		/// Term of the latest search, so a different term starts again from page 1.
		/// </summary>
		string _lastSearchTerm;

		/// <summary>
		/// One-based page shown to the user, default 1. Search subtracts 1 before calling the
		/// provider.
		/// </summary>
		private static readonly DependencyProperty PageNumberProperty =
			DependencyProperty.Register("PageNumber",
			 typeof(Int32), typeof(WinOnlineSearch),
			 new PropertyMetadata(1, PageNumber_Changed));

		/// <summary>
		/// Any real change of PageNumber runs Find, so NextPage, PreviousPage and cboPage only set
		/// the number and the search follows. WPF skips this callback when the new value equals the
		/// old one.
		/// </summary>
		static void PageNumber_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var win = d as WinOnlineSearch;
			if (win == null)
				return;

			ApplicationCommands.Find.Execute(null, win); // search
		}

		int PageNumber
		{
			get { return Convert.ToInt32((int)GetValue(PageNumberProperty)); }
			set { SetValue(PageNumberProperty, value); }
		}

		/// <summary>
		/// Results per page sent to the provider, default 20. After each search it takes the size
		/// the provider reports.
		/// </summary>
		private static readonly DependencyProperty PageSizeProperty =
			DependencyProperty.Register("PageSize",
			 typeof(Int32), typeof(WinOnlineSearch),
			 new PropertyMetadata(20));

		int PageSize
		{
			get { return Convert.ToInt32((int)GetValue(PageSizeProperty)); }
			set { SetValue(PageSizeProperty, value); }
		}

		public string SearchTerm
		{
			get { return txtSearchTerm.Text; }
			set { txtSearchTerm.Text = value; }
		}

		public WinOnlineSearch() : this(string.Empty) { }

		/// <summary>
		/// Only one provider is offered: a FatSecretSearch loaded with the token and secret saved
		/// in settings. If either is empty, EnsureProviderValid fetches a new pair on first use.
		/// </summary>
		public WinOnlineSearch(string searchTerm)
		{
			InitializeComponent();

			cboProvider.ItemsSource = new FatSecretSearch[]
			{ 
				new FatSecretSearch()
				{
					AuthToken = Properties.Settings.Default.FatSecretToken,
					AuthSecret = Properties.Settings.Default.FatSecretSecret
				}
			};
			cboProvider.SelectedIndex = 0;

			SearchTerm = searchTerm;
		}

		/// <summary>
		/// A term given to the constructor starts a search as soon as the window loads.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			if (!string.IsNullOrEmpty(SearchTerm))
				ApplicationCommands.Find.Execute(null, this);
		}

		/// <summary>
		/// Ensures the provider has an authorization secret and, if not, gets one
		/// </summary>
		/// <param name="selectedProvider">Recipe provider</param>
		private void EnsureProviderValid(IRecipeServiceProvider selectedProvider)
		{
			// Runs inside DoWork on the worker thread, so status goes out through ReportProgress,
			// which the worker's ProgressChanged handler writes to txtStatus. Other provider types
			// pass through unchanged.
			if (selectedProvider is FatSecretSearch)
			{
				var provider = (FatSecretSearch)selectedProvider;
				if (string.IsNullOrEmpty(provider.AuthToken) || string.IsNullOrEmpty(provider.AuthSecret))
				{

					_worker.ReportProgress(0, "Generating auth token");

					// need to retrieve secret
					var secrets = provider.GenerateAuthSecret();
					// Keeps the new pair in user settings so later windows reuse it instead of
					// generating another. Key is the token and Value is the secret.
					Properties.Settings.Default.FatSecretToken = secrets.Key;
					Properties.Settings.Default.FatSecretSecret = secrets.Value;
					Properties.Settings.Default.Save();

					provider.AuthToken = secrets.Key;
					provider.AuthSecret = secrets.Value;

					_worker.ReportProgress(0, I18nUtils.GetString("Strings", "Downloading"));
				}
			}
		}

		#region Search

		/// <summary>
		/// Needs a selected provider and a term that is not blank. A blank or whitespace-only term
		/// shows an alert and nothing runs.
		/// </summary>
		private void Search(object sender, ExecutedRoutedEventArgs e)
		{
			IRecipeServiceProvider selectedProvider = cboProvider.SelectedItem as IRecipeServiceProvider;
			if (selectedProvider == null)
				return;

			string searchTerm = txtSearchTerm.Text;
			if (searchTerm.Trim().Length == 0)
			{
				DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "RecipeNameRequired"), I18nUtils.GetString("Errors", "Error"));
				return;
			}

			// A new term goes back to page 1; setting PageNumber runs Find again for that page.
			if (searchTerm != _lastSearchTerm)
			{
				_lastSearchTerm = searchTerm;
				if (PageNumber != 1)
				{
					PageNumber = 1;
					return;
				}
			}

			// Read on the UI thread before the worker starts, because a DependencyObject's values
			// can only be read on the thread that owns it.
			int pageSize = PageSize;
			int pageNum = PageNumber;

			WPFUtils.WaitForWorker(_worker);
			_worker = new BackgroundWorker();
			_worker.WorkerReportsProgress = true;
			_worker.ProgressChanged += (s, pce) =>
			{
				txtStatus.Text = pce.UserState.ToString();
			};
			_worker.DoWork += (s, dwe) =>
			{
				// Credentials may be generated first. The query then asks for the zero-based page,
				// so UI page 2 requests index 1.
				EnsureProviderValid(selectedProvider);

				// do query
				SearchResult results = selectedProvider.FindRecipes(searchTerm, pageNum - 1, pageSize);
				dwe.Result = results;
			};
			_worker.RunWorkerCompleted += (s, rwe) =>
			{
				cboPage.IsEnabled = true;
				lstRecipes.IsEnabled = true;

				// check for errors
				if (rwe.Error != null)
				{
					txtStatus.Text = string.Empty; // get rid of loading message
					DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ErrorLoadingRecipesFmt", rwe.Error.Message), I18nUtils.GetString("Errors", "Error"));
				}
				else if (rwe.Result is SearchResult)
				{
					SearchResult results = rwe.Result as SearchResult;
					// Converts the provider's zero-based page back to one-based. When it equals
					// the page just requested nothing changes; if it differs, PageNumber_Changed
					// starts another search.
					PageSize = results.PageSize;
					PageNumber = results.PageNumber + 1;

					// Rounds up so a partial last page counts. For example, 45 results at 20 per
					// page gives 2.25, so 3 pages, and cboPage lists 1 to 3. Zero results gives 0
					// pages and an empty list.
					_numPages = Convert.ToInt32(Math.Ceiling((double)results.TotalResults / (double)results.PageSize));
					if (_numPages > 0)
					{
						var pageNumbers = Enumerable.Range(1, _numPages);
						cboPage.ItemsSource = pageNumbers;
					}
					else // no results
					{
						cboPage.ItemsSource = null;
					}

					// Shows the page number that was requested, not the one the provider returned.
					txtStatus.Text = I18nUtils.GetString("Strings", "PageNumTotalFmt", pageNum.ToString(), _numPages.ToString());

					lstRecipes.ItemsSource = results.Recipes;
				}
			};

			// Both stay disabled while the job runs and are enabled again in every completion
			// handler, whether or not there was an error.
			cboPage.IsEnabled = false;
			lstRecipes.IsEnabled = false;
			_worker.RunWorkerAsync();
			txtStatus.Text = I18nUtils.GetString("Strings", "Loading"); // loading message

			WPFUtils.WaitForWorker(_worker);
			CommandManager.InvalidateRequerySuggested();
		}

		#endregion

		#region Recipes

		private void ViewRecipe(object sender, ExecutedRoutedEventArgs e)
		{
			// Only FatSecretRecipeSummary items have a URL here; any other selection does nothing.
			FatSecretRecipeSummary recipe = lstRecipes.SelectedItem as FatSecretRecipeSummary;

			if (recipe == null)
				return;

			// display URL in browser
			try { System.Diagnostics.Process.Start(recipe.URL); }
			catch (Exception ex)
			{
				DialogBox.ShowAlert(this, ex.Message, I18nUtils.GetString("Errors", "Error"));
			}
		}

		/// <summary>
		/// Download needs an idle worker and a parameter. The parameter is the bound SelectedItem
		/// of lstRecipes from the button, or the same item passed on double-click.
		/// </summary>
		private void CanDownloadRecipe(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = IsLoaded && (_worker == null || !_worker.IsBusy) && (e.Parameter != null);
		}

		private void DownloadRecipe(object sender, ExecutedRoutedEventArgs e)
		{
			var selectedRecipe = e.Parameter as IRecipeSummary;
			IRecipeServiceProvider selectedProvider = cboProvider.SelectedItem as IRecipeServiceProvider;

			if (selectedRecipe == null || selectedProvider == null)
				return;

			WPFUtils.WaitForWorker(_worker);
			_worker = new BackgroundWorker();
			_worker.WorkerReportsProgress = true;
			_worker.ProgressChanged += (s, pce) =>
			{
				txtStatus.Text = pce.UserState.ToString();
			};
			_worker.DoWork += (s, dwe) =>
			{
				// Credentials are checked first, as in Search, and then the full recipe is fetched
				// by the summary's ID.
				EnsureProviderValid(selectedProvider);

				var recipe = selectedProvider.DownloadRecipe(selectedRecipe.ID);
				dwe.Result = recipe;
			};
			_worker.RunWorkerCompleted += (s, rwe) =>
			{
				cboPage.IsEnabled = true;
				lstRecipes.IsEnabled = true;
				txtStatus.Text = string.Empty;

				// check for errors
				if (rwe.Error != null)
				{
					txtStatus.Text = string.Empty; // get rid of loading message
					DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ErrorDownloadingRecipeFmt", rwe.Error.Message), I18nUtils.GetString("Errors", "Error"));
				}
				else if (rwe.Result is IRecipe)
				{
					var recipe = rwe.Result as IRecipe;

					// A successful download goes to SaveRecipe, which asks before overwriting a
					// stored copy.
					SaveRecipe(recipe, false);
				}
			};

			cboPage.IsEnabled = false;
			lstRecipes.IsEnabled = false;
			txtStatus.Text = I18nUtils.GetString("Strings", "Downloading");
			_worker.RunWorkerAsync();

			WPFUtils.WaitForWorker(_worker);
			CommandManager.InvalidateRequerySuggested();
		}

		/// <summary>
		/// When overWrite is true, the stored copy is deleted and the new one added. When it is
		/// false, the recipe is looked up first, and if one exists DoWork throws
		/// PelteDexException code 509, which the completion handler turns into a Yes/No prompt.
		/// Yes calls SaveRecipe again with overWrite true. On success the recipe opens in
		/// WinViewRecipe as a modal dialog.
		/// </summary>
		void SaveRecipe(IRecipe recipe, bool overWrite)
		{
			WPFUtils.WaitForWorker(_worker);
			_worker = new BackgroundWorker();
			if (overWrite)
			{
				_worker.DoWork += (s, dwe) =>
				{
					var dal = new SqLiteDal();
					dal.DeleteRecipe(recipe);
					dal.AddRecipes(new IRecipe[] { recipe }, null);
				};
			}
			else
			{
				_worker.DoWork += (s, dwe) =>
				{
					var dal = new SqLiteDal();

					// check to see if we need to overwrite
					try
					{
						var existingRecipe = dal.GetRecipe(recipe.ID);
						if (existingRecipe != null) // recipe exists, so ask before overwriting
							throw new PelteDexException(509, I18nUtils.GetString("Strings", "RecipeExists"));
						dal.AddRecipes(new IRecipe[] { recipe }, null); // no recipe exists, so save
					}
					catch (PelteDexException ex) // no recipe exists, so save
					{
						// Code 524 from GetRecipe is treated as no stored recipe, so the recipe is
						// added. Every other code, including the 509 thrown above, is rethrown and
						// reaches RunWorkerCompleted as rwe.Error.
						if (ex.Code == 524)
						{
							dal.AddRecipes(new IRecipe[] { recipe }, null);
						}
						else
						{
							throw;
						}
					}
				};
			}

			_worker.RunWorkerCompleted += (s, rwe) =>
			{
				cboPage.IsEnabled = true;
				lstRecipes.IsEnabled = true;
				txtStatus.Text = string.Empty;

				// check for errors
				if (rwe.Error != null)
				{
					var ex = rwe.Error as PelteDexException;

					if (ex != null &&
						ex.Code == 509)
					{
						if (DialogBox.Show(this, I18nUtils.GetString("Strings", "RecipeExistsOverwritePromptFmt", recipe.Name),
							I18nUtils.GetString("Strings", "RecipeExists"), DialogBoxType.YesNo, DialogBoxIcon.Question) == DialogBoxButton.Yes)
						{
							// Runs after this worker has completed, so the new job replaces a
							// finished _worker.
							SaveRecipe(recipe, true); // save again w/overwrites
						}
					}
					else
					{
						txtStatus.Text = string.Empty; // get rid of loading message
						DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ErrorDownloadingRecipeFmt", rwe.Error.Message), I18nUtils.GetString("Errors", "Error"));
					}
				}
				else
				{
					// Wraps the saved recipe for the viewer at its own serving count.
					var viewer = new WinViewRecipe(new ObservableRecipe(recipe), recipe.Servings) { Owner = this };
					viewer.ShowDialog();
				}
			};

			cboPage.IsEnabled = false;
			lstRecipes.IsEnabled = false;
			txtStatus.Text = I18nUtils.GetString("Strings", "Loading");
			_worker.RunWorkerAsync();

			WPFUtils.WaitForWorker(_worker);
			CommandManager.InvalidateRequerySuggested();
		}

		#endregion

		private void IsItemSelected(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = IsLoaded && (lstRecipes.SelectedItem != null);
		}

		private void IsWorkerBusy(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = IsLoaded && (_worker == null || !_worker.IsBusy);
		}

		/// <summary>
		/// Next is allowed only while a later page exists, so page 3 of 3 disables it. With no
		/// results _numPages is 0 and it stays off.
		/// </summary>
		private void CanMoveNext(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = IsLoaded && (_worker == null || !_worker.IsBusy) &&
				(_numPages > 0 && PageNumber < _numPages);
		}

		private void NextPage(object sender, ExecutedRoutedEventArgs e)
		{
			PageNumber += 1;
		}

		/// <summary>
		/// Previous stops at page 1.
		/// </summary>
		private void CanMovePrevious(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = IsLoaded && (_worker == null || !_worker.IsBusy) && (PageNumber > 1);
		}

		private void PreviousPage(object sender, ExecutedRoutedEventArgs e)
		{
			PageNumber -= 1;
		}

		/// <summary>
		/// A null selection becomes an empty string, which fails to parse and leaves PageNumber
		/// alone. A parsed number sets PageNumber and, through PageNumber_Changed, searches that
		/// page.
		/// </summary>
		private void cboPage_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			int newPageNumber = -1;
			if (Int32.TryParse((cboPage.SelectedValue ?? string.Empty).ToString(), out newPageNumber))
				this.PageNumber = newPageNumber;
		}

		private void itm_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			PelteDexCommands.DownloadRecipe.Execute(lstRecipes.SelectedItem, this);
		}

		/// <summary>
		/// Opens the selected provider's LinkUrl with the system's default handler. If it fails to
		/// start, an alert is shown.
		/// </summary>
		private void imgProvider_MouseDown(object sender, MouseButtonEventArgs e)
		{
			try
			{
				IRecipeServiceProvider provider = cboProvider.SelectedItem as IRecipeServiceProvider;
				if (provider == null)
					return;

				System.Diagnostics.Process.Start(provider.LinkUrl);
			}
			catch (Exception ex)
			{
				DialogBox.ShowAlert(this, ex.Message, I18nUtils.GetString("Errors", "Error"));
			}
		}
	}
}
