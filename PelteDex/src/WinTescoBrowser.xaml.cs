/*
 * Lets the user pick a product either by browsing categories or by searching page by page. Each
 * remote call runs on a BackgroundWorker. The worker's completion handler runs on the UI thread
 * and fills one of three ObservableCollections. These collections are kept in ObjectDataProvider
 * resources that the XAML lists and grids bind to. _numWorkers counts the loads in progress and
 * drives IsBusy. Changing SelectedCategory loads that category, and changing PageNumber re-runs
 * Find for that page. DetailedSelectedProduct is re-bound to the active tab's grid on every tab
 * change, and the Save command ends the dialog with DialogResult true.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using PelteDex.Core;
using PelteDex.Core.TescoSecureEndpoint;
using PelteDex.Services;
using PelteDex.Services.Tesco;
using PelteDex.Shared;
using Galrador;
using Galrador.UI;
using Galrador.WPF;
using Convert = System.Convert;
using Binding = System.Windows.Data.Binding;
using TescoProduct = PelteDex.Core.TescoSecureEndpoint.Product;

namespace PelteDex
{
	public partial class WinTescoBrowser
	{
		public enum Tabs { Browse, Search }

		/// <summary>
		/// Defaults to Browse, so setting Search in the constructor is a real change and the
		/// callback selects the search tab; any value other than Browse selects the search tab.
		/// </summary>
		public static readonly DependencyProperty DisplayModeProperty = DependencyProperty.Register("DisplayMode", typeof (Tabs), typeof (WinTescoBrowser), new UIPropertyMetadata(Tabs.Browse, DisplayMode_Changed));
		/// <summary>
		/// Incremented just before each RunWorkerAsync and decremented in each completion handler,
		/// both on the UI thread, so no locking is needed; IsBusy is true while it is above zero.
		/// </summary>
		private int _numWorkers;
		/// <summary>
		/// Holds only the most recent search worker; the CanExecute handlers look at it to block
		/// Refresh and paging while a search runs.
		/// </summary>
		private BackgroundWorker _worker;
		/// <summary>
		/// Page count from the last search response; it stays 0 until a search completes, which
		/// keeps NextPage disabled.
		/// </summary>
		private int _numPages;
		private string _lastSearchTerm;

		private static void DisplayMode_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var window = (WinTescoBrowser) d;
			var mode = (Tabs) e.NewValue;
			switch (mode)
			{
				case Tabs.Browse:
					window.tbcMain.SelectedItem = window.tabBrowse;
					break;
				default:
					window.tbcMain.SelectedItem = window.tabSearch;
					break;
			}
		}

		public Tabs DisplayMode
		{
			get { return (Tabs) GetValue(DisplayModeProperty); }
			set { SetValue(DisplayModeProperty, value); }
		}

		/// <summary>
		/// Starts at 1, and every change runs Find; WPF calls the callback only when the value
		/// differs, so setting the current page again starts no search.
		/// </summary>
		private static readonly DependencyProperty PageNumberProperty = DependencyProperty.Register("PageNumber", typeof (int), typeof (WinTescoBrowser), new PropertyMetadata(1, PageNumber_Changed));

		private static void PageNumber_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var window = d as WinTescoBrowser;
			if (window == null) return;

			ApplicationCommands.Find.Execute(null, window);
		}

		private Int32 PageNumber
		{
			get { return Convert.ToInt32(GetValue(PageNumberProperty)); }
			set { this.SetValue(PageNumberProperty, value); }
		}

		public static readonly DependencyProperty SelectedCategoryProperty =
			DependencyProperty.Register(
				"SelectedCategory",
				typeof (Category),
				typeof (WinTescoBrowser),
				new UIPropertyMetadata(default(Category), Category_Changed));

		/// <summary>
		/// A null or non-Category value does nothing, so the product grid keeps the last category's
		/// products.
		/// </summary>
		private static void Category_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var window = (WinTescoBrowser) d;
			var category = e.NewValue as Category;
			if (category != null)
			{
				window.ShowCategory(category);
			}
		}

		public Category SelectedCategory
		{
			get { return GetValue(SelectedCategoryProperty) as Category; }
			set { SetValue(SelectedCategoryProperty, value); }
		}

		public static readonly DependencyProperty DetailedSelectedProductProperty =
			DependencyProperty.Register(
				"DetailedSelectedProduct",
				typeof (ITescoProduct),
				typeof (WinTescoBrowser),
				new UIPropertyMetadata(default(ITescoProduct)));

		public ITescoProduct DetailedSelectedProduct
		{
			get { return GetValue(DetailedSelectedProductProperty) as ITescoProduct; }
			set { SetValue(DetailedSelectedProductProperty, value); }
		}

		public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register(
			"IsBusy", typeof (bool), typeof (WinTescoBrowser), new PropertyMetadata(false));

		public bool IsBusy
		{
			get { return (bool) GetValue(IsBusyProperty); }
			set { SetValue(IsBusyProperty, value); }
		}

		/// <summary>
		/// The collection lives in the ObjectDataProvider's ObjectInstance, so replacing it here
		/// updates every XAML binding that uses the resource as its source.
		/// </summary>
		public ObservableCollection<Category> Categories
		{
			get
			{
				var provider = FindResource("Categories") as ObjectDataProvider;
				return provider.ObjectInstance as ObservableCollection<Category>;
			}
			set
			{
				var provider = FindResource("Categories") as ObjectDataProvider;
				provider.ObjectInstance = value;
			}
		}

		public ObservableCollection<ITescoProduct> ProductsInCategory
		{
			get
			{
				var provider = FindResource("ProductsInCategory") as ObjectDataProvider;
				return provider.ObjectInstance as ObservableCollection<ITescoProduct>;
			}
			set
			{
				var provider = FindResource("ProductsInCategory") as ObjectDataProvider;
				provider.ObjectInstance = value;
			}
		}

		public ObservableCollection<ITescoProduct> ProductsFromSearch
		{
			get
			{
				var provider = FindResource("ProductsFromSearch") as ObjectDataProvider;
				return provider.ObjectInstance as ObservableCollection<ITescoProduct>;
			}
			set
			{
				var provider = FindResource("ProductsFromSearch") as ObjectDataProvider;
				provider.ObjectInstance = value;
			}
		}

		public WinTescoBrowser() : this(string.Empty)
		{
		}

		/// <summary>
		/// InitializeComponent must run first, because the DisplayMode callback uses tbcMain and
		/// the collection setters look up the window's resources.
		/// </summary>
		public WinTescoBrowser(string searchText)
		{
			InitializeComponent();
			this.DisplayMode = Tabs.Search;
			this.txtFoodName.Text = searchText;
			ProductsInCategory = new ObservableCollection<ITescoProduct>();
			ProductsFromSearch = new ObservableCollection<ITescoProduct>();
			this.Categories = new ObservableCollection<Category>();
		}

		/// <summary>
		/// SelectedCategory is still null at load, so Refresh loads the category list; a search
		/// runs only when the constructor was given non-blank text.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			NavigationCommands.Refresh.Execute(null, this);
			if (!string.IsNullOrWhiteSpace(txtFoodName.Text))
			{
				ApplicationCommands.Find.Execute(null, this);
			}
		}

		/// <summary>
		/// Null hides both the label and the progress bar; any other string shows both with that
		/// text.
		/// </summary>
		private void SetStatus(string message)
		{
			if (message == null)
			{
				prgStatus.Visibility = Visibility.Collapsed;
				lblStatus.Visibility = Visibility.Collapsed;
			}
			else
			{
				prgStatus.Visibility = Visibility.Visible;
				lblStatus.Visibility = Visibility.Visible;
				lblStatus.Text = message;
			}
		}

		#region Product Categories

		/// <summary>
		/// Fetches the category list in the background and puts it in place of whatever
		/// Categories already holds.
		/// </summary>
		private void ShowCategories()
		{
			IEnumerable<Category> cats = null;

			// The provider is obtained on the UI thread before the worker starts, because the call
			// takes the window.
			var service = WPFBLL.GetTescoSearchProvider(this);
			// Without a Tesco account there are no categories to show.
			if (service == null) return;
			var worker = new BackgroundWorker();
			worker.DoWork += delegate
			                 	{
			                 		if (service == null) return;

			                 		//Get categories
			                 		cats = service.GetCategories();
			                 	};

			// Runs on the UI thread, because the worker was started from it, so the bound
			// collections can be changed here.
			worker.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs rwe)
			                             	{
			                             		SetStatus(null);
			                             		// Decremented before the error check, so a failed
			                             		// load still counts down and IsBusy can return to
			                             		// false.
			                             		--_numWorkers;
			                             		IsBusy = _numWorkers > 0;
			                             		if (rwe.Error != null)
			                             		{
			                             			DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "ErrorLoading"));
			                             			return;
			                             		}
			                             		ProductsInCategory.Clear();
			                             		Categories.Clear();

			                             		foreach (var c in cats)
			                             		{
			                             			Categories.Add(c);
			                             		}
			                             	};
			SetStatus(I18nUtils.GetString("Strings", "LoadingCategories"));	//Update label
			IsBusy = true;
			++_numWorkers;
			worker.RunWorkerAsync();
		}

		/// <summary>
		/// Setting SelectedCategory triggers Category_Changed, which loads that category's
		/// products.
		/// </summary>
		private void trvCategories_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			this.SelectedCategory = e.NewValue as Category;
		}

		private void ShowCategory(Category cat)
		{
			if (cat == null) return;

			WaitForWorker();	//Prevent multiple threads from writing to search collection

			IEnumerable<ITescoProduct> productsInCat = null;

			var service = WPFBLL.GetTescoSearchProvider(this);
			if (service == null) return;
			var worker = new BackgroundWorker();
			worker.DoWork += delegate
			                 	{
			                 		if (service == null) return;

			                 		//Get products
			                 		productsInCat = service.GetProductsByCategory(cat);
			                 	};

			// Products are wrapped in ObservableTescoProduct because TescoFoodSummary loads
			// alternatives only for that type.
			worker.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs rwe)
			                             	{
			                             		SetStatus(null);
			                             		--_numWorkers;
			                             		IsBusy = _numWorkers > 0;
			                             		if (rwe.Error != null)
			                             		{
			                             			DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "ErrorLoading"));
			                             			return;
			                             		}
			                             		ProductsInCategory.Clear();

			                             		foreach (var prod in productsInCat)
			                             		{
			                             			ProductsInCategory.Add(new ObservableTescoProduct(prod));
			                             		}
			                             	};
			SetStatus(I18nUtils.GetString("Strings", "Loading"));	//Update label
			IsBusy = true;
			++_numWorkers;
			worker.RunWorkerAsync();
		}

		#endregion

		#region Command states

		/// <summary>
		/// Reads the active tab's grid directly, so OK is enabled only when the visible tab has a
		/// detailed selection.
		/// </summary>
		private void IsItemSelected(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = (this.IsLoaded && ((tbcMain.SelectedItem == this.tabSearch && dgSearch.DetailedSelectedProduct != null) || (tbcMain.SelectedItem == this.tabBrowse && dgBrowse.DetailedSelectedProduct != null)));
		}

		private void CanAlwaysExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		/// <summary>
		/// Only the search worker is checked, and a null _worker before the first search allows
		/// Refresh.
		/// </summary>
		private void IsWorkerBusy(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = (this.IsLoaded && (this._worker == null || !this._worker.IsBusy));
		}

		/// <summary>
		/// With _numPages 5, page 4 allows Next, which sets page 5 and searches it; at page 5 Next
		/// is disabled.
		/// </summary>
		private void CanMoveNext(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = (this.IsLoaded && (this._worker == null || !this._worker.IsBusy) && this._numPages > 0 && this.PageNumber < this._numPages);
		}

		private void CanMovePrevious(object sender, CanExecuteRoutedEventArgs e)
		{
			// Disabled on page 1, so paging through these commands never takes PageNumber below 1.
			e.CanExecute = (this.IsLoaded && (this._worker == null || !this._worker.IsBusy) && PageNumber > 1);
		}

		#endregion

		#region Miscellaneous methods

		private void WaitForWorker()
		{
			WPFUtils.WaitForWorker(this._worker);	//Prevent multiple threads from writing to search collection
		}

		#endregion

		#region Commands

		private void CloseWindow(object sender, ExecutedRoutedEventArgs e)
		{
			this.Close();
		}

		private void ShowHelp(object sender, ExecutedRoutedEventArgs e)
		{
			WPFUtils.OpenHelp("Tesco.html");
		}

		/// <summary>
		/// With no category selected this reloads the category list; otherwise it reloads the
		/// selected category's products.
		/// </summary>
		private void Refresh(object sender, ExecutedRoutedEventArgs e)
		{
			if (this.SelectedCategory == null)
			{
				ShowCategories();
			}
			else
			{
				ShowCategory(this.SelectedCategory);
			}
		}

		/// <summary>
		/// Browse mode filters the rows already loaded on the client; Search mode queries the
		/// service for the current page.
		/// </summary>
		private void FindFoods(object sender, ExecutedRoutedEventArgs e)
		{
			switch (DisplayMode)
			{
				case Tabs.Browse:
					var cvs = dgBrowse.FoodsSource;

					var selected = dgBrowse.SelectedIndex;

					var searchTerm = txtFilter.Text.Trim();
					// A blank term shows every row, while string.Contains is ordinal and
					// case-sensitive, so "milk" does not match "Milk".
					cvs.View.Filter = delegate(object obj)
					                  	{
					                  		var product = obj as ITescoProduct;
					                  		if (string.IsNullOrWhiteSpace(searchTerm)) return true;
					                  		return product.Name.Contains(searchTerm);
					                  	};

					// Restores the earlier index only while it is below the Foods count: index 7
					// with 5 items selects row 0.
					if (dgBrowse.Foods.Count > selected)
						dgBrowse.SelectedIndex = selected;
					else
						dgBrowse.SelectedIndex = 0;
					break;
				case Tabs.Search:
				default:
					searchTerm = txtFoodName.Text.Trim();
					DoSearch(searchTerm);
					break;
			}
		}

		/// <summary>
		/// PageNumber is read here on the UI thread, because a dependency property cannot be read
		/// from the worker thread; each request asks for 100 products.
		/// </summary>
		private void DoSearch(string searchTerm)
		{
			TescoSearchResponse resp = null;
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
			var pageNum = this.PageNumber;

			var service = WPFBLL.GetTescoSearchProvider(this);
			if (service == null) return;
			// Replacing the field makes the CanExecute handlers track this search from now on.
			_worker = new BackgroundWorker();
			_worker.DoWork += delegate
			             	{
			             		if (service == null) return;

			             		resp = service.SearchFoods(searchTerm, pageNum, 100);
			             	};

			_worker.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs rwe)
			                         	{
			                         		SetStatus(null);
			                         		--this._numWorkers;
			                         		IsBusy = this._numWorkers > 0;

			                         		if (rwe.Error != null)
			                         		{
			                         			DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "ErrorLoading"));
			                         			return;
			                         		}

			                         		ProductsFromSearch.Clear();

			                         		//Display total pages in page drop down list
			                         		_numPages = resp.NumPages;
			                         		// For example, NumPages 3 fills the page combo with 1,
			                         		// 2 and 3; a count of 0 clears it.
			                         		if (_numPages > 0)
			                         		{
			                         			var pages = Enumerable.Range(1, _numPages);
			                         			cboPage.ItemsSource = pages;
			                         		}
			                         		else
			                         		{
			                         			cboPage.ItemsSource = null;
			                         		}

			                         		foreach (var prod in resp.Products)
			                         		{
			                         			ProductsFromSearch.Add(new ObservableTescoProduct(prod));
			                         		}
			                         	};

			SetStatus(I18nUtils.GetString("Strings", "Searching"));	//Update label
			IsBusy = true;
			++this._numWorkers;
			this._worker.RunWorkerAsync();
		}

		/// <summary>
		/// The change callback runs Find, which searches again for the new page.
		/// </summary>
		private void NextPage(object sender, ExecutedRoutedEventArgs e)
		{
			++PageNumber;
		}

		private void PreviousPage(object sender, ExecutedRoutedEventArgs e)
		{
			--PageNumber;
		}

		/// <summary>
		/// A null SelectedValue becomes an empty string and fails TryParse, so PageNumber stays as
		/// it is.
		/// </summary>
		private void cboPage_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var no = -1;
			if (int.TryParse((cboPage.SelectedValue ?? string.Empty).ToString(), out no))
			{
				this.PageNumber = no;
			}
		}

		/// <summary>
		/// When the window is shown with ShowDialog, setting DialogResult closes it and ShowDialog
		/// returns true.
		/// </summary>
		private void SelectFood(object sender, ExecutedRoutedEventArgs e)
		{
			DialogResult = true;
		}

		#endregion

		#region Control events

		/// <summary>
		/// Sends a double-click through the Save command, the same command the OK button uses.
		/// </summary>
		private void dg_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			ApplicationCommands.Save.Execute(null, this);
		}

		/// <summary>
		/// SelectionChanged is a bubbling routed event, so changes in the page combo inside the
		/// search tab also reach here and re-bind to the same grid; ClearValue drops the old
		/// binding so the other tab's product is never shown.
		/// </summary>
		private void tbcMain_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			this.ClearValue(DetailedSelectedProductProperty);
			if (tbcMain.SelectedItem == this.tabSearch)
			{
				this.DisplayMode = Tabs.Search;
				this.SetBinding(DetailedSelectedProductProperty, new Binding("DetailedSelectedProduct") { Source = this.dgSearch });
			}
			else if (tbcMain.SelectedItem == this.tabBrowse)
			{
				this.DisplayMode = Tabs.Browse;
				this.SetBinding(DetailedSelectedProductProperty, new Binding("DetailedSelectedProduct") { ElementName = "dgBrowse" });
			}
		}

		#endregion
	}
}
