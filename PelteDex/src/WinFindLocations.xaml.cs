/*
 * Lets the user search a place-name service for locations, one page of results at a time, and pick
 * one. The search runs on a background worker through the provider chosen in cboProvider, which
 * only ever holds a single GeoNamesSearch. PageNumber is a dependency property whose change
 * callback raises the Find command, so next, previous and the page combo only change the number
 * and the search reruns itself. Each result sets the page count that drives the page combo and the
 * next check, and picking a location closes the dialog with a true result.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PelteDex.Shared;
using Galrador.UI;
using Galrador.WPF;
using System.Collections;
using System.Collections.Generic;
using Xceed.Wpf.Toolkit;
using PelteDex.Services;

namespace PelteDex
{
    /// <summary>
    /// WinFindLocations.xaml 的互動邏輯
    /// </summary>
    public partial class WinFindLocations : Window
    {
        #region Fields (4)

        /// <summary>
        /// Replaced on every search; the CanExecute handlers report false while it is busy, so no
        /// paging or selection command starts mid-load.
        /// </summary>
        private BackgroundWorker _worker;
        public static readonly DependencyProperty SelectedLocationProperty = DependencyProperty.Register(
            "SelectedLocation",
            typeof(IMapLocation),
            typeof(WinFindLocations),
            new PropertyMetadata(null));

        /// <summary>
        /// One-based page index, starting at 1. Its change callback reruns the search, so assigning
        /// a new value starts a fetch; assigning the current value does not, because WPF skips the
        /// callback when the value is unchanged.
        /// </summary>
        private static readonly DependencyProperty PageNumberProperty = DependencyProperty.Register(
            "PageNumber",
            typeof(int),
            typeof(WinFindLocations),
            new PropertyMetadata(1, PageNumber_Changed));

        /// <summary>
        /// Requested page size, 20 until a result reports the size the provider actually used.
        /// </summary>
        private static readonly DependencyProperty PageSizeProperty = DependencyProperty.Register(
            "PageSize",
            typeof(int),
            typeof(WinFindLocations),
            new PropertyMetadata(20));
        /// <summary>
        /// Total pages from the last result. It is 0 before any search and when nothing matched,
        /// which disables moving to the next page.
        /// </summary>
        private int _numPages = 0;
        /// <summary>
        /// Term of the latest search, so a different term starts again from page 1.
        /// </summary>
        private string _lastSearchTerm;

        #endregion Fields

        #region Constructors (2)

        public WinFindLocations()
            : this(string.Empty)
        {
        }

        public WinFindLocations(string searchTerm)
        {
            this.InitializeComponent();
            // The provider list holds one GeoNamesSearch, selected at once so Search finds a
            // provider.
            cboProvider.ItemsSource = new GeoNamesSearch[]{new GeoNamesSearch()}; 
            cboProvider.SelectedIndex = 0;
            // Stored in the text box; Window_Loaded starts a search when it is not empty.
            this.SearchTerm = searchTerm;
        }

        #endregion Constructors

        #region Delegates and Events (7)

        // Events (7) 
        private static void PageNumber_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static, so the instance is recovered from the sender before Find is
            // raised on it.
            var frm = d as WinFindLocations;
            if (frm == null)
            {
                return;
            }
            ApplicationCommands.Find.Execute(null, frm);
        }

        #endregion Delegates and Events

        #region Properties (3)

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
        /// Gets or sets the SearchTerm.
        /// </summary>
        public string SearchTerm
        {
            get { return this.txtSearchTerm.Text; }
            set { this.txtSearchTerm.Text = value; }
        }

        /// <summary>
        /// Gets or sets the SelectedLocation.
        /// </summary>
        public IMapLocation SelectedLocation
        {
            get { return this.GetValue(SelectedLocationProperty) as IMapLocation; }
            set { this.SetValue(SelectedLocationProperty, value); }
        }

        #endregion Properties

        #region Methods (18)

        // Private Methods (18) 

        private void CanMoveNext(object sender, CanExecuteRoutedEventArgs e)
        {
            // Next needs a known page count and a current page below it; with 3 pages, pages 1 and
            // 2 allow it and page 3 does not.
            e.CanExecute = this.IsLoaded && (this._worker == null || !this._worker.IsBusy) && this._numPages > 0 && this.PageNumber < this._numPages;
        }

        private void CanMovePrevious(object sender, CanExecuteRoutedEventArgs e)
        {
            // Previous is allowed on any page above the first, even before a page count is known.
            e.CanExecute = this.IsLoaded && (this._worker == null || !this._worker.IsBusy) && this.PageNumber > 1;
        }

        private void CanSelectLocation(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.IsLoaded && (this._worker == null || !this._worker.IsBusy) && this.lstLocations.SelectedItem != null;
        }

        private void cboPage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int pgNum = -1;
            // A null selection becomes an empty string that fails to parse, so clearing the
            // combo's items leaves PageNumber unchanged.
            if (int.TryParse((this.cboPage.SelectedValue ?? string.Empty).ToString(), out pgNum))
            {
                this.PageNumber = pgNum;
            }
        }

        private void imgProvider_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // When the selected provider is not an IRecipeServiceProvider, nothing is opened;
                // a failure to start the link is shown as an alert.
                var provider = this.cboProvider.SelectedItem as IRecipeServiceProvider;
                if (provider == null)
                {
                    return;
                }
                Process.Start(provider.LinkUrl);
            }
            catch (Exception ex)
            {
                DialogBox.ShowAlert(this, ex.Message, I18nUtils.GetString("Errors", "Error"));
            }
        }

        private void IsWorkerBusy(object sender, CanExecuteRoutedEventArgs e)
        { 
            e.CanExecute = this.IsLoaded && (this._worker == null || !this._worker.IsBusy);
        }

        private void itm_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            PelteDexCommands.DownloadRecipe.Execute(this.lstLocations.SelectedItem, this);
        }
        private void lst_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ApplicationCommands.Save.Execute(null, this);
        }

        private void NextPage(object sender, ExecutedRoutedEventArgs e)
        {
            // Only the number changes here; PageNumber_Changed starts the fetch.
            this.PageNumber++;
        }

        private void PreviousPage(object sender, ExecutedRoutedEventArgs e)
        {
            this.PageNumber--;
        }

        private void Search(object sender, ExecutedRoutedEventArgs e)
        {
            var selectedProvider = this.cboProvider.SelectedItem as ILocationServiceProvider;
            if (selectedProvider == null)
            {
                return;
            }
            var searchTerm = this.txtSearchTerm.Text;
            // A term of only spaces is rejected before any request is made.
            if (searchTerm.Trim().Length == 0)
            {
                DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "TermRequired"),
                                    I18nUtils.GetString("Errors", "Error"));
                return;
            }
            // A new term goes back to page 1; setting PageNumber runs Find again for that page.
            if (searchTerm != this._lastSearchTerm)
            {
                this._lastSearchTerm = searchTerm;
                if (this.PageNumber != 1)
                {
                    this.PageNumber = 1;
                    return;
                }
            }
            // The page values are read here on the UI thread because dependency properties cannot
            // be read from the worker thread.
            var pageSize = this.PageSize;
            var pageNum = this.PageNumber;
            WPFUtils.WaitForWorker(this._worker);
            this._worker = new BackgroundWorker();
            this._worker.DoWork += (s, dwe) =>
            {
                // The provider takes a zero-based page index, so page 1 on screen is requested as
                // index 0.
                var results = selectedProvider.FindLocation(searchTerm, pageNum - 1, pageSize);
                dwe.Result = results;
            };
            this._worker.RunWorkerCompleted += (s, rwe) =>
            {
                // Controls are re-enabled and the status cleared before the error check, so a
                // failed search leaves the window usable.
                this.cboPage.IsEnabled = true;
                this.lstLocations.IsEnabled = true;
                this.SetStatus(null, false);
                if (rwe.Error != null)
                {
                    DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ErrorLoadingRecipesFmt", rwe.Error.Message), I18nUtils.GetString("Errors", "Error"));

                    return;
                }
                if (rwe.Result is ILocationSearchResult)
                {
                    var res = rwe.Result as ILocationSearchResult;
                    // The provider's own paging replaces the requested values. Converting its
                    // zero-based page back to one-based can change PageNumber and so trigger
                    // another search through PageNumber_Changed.
                    this.PageSize = res.PageSize;
                    this.PageNumber = res.PageNumber + 1;
                    // Rounded up so a partial last page counts: 45 results at 20 per page give
                    // 2.25, so 3 pages and a combo listing 1 to 3.
                    this._numPages = Convert.ToInt32(Math.Ceiling((double)res.TotalResults / res.PageSize));
                    if (this._numPages > 0)
                    {
                        IEnumerable<int> pageNums = Enumerable.Range(1, this._numPages);
                        cboPage.ItemsSource = pageNums;
                    }
                    else
                    {
                        cboPage.ItemsSource = null;
                    }
                    // Shows the page number that was requested, together with the total page
                    // count.
                    this.SetStatus(I18nUtils.GetString("Strings", "PageNumTotalFmt", pageNum.ToString(), _numPages.ToString()), false);
                    this.lstLocations.ItemsSource = res.Locations;
                }
            };
            // The page combo and list stay disabled until the completion handler runs.
            this.cboPage.IsEnabled = false;
            this.lstLocations.IsEnabled = false;
            this._worker.RunWorkerAsync();
            this.SetStatus(I18nUtils.GetString("Strings","Loading"), true);
            WPFUtils.WaitForWorker(this._worker);
            // Asks WPF to re-query CanExecute now that the worker's state has changed, so the
            // paging and select commands update.
            CommandManager.InvalidateRequerySuggested();
        }

        private void SelectLocation(object sender, ExecutedRoutedEventArgs e)
        {
            // The dialog closes with a true DialogResult only when a location is selected.
            if (this.lstLocations.SelectedItem != null)
            {
                this.DialogResult = true;
            }
        }
        private void SetStatus(string message, bool showloadingBar)
        {
            // A null message hides both the progress bar and the label.
            if (message == null)
            {
                this.prgStatus.Visibility = Visibility.Collapsed;
                this.lblStatus.Visibility = Visibility.Collapsed;
                return;
            }
            // Passing false never hides a visible bar, so callers clear the status with null
            // first, as the search completion does before it shows the page count.
            if (showloadingBar)
            {
                this.prgStatus.Visibility = Visibility.Visible;
            }
            this.lblStatus.Visibility = Visibility.Visible;
            this.lblStatus.Text = message;
        }

        private void txt_KeyDown(object sender, KeyEventArgs e)
        {
            // Return and Tab both start a search from the term box.
            if (e.Key == Key.Return || e.Key == Key.Return || e.Key == Key.Tab)
            {
                ApplicationCommands.Find.Execute(null, this);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A term passed to the constructor is searched as soon as the window opens; an empty
            // term waits for the user.
            if (!String.IsNullOrEmpty(this.SearchTerm))
            {
                ApplicationCommands.Find.Execute(null, this);
            }
        }

        #endregion Methods
    }
}
