/*
 * Fetches recipe summaries from a remote web service, shows them in a read-only Xceed grid,
 * filters them locally by name and category, and saves a chosen recipe into the SQLite database.
 * Every network or database call runs on a BackgroundWorker, and its completion handler updates
 * the UI. The shared downloadWorker field is replaced for each new operation, and the Refresh,
 * Search and Save commands are disabled while it is busy. On load the window asks for the total
 * recipe count and then executes Refresh, which loads a random batch. Save first checks the local
 * database in CheckRecipeExists, which then calls DownloadRecipe with an overwrite flag chosen by
 * the user.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;

using Galrador;
using Galrador.UI;
using Galrador.WPF;
using PelteDex.Shared;
using Xceed.Wpf.DataGrid;

namespace PelteDex {
   public partial class WinDownloadRecipes : Window {

      /// <summary>
      /// Holds the most recent worker. The CanExecute handlers read its IsBusy, so each operation
      /// must assign its new worker here before starting it, or the commands stay enabled while it
      /// runs.
      /// </summary>
      private BackgroundWorker downloadWorker;
      
      /* Constructor */
      public WinDownloadRecipes() {
         InitializeComponent();
      }

      /* Private Methods */
      private void Window_Loaded(object sender, RoutedEventArgs e) {
         downloadWorker = new BackgroundWorker();
         // This first worker only asks the service for the total number of recipes. The random
         // list is loaded afterwards through the Refresh command.
         downloadWorker.DoWork += (s, dwe) => {
            PelteDexDownload.RecipeService downloader = new PelteDex.PelteDexDownload.RecipeService();
            // Every service call in this window sets Url from the ShareUrl setting, so changing
            // that setting redirects all requests.
            downloader.Url = Properties.Settings.Default.ShareUrl;
            dwe.Result = downloader.GetRecipeCount();
         };
         downloadWorker.RunWorkerCompleted += (s, rwe) => {
            SetStatus(null);

            // If the request failed, count stays 0 and the label keeps whatever it held before.
            int count = 0;
            if(rwe.Error == null) {
               // The result goes through ToString and TryParse, so a null or non-numeric reply
               // clears the label instead of throwing. For example, a reply of 1520 parses to
               // 1520, while null becomes an empty string, fails to parse and leaves the label
               // empty.
               if(Int32.TryParse((rwe.Result ?? string.Empty).ToString(), out count)) {
                  lblAvailable.Text = Shared.I18nUtils.GetString("Strings", "TotalRecipesAvailableFmt", count.ToString());
               } else {
                  lblAvailable.Text = string.Empty;
               }
            }

            // Runs even when the count request failed, so the random list is still attempted.
            NavigationCommands.Refresh.Execute(null, this);
         };

         SetStatus(Shared.I18nUtils.GetString("Strings","Loading"));
         // The grid stays disabled until a list arrives. GetRandom's completion handler enables it
         // again only on success.
         dgRecipes.IsEnabled = false;
         downloadWorker.RunWorkerAsync();
         WPFUtils.WaitForWorker(downloadWorker);
         CommandManager.InvalidateRequerySuggested();
      }

      private void GetRandom(object sender, ExecutedRoutedEventArgs e) {

         WPFUtils.WaitForWorker(downloadWorker);
         downloadWorker = new BackgroundWorker();
         downloadWorker.DoWork += (s, dwe) => {
            PelteDexDownload.RecipeService downloader = new PelteDexDownload.RecipeService();
            downloader.Url = Properties.Settings.Default.ShareUrl;

            // The reply node is wrapped in an XmlNodeReader so that LINQ to XML can load it as a
            // document.
            System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Load(new System.Xml.XmlNodeReader(downloader.GetRecipes(30)));
            // If the root element is missing, this is null and the next access throws. The
            // exception reaches the completion handler as rwe.Error and is shown as a loading
            // error.
            var peltedex = doc.Element("peltedex");

            // A missing recipes element is replaced by an empty one, so the loop adds nothing and
            // the grid shows zero rows.
            var recipes = (peltedex.Element("recipes") ?? new System.Xml.Linq.XElement("recipes")).Elements("recipe");
            ObservableCollection<ObservableRecipe> results = new ObservableCollection<ObservableRecipe>();
            foreach(System.Xml.Linq.XElement element in recipes) {
               results.Add(ObservableRecipe.FromXElementSummary(element));
            }
            // Categories arrive as one comma-separated string. An absent cats element yields an
            // empty string.
            string list = (peltedex.Element("cats") ?? new System.Xml.Linq.XElement("cats")).Value;

            // Both values go back in one array, recipes at index 0 and the raw category string at
            // index 1. The completion handler casts them in that order.
            dwe.Result = new object[] { results, list };
         };

         downloadWorker.RunWorkerCompleted += (s, rwe) => {
            // On error the grid keeps its old rows and stays disabled.
            if(rwe.Error != null) {
               DialogBox.ShowAlert(this,
                  Shared.I18nUtils.GetString("Errors","ErrorLoadingRecipesFmt", rwe.Error.Message),
                  Shared.I18nUtils.GetString("Errors","Error"));
               
            } else if(rwe.Result is object[]) {
               object[] res = rwe.Result as object[];
               
               ObservableCollection<ObservableRecipe> results = (ObservableCollection<ObservableRecipe>)res[0];
               // Wrapping the collection in a DataGridCollectionView gives ApplyFilter a Filter it
               // can set without fetching the list again.
               DataGridCollectionView view = new DataGridCollectionView(results);
               dgRecipes.ItemsSource = view;
               dgRecipes.IsEnabled = true;
               if(results.Count > 0) dgRecipes.SelectedIndex = 0;

               lblRecordCount.Text = Shared.I18nUtils.GetString("Strings", "NumRandomRecipesFmt", results.Count.ToString());

               // The string is HTML-decoded and then split, so "Soup,Bread" gives two items. An
               // empty string splits into one blank item, which the check below treats as no
               // categories.
               List<string> catlist = new List<string>(HtmlUtils.HtmlDecode((string)res[1]).Split(','));
               if(catlist.Count == 0 || (catlist.Count == 1 && catlist[0].Trim().Length == 0)) {
                  catlist.Add("All");
                  // A disabled list makes UpdateFilters skip category filtering, so the
                  // placeholder never hides recipes.
                  lstCategories.IsEnabled = false;
               } else {
                  lstCategories.IsEnabled = true;
               }
               lstCategories.ItemsSource = catlist;
               // Selecting everything raises SelectionChanged and so UpdateFilters. The first
               // filter therefore keeps recipes that have at least one listed category.
               lstCategories.SelectAll();
            }

            SetStatus(null);
            // Forces WPF to query CanExecute again now that the worker is idle, instead of waiting
            // for the next input event.
            CommandManager.InvalidateRequerySuggested();
         };

         dgRecipes.IsEnabled = false;
         SetStatus(Shared.I18nUtils.GetString("Strings", "LoadingRecipes"));
         downloadWorker.RunWorkerAsync();
         WPFUtils.WaitForWorker(downloadWorker);
         CommandManager.InvalidateRequerySuggested();
      }

      /// <summary>
      /// Shared by Refresh and Search. Both are allowed only once the window has loaded and while
      /// no download worker is running.
      /// </summary>
      private void CanExecuteRefresh(object sender, CanExecuteRoutedEventArgs e) {
         e.CanExecute = this.IsLoaded &&
            (downloadWorker == null || !downloadWorker.IsBusy);
      }

      private void CanExecuteDownloadRecipe(object sender, CanExecuteRoutedEventArgs e) {
         // Save also needs a selected row, because CheckRecipeExists reads the recipe ID from the
         // selection.
         e.CanExecute = this.IsLoaded && dgRecipes.SelectedItem != null &&
            (downloadWorker == null || !downloadWorker.IsBusy);
      }

      /// <summary>
      /// Fetches the full recipe by ID on a worker. Then, on the UI thread, it stores the recipe in
      /// SQLite and opens it in a modal WinViewRecipe. When overwrite is true, the local copy is
      /// deleted first so the downloaded version replaces it.
      /// </summary>
      private void DownloadRecipe(string id, bool overwrite) {
         WPFUtils.WaitForWorker(downloadWorker);
         downloadWorker = new BackgroundWorker();
         downloadWorker.DoWork += (s, dwe) => {
            PelteDexDownload.RecipeService downloader = new PelteDexDownload.RecipeService();
            downloader.Url = Properties.Settings.Default.ShareUrl;

            try {
               System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Load(new System.Xml.XmlNodeReader(downloader.GetRecipe(id.ToString())));
               var recipe = doc.Element("recipe");
               ObservableRecipe res = ObservableRecipe.FromXElement(recipe);
               dwe.Result = res;

            } catch(Exception e) {
               // Any service or parsing failure is written to the console and rethrown as one
               // PelteDexException. The alert in the completion handler therefore always shows
               // the same message rather than the original one.
               Console.WriteLine("-----Error-----\n" + e.Message + "\n" + e.StackTrace);
               throw new PelteDexException("The PelteDex recipe service is not available");
            }
         };
         
         downloadWorker.RunWorkerCompleted += (s, rwe) => {
            SetStatus(null);

            if(rwe.Error != null) {
               DialogBox.ShowAlert(this,
                  Shared.I18nUtils.GetString("Errors","ErrorDownloadingRecipeFmt", rwe.Error.Message),
                  Shared.I18nUtils.GetString("Errors","Error"));

            } else if(rwe.Result is Shared.IRecipe) {
               Shared.IRecipe recipe = rwe.Result as Shared.IRecipe;
               // Saving and opening share one try block, so a failure in either is reported as a
               // save failure after a successful download.
               try {
                  var dataAccess = new DAL.SqLiteDal();
                  if(overwrite) {
                     // Only true when the user answered Yes to the overwrite prompt in
                     // CheckRecipeExists.
                     dataAccess.DeleteRecipe(recipe);
                  }
                  dataAccess.AddRecipes(new Shared.IRecipe[] { recipe }, null);
                  // The view is modal and owned by this window, so the rest of this handler,
                  // including the requery below, runs only after it closes.
                  WinViewRecipe viewRecipeWindow = new WinViewRecipe(new ObservableRecipe(recipe), recipe.Servings) { Owner = this };
                  viewRecipeWindow.ShowDialog();

               } catch(Exception ex) {
                  DialogBox.ShowAlert(this, Shared.I18nUtils.GetString("Errors","RecipeDownloadedSaveFailedFmt", ex.Message), Shared.I18nUtils.GetString("Errors","Error"));
               }
            }


            CommandManager.InvalidateRequerySuggested();
         };

         dgRecipes.IsEnabled = false;
         SetStatus(Shared.I18nUtils.GetString("Strings", "DownloadingRecipes"));
         downloadWorker.RunWorkerAsync();
         WPFUtils.WaitForWorker(downloadWorker);
         CommandManager.InvalidateRequerySuggested();
      }

      private void CheckRecipeExists(object sender, RoutedEventArgs e) {
         // Looks up the selected recipe's ID in the local database first. The result decides
         // whether to download, overwrite or stop.
         Shared.IRecipe requestedRecipe = dgRecipes.SelectedItem as Shared.IRecipe;
         if(requestedRecipe == null) return;

         BackgroundWorker worker = downloadWorker = new BackgroundWorker();
         worker.DoWork += (s, dwe) => {
            var dataAccess = new DAL.SqLiteDal();
            // A RecipeBase result means the recipe already exists locally. Any other result with
            // no error counts as not found, and the download goes ahead without overwriting.
            dwe.Result = dataAccess.GetRecipe(requestedRecipe.ID);
         };

         worker.RunWorkerCompleted += (s, rwe) => {
            SetStatus(null);

            bool proceed = true;
            bool overwrite = false;
            if(rwe.Error == null && rwe.Result is Shared.RecipeBase) {
               // Answering No cancels. Answering Yes sets overwrite, so DownloadRecipe deletes the
               // local copy before saving.
               if(DialogBox.Show(this,
                  Shared.I18nUtils.GetString("Strings","RecipeExistsOverwritePromptFmt", requestedRecipe.Name),
                  Shared.I18nUtils.GetString("Strings","RecipeExists"),
                  DialogBoxType.YesNo, DialogBoxIcon.Question, DialogBoxButton.No) == DialogBoxButton.No) {
                  proceed = false;
               } else {
                  overwrite = true;
               }
            } else if(rwe.Error is PelteDexException) {  // check whether recipe doesn't exist error
               var ex = rwe.Error as PelteDexException;
               // Code 524 falls through with proceed still true. Any other code is shown and stops
               // the download.
               if(ex.Code != 524) {                           // our error code for recipe doesn't exist error
                  DialogBox.ShowAlert(this, rwe.Error, Shared.I18nUtils.GetString("Errors","Error"));
                  proceed = false;
               }
            } else if(rwe.Error != null) {
               // Exceptions of any other type also stop the download.
               DialogBox.ShowAlert(this, rwe.Error, Shared.I18nUtils.GetString("Errors","Error"));
               proceed = false;
            }
            if(proceed) {
               // DownloadRecipe starts from this completion handler, so the local lookup always
               // finishes before the service is called.
               DownloadRecipe(requestedRecipe.ID, overwrite);
            }
            dgRecipes.IsEnabled = true;
         };

         dgRecipes.IsEnabled = false;
         SetStatus(Shared.I18nUtils.GetString("Strings","CheckingWhetherRecipeExists"));
         worker.RunWorkerAsync();
         WPFUtils.WaitForWorker(downloadWorker);
         CommandManager.InvalidateRequerySuggested();

      }


      private void StartSearch(object sender, ExecutedRoutedEventArgs e) {
         // The term and mode are read on the UI thread before the worker starts, because DoWork
         // runs on another thread and only uses the captured values.
         string searchTerm = txtNameFilter.Text.Trim();
         // The combo box index is passed to FindRecipes unchanged as an integer: 0, 1 or 2 in the
         // order the items are listed.
         int searchMode = cboNameFilter.SelectedIndex;
         // A term that is empty or only whitespace is rejected before any worker is created.
         if(searchTerm.Length < 1) {
            DialogBox.ShowAlert(this, Shared.I18nUtils.GetString("Errors","RecipeNameRequired"), Shared.I18nUtils.GetString("Errors","Error"));
            return;
         }

         WPFUtils.WaitForWorker(downloadWorker);
         downloadWorker = new BackgroundWorker();
         downloadWorker.DoWork += (s, dwe) => {
            PelteDexDownload.RecipeService downloader = new PelteDexDownload.RecipeService();
            downloader.Url = Properties.Settings.Default.ShareUrl;
            System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Load(new System.Xml.XmlNodeReader(downloader.FindRecipes(searchTerm, searchMode, 30)));

            // Unlike GetRandom, only the loaded document is returned here. Parsing happens in the
            // completion handler on the UI thread.
            dwe.Result = doc;
         };

         downloadWorker.RunWorkerCompleted += (s, rwe) => {
            if(rwe.Error != null) {
               DialogBox.ShowAlert(this,
                  Shared.I18nUtils.GetString("Errors","ErrorLoadingRecipesFmt", rwe.Error.Message),
                  Shared.I18nUtils.GetString("Errors","Error"));
               
            } else if(rwe.Result is System.Xml.Linq.XDocument) {

               ObservableCollection<ObservableRecipe> results = new ObservableCollection<ObservableRecipe>();
               var peltedex = (rwe.Result as System.Xml.Linq.XDocument).Element("peltedex");

               var recipes = (peltedex.Element("recipes") ?? new System.Xml.Linq.XElement("recipes")).Elements("recipe");
               foreach(System.Xml.Linq.XElement element in recipes) {
                  results.Add(ObservableRecipe.FromXElementSummary(element));
               }
               
               DataGridCollectionView view = new DataGridCollectionView(results);
               dgRecipes.ItemsSource = view;
               dgRecipes.IsEnabled = true;
               if(results.Count > 0) dgRecipes.SelectedIndex = 0;

               // Uses NumRecipesFmt rather than NumRandomRecipesFmt, so the count is labelled as
               // search results.
               lblRecordCount.Text = Shared.I18nUtils.GetString("Strings", "NumRecipesFmt", results.Count.ToString());

               string list = (peltedex.Element("cats") ?? new System.Xml.Linq.XElement("cats")).Value;
               // RemoveEmptyEntries drops blank pieces, so "Soup,,Bread" gives two items and an
               // empty string gives zero, which leads to the All placeholder below.
               List<string> catlist = new List<string>(HtmlUtils.HtmlDecode(list).Split(new char[]{ ',' }, StringSplitOptions.RemoveEmptyEntries));
               if(catlist.Count == 0 || (catlist.Count == 1 && catlist[0].Trim().Length == 0)) {
                  catlist.Add("All");
                  lstCategories.IsEnabled = false;
               } else {
                  lstCategories.IsEnabled = true;
               }
               lstCategories.ItemsSource = catlist;
               lstCategories.SelectAll();
            }

            SetStatus(null);
            CommandManager.InvalidateRequerySuggested();
         };

         dgRecipes.IsEnabled = false;
         SetStatus(Shared.I18nUtils.GetString("Strings", "LoadingRecipes"));
         downloadWorker.RunWorkerAsync();
         WPFUtils.WaitForWorker(downloadWorker);
         CommandManager.InvalidateRequerySuggested();
      }

      /// <summary>
      /// Gives the search panel one star share when it is open and sizes it to its content when it
      /// is closed. With the grid column at 3*, an open panel takes a quarter of the width.
      /// </summary>
      private void ResizeMainColumns(object sender, RoutedEventArgs e) {
         if(expSearch.IsExpanded) {
            grdContainer.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
         } else {
            grdContainer.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Auto);
         }
         Properties.Settings.Default.Save();
      }

      /// <summary>
      /// Builds filter arguments from the category list only. When the list is disabled, Categories
      /// stays unset and ApplyFilter ignores categories.
      /// </summary>
      private void UpdateFilters(object sender, EventArgs e) {
         // Selection changes raised before the window has loaded are ignored.
         if(!this.IsLoaded) return;
         Shared.SearchEventArgs filterEvent = new Shared.SearchEventArgs();

         if(lstCategories.IsEnabled) {
            // Drop cat list and pass selected cats in Filter event
            filterEvent.Categories = new List<string>();
            foreach(string item in lstCategories.SelectedItems) {
               filterEvent.Categories.Add(item);
            }
         }
         ApplyFilter(filterEvent);
      }

      /// <summary>
      /// Runs when the expander collapses. It clears the view's filter and the name text and
      /// shrinks the column again. Nothing happens if no list has been loaded yet.
      /// </summary>
      private void RemoveFilters(object sender, RoutedEventArgs e) {
         if(!this.IsLoaded) return;
         DataGridCollectionView view = dgRecipes.ItemsSource as DataGridCollectionView;
         if(view != null) {
            view.Filter = null;
            ResizeMainColumns(null, null);
            txtNameFilter.Text = string.Empty;
         }
      }

      /// <summary>
      /// Replaces the view's filter with a predicate over IRecipe, then tries to keep the previous
      /// selection index. The name test runs first when Name is non-empty. The category test keeps
      /// a recipe if any of its categories exactly equals a selected one.
      /// </summary>
      private void ApplyFilter(Shared.SearchEventArgs e) {
         DataGridCollectionView view = dgRecipes.ItemsSource as DataGridCollectionView;
         // Read before the filter changes, because filtering can remove rows and move the
         // selection.
         int index = dgRecipes.SelectedIndex;
         view.Filter = obj => {
            Shared.IRecipe recipe = obj as Shared.IRecipe;
            if(e.Name.Length > 0) {
               switch(e.NameFilterType) {
               case Shared.SearchEventArgs.FilterType.StartsWith:
                  if(!recipe.Name.StartsWith(e.Name, StringComparison.InvariantCultureIgnoreCase)) {
                     return false;
                  }
                  break;
               case Shared.SearchEventArgs.FilterType.EndsWith:
                  if(!recipe.Name.EndsWith(e.Name, StringComparison.InvariantCultureIgnoreCase)) {
                     return false;
                  }
                  break;
               case Shared.SearchEventArgs.FilterType.Contains:
                  if(!recipe.Name.ToLowerInvariant().Contains(e.Name.ToLowerInvariant())) {
                     return false;
                  }
                  break;
               }
            }

            // Category matching is case-sensitive equality, unlike the name tests. For example,
            // with Soup selected, a recipe tagged Bread and Soup is kept, while one with no
            // categories is hidden.
            if(e.Categories != null) {
               foreach(var category in recipe.Categories) {
                  if(e.Categories.Any(c => c == category.Name)) {
                     return true;
                  }
               }
               return false;
            }

            return true;
         };
         // The old index is kept if it is still inside the filtered rows. Otherwise the first row
         // is selected: an old index of 5 with 3 rows left selects row 0.
         if(dgRecipes.Items.Count > index) {
            dgRecipes.SelectedIndex = index;
         } else {
            dgRecipes.SelectedIndex = 0;
         }
      }

      private void SavePreferences(object sender, RoutedEventArgs e) {
         Properties.Settings.Default.Save();
      }

      private void OpenURL(object sender, System.Windows.Navigation.RequestNavigateEventArgs e) {
         Core.Utils.OpenUrl(e.Uri.ToString());
      }

      private void ShowHelp(object sender, ExecutedRoutedEventArgs e) {
         WPFUtils.OpenHelp("Sharing.and.Downloading.Recipes.html");
      }

      /// <summary>
      /// A null message hides both the status text and the progress bar. Any other string, even an
      /// empty one, shows them. Completion handlers pass null to mark the end of work.
      /// </summary>
      private void SetStatus(string message) {
         if(message == null) {
            prgStatus.Visibility = Visibility.Collapsed;
            lblStatus.Visibility = Visibility.Collapsed;
         } else {
            prgStatus.Visibility = Visibility.Visible;
            lblStatus.Visibility = Visibility.Visible;
            lblStatus.Text = message;
         }
      }
   }
}
