/*
 * The main window. On load it performs the start duties: it configures the program from the
 * settings, runs the first-run installer when there is no database yet, upgrades the database and
 * checks the licence. It then fills one tab each for recipes, wines and cocktails from the data
 * layer and shows the selected recipe or wine in its view. The quick search bar and the search
 * windows filter the lists through their Search events; the views ask for another item through
 * RequestNavigate. The window also answers Refresh, Delete and the fridge commands.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Galrador.UI;
using PelteDex.Core;
using PelteDex.DAL;
using PelteDex.Licensing;
using PelteDex.Shared;

namespace PelteDex
{
    /// <summary>
    /// Interaction logic for WinMain.xaml
    /// </summary>
    public partial class WinMain : Window
    {
        /// <summary>
        /// Every wine, as last loaded; wine searches filter this list.
        /// </summary>
        private List<IWine> allWines = new List<IWine>();

        /// <summary>
        /// Starts the quick search bar in Recipes mode, the same mode tbcMain_SelectionChanged
        /// falls back to for any tab other than wines and cocktails. No data is read until
        /// Window_Loaded runs.
        /// </summary>
        public WinMain()
        {
            InitializeComponent();
            qsbMain.DisplayMode = MainWindowDisplayModes.Recipes;
        }

        /// <summary>
        /// Runs the start duties in a fixed order. Configuration comes first because the database
        /// path comes from it. The installer runs only when the file at that path does not exist,
        /// followed by the schema upgrade, the licence check and finally the background load of the
        /// lists.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Must run before GetConfig is read below, so the existence check uses the path from
            // the loaded settings.
            WPFConfiguration.LoadConfiguration();

            // first run: no database yet
            if (!File.Exists(WPFConfiguration.GetConfig().FilePath))
            {
                WinInstaller installer = new WinInstaller { Owner = this };
                // ShowDialog returns a nullable bool, so comparing with true treats both false and
                // null (closed without a result) as a cancelled install.
                if (installer.ShowDialog() != true)
                {
                    // Without a database there is nothing to show, so the window closes and the
                    // remaining start steps are skipped.
                    Close();
                    return;
                }
            }

            // An upgrade failure is shown but does not stop start-up; the licence check and
            // LoadItems still run, and LoadItems reports its own read errors through
            // RunWorkerCompleted.
            try
            {
                new SqLiteDal().UpgradeIfRequired();
            }
            catch (Exception ex)
            {
                DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ErrorCreatingDBFmt", ex.Message), I18nUtils.GetString("Errors", "Error"));
            }

            PelteDexLicense.CheckLicense(this);

            LoadItems();
        }

        /// <summary>
        /// Reads the recipes, wines, cocktails and fridge contents in the background and fills the
        /// lists.
        /// </summary>
        private void LoadItems()
        {
            // The results live in locals captured by both lambdas: DoWork fills them on a worker
            // thread, and RunWorkerCompleted reads them back on the thread that created the
            // worker, where the controls may be touched.
            IList<IRecipe> recipes = null;
            List<IWine> wines = null;
            List<IMixedDrink> drinks = null;
            List<string> fridge = null;
            List<IShoppingList> shoppingLists = null;
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (s, dwe) =>
            {
                // The worker creates its own SqLiteDal, and all five reads run one after another
                // in this single background job.
                SqLiteDal dal = new SqLiteDal();
                recipes = dal.GetRecipes();
                wines = dal.GetWines();
                drinks = dal.GetMixedDrinks();
                fridge = dal.GetFridgeContents();
                shoppingLists = dal.GetShoppingLists();
            };
            worker.RunWorkerCompleted += (s, rwe) =>
            {
                // If any of the five reads throws, the exception arrives here as rwe.Error and
                // none of the lists are replaced, so the previous contents stay on screen.
                if (rwe.Error != null)
                {
                    DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
                    return;
                }
                lstRecipes.ItemsSource = recipes;
                // allWines keeps the full wine list, because wine searches and
                // View_RequestNavigate rebuild lstWines from it rather than reading the database
                // again.
                allWines = wines;
                lstWines.ItemsSource = wines;
                lstCocktails.ItemsSource = drinks;
                lstFridge.ItemsSource = fridge;
                recipeView.AvailableShoppingLists = shoppingLists;
                // Clears the status line, which Import's logger and AddToShoppingList write to.
                txtStatus.Text = string.Empty;
            };
            worker.RunWorkerAsync();
        }

        private void tbcMain_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // the lists inside the tabs raise SelectionChanged too
            if (e.Source != tbcMain)
                return;

            // Only the wines and cocktails tabs are matched; every other tab, recipes included,
            // sets Recipes mode.
            if (tbcMain.SelectedItem == tabWines)
                qsbMain.DisplayMode = MainWindowDisplayModes.Wines;
            else if (tbcMain.SelectedItem == tabCocktails)
                qsbMain.DisplayMode = MainWindowDisplayModes.Cocktails;
            else
                qsbMain.DisplayMode = MainWindowDisplayModes.Recipes;
        }

        /// <summary>
        /// Loads the full recipe for the selected list entry in the background and shows it in
        /// recipeView wrapped in an ObservableRecipe; only the entry's ID is taken from the list
        /// item.
        /// </summary>
        private void lstRecipes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            IRecipe selected = lstRecipes.SelectedItem as IRecipe;
            // A null selection, such as after the list is cleared, leaves recipeView on the recipe
            // it last showed.
            if (selected == null)
                return;

            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (s, dwe) =>
            {
                // Each selection change starts its own worker with the selection captured at that
                // moment.
                dwe.Result = new SqLiteDal().GetRecipe(selected.ID);
            };
            worker.RunWorkerCompleted += (s, rwe) =>
            {
                // Only a non-null result replaces recipeView.Recipe; a null result leaves the
                // current view as it is.
                if (rwe.Error != null)
                    DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
                else if (rwe.Result != null)
                    recipeView.Recipe = new ObservableRecipe((IRecipe)rwe.Result);
            };
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Same pattern as lstRecipes_SelectionChanged, keyed by WineID and showing the result in
        /// wineView.
        /// </summary>
        private void lstWines_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            IWine selected = lstWines.SelectedItem as IWine;
            if (selected == null)
                return;

            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (s, dwe) =>
            {
                dwe.Result = new SqLiteDal().GetWine(selected.WineID);
            };
            worker.RunWorkerCompleted += (s, rwe) =>
            {
                if (rwe.Error != null)
                    DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
                else if (rwe.Result != null)
                    wineView.Wine = new ObservableWine((IWine)rwe.Result);
            };
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Selects the recipe or wine a view asked for, showing its tab.
        /// </summary>
        private void View_RequestNavigate(object sender, PairingTypes itemType, string itemId)
        {
            // Only Recipe and Wine are handled; any other PairingTypes value does nothing.
            switch (itemType)
            {
                case PairingTypes.Recipe:
                    // Setting the tab raises tbcMain's own SelectionChanged, which switches the
                    // quick search bar to the matching mode.
                    tbcMain.SelectedItem = tabRecipes;
                    SelectItem(lstRecipes, itemId, r => ((IRecipe)r).ID);
                    break;
                case PairingTypes.Wine:
                    tbcMain.SelectedItem = tabWines;
                    // Puts the full wine list back first, so a wine hidden by an earlier filter
                    // can still be found and selected.
                    lstWines.ItemsSource = allWines;
                    SelectItem(lstWines, itemId, w => ((IWine)w).WineID);
                    break;
            }
        }

        /// <summary>
        /// Selects and scrolls to the first item whose ID from getId equals itemId (ordinal string
        /// equality); with no match the selection is left unchanged. getId casts each item, so it
        /// must match the type the list holds.
        /// </summary>
        private static void SelectItem(ListBox list, string itemId, Func<object, string> getId)
        {
            object item = list.Items.Cast<object>().FirstOrDefault(i => getId(i) == itemId);
            if (item != null)
            {
                list.SelectedItem = item;
                list.ScrollIntoView(item);
            }
        }

        #region Commands
        private void CloseWindow(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Re-reads every list from the database, which also drops any search filter on the recipe
        /// and wine lists.
        /// </summary>
        private void Refresh(object sender, ExecutedRoutedEventArgs e)
        {
            LoadItems();
        }

        /// <summary>
        /// Opens the search window of the current tab.
        /// </summary>
        private void ShowSearch(object sender, ExecutedRoutedEventArgs e)
        {
            // Any tab other than wines, cocktails included, opens the recipe search and switches
            // to the recipes tab so the results are visible.
            if (tbcMain.SelectedItem == tabWines)
            {
                WinSearchWine win = new WinSearchWine { Owner = this };
                // Both search windows are modeless and raise Search into the same handler the
                // quick search bar uses; the argument's subtype decides what gets filtered.
                win.Search += new SearchDelegate(Search);
                win.Show();
            }
            else
            {
                tbcMain.SelectedItem = tabRecipes;
                WinSearch win = new WinSearch { Owner = this };
                win.Search += new SearchDelegate(Search);
                win.Show();
            }
        }

        /// <summary>
        /// Shows the recipes or wines that meet the search from the quick search bar or a search
        /// window.
        /// </summary>
        private void Search(object sender, SearchEventArgs e)
        {
            // The argument type chooses the target: recipe searches query the database in the
            // background, wine searches filter the in-memory allWines. Any other SearchEventArgs
            // subtype is ignored.
            RecipeSearchEventArgs recipeArgs = e as RecipeSearchEventArgs;
            WineSearchEventArgs wineArgs = e as WineSearchEventArgs;
            if (recipeArgs != null)
            {
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += (s, dwe) =>
                {
                    dwe.Result = new SqLiteDal().GetRecipes(recipeArgs);
                };
                worker.RunWorkerCompleted += (s, rwe) =>
                {
                    if (rwe.Error != null)
                    {
                        DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
                        return;
                    }
                    // Replaces lstRecipes with the matches until the next LoadItems restores the
                    // full list.
                    lstRecipes.ItemsSource = rwe.Result as IList<IRecipe>;
                };
                worker.RunWorkerAsync();
            }
            else if (wineArgs != null)
            {
                // No database read: WineFilter works on allWines as last loaded by LoadItems.
                lstWines.ItemsSource = WineFilter.Filter(allWines, wineArgs);
            }
        }

        /// <summary>
        /// Recipes and wines count every selected item, while cocktails check only SelectedItem. On
        /// any other tab CanExecute keeps its default of false.
        /// </summary>
        private void CanDeleteItems(object sender, CanExecuteRoutedEventArgs e)
        {
            if (tbcMain.SelectedItem == tabRecipes)
                e.CanExecute = lstRecipes.SelectedItems.Count > 0;
            else if (tbcMain.SelectedItem == tabWines)
                e.CanExecute = lstWines.SelectedItems.Count > 0;
            else if (tbcMain.SelectedItem == tabCocktails)
                e.CanExecute = lstCocktails.SelectedItem != null;
        }

        /// <summary>
        /// Deletes the selected recipes, wines or cocktail after asking.
        /// </summary>
        private void DeleteItems(object sender, ExecutedRoutedEventArgs e)
        {
            // The prompt defaults to No, and anything but an explicit Yes cancels, including
            // closing the box.
            if (DialogBox.Show(this, I18nUtils.GetString("Strings", "DeleteItemPrompt"), I18nUtils.GetString("Strings", "ConfirmDeletion"),
                DialogBoxType.YesNo, DialogBoxIcon.Question, DialogBoxButton.No) != DialogBoxButton.Yes)
                return;

            try
            {
                SqLiteDal dal = new SqLiteDal();
                // The current tab decides what is deleted; the casts rely on the lists holding
                // IRecipe and IWine items as LoadItems fills them.
                if (tbcMain.SelectedItem == tabRecipes)
                    dal.DeleteRecipes(lstRecipes.SelectedItems.Cast<IRecipe>().ToList());
                else if (tbcMain.SelectedItem == tabWines)
                    dal.DeleteWines(lstWines.SelectedItems.Cast<IWine>().ToList());
                else if (tbcMain.SelectedItem == tabCocktails)
                    PelteDexBLL.DeleteMixedDrink((IMixedDrink)lstCocktails.SelectedItem);
            }
            catch (Exception ex)
            {
                DialogBox.ShowAlert(this, ex.Message, I18nUtils.GetString("Errors", "Error"));
            }
            // Reloads even after a failed delete, so the lists show whatever the database now
            // holds.
            LoadItems();
        }

        private void CanAddToFridge(object sender, CanExecuteRoutedEventArgs e)
        {
            // The parameter must be a non-blank string; anything else yields null from the as cast
            // and disables the command.
            e.CanExecute = !string.IsNullOrWhiteSpace(e.Parameter as string);
        }

        private void AddToFridge(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Stores the trimmed text, so "  eggs " is saved as "eggs".
                new SqLiteDal().AddToFridge(((string)e.Parameter).Trim());
                // The entry box is cleared only after the add succeeds; on an error the typed text
                // stays for another try.
                txtFridgeItem.Text = string.Empty;
                // Re-reads the fridge contents rather than appending locally, so the list shows
                // what the database holds.
                lstFridge.ItemsSource = new SqLiteDal().GetFridgeContents();
            }
            catch (Exception ex)
            {
                DialogBox.ShowAlert(this, ex.Message, I18nUtils.GetString("Errors", "Error"));
            }
        }

        private void CanRemoveFromFridge(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = lstFridge.SelectedItems.Count > 0;
        }

        private void RemoveFromFridge(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Deletes all selected entries in one call, then re-reads the list.
                new SqLiteDal().DeleteFromFridge(lstFridge.SelectedItems.Cast<string>().ToList());
                lstFridge.ItemsSource = new SqLiteDal().GetFridgeContents();
            }
            catch (Exception ex)
            {
                DialogBox.ShowAlert(this, ex.Message, I18nUtils.GetString("Errors", "Error"));
            }
        }

        /// <summary>
        /// Shows the recipes that use any of the fridge's contents.
        /// </summary>
        private void FindFromFridge(object sender, ExecutedRoutedEventArgs e)
        {
            // Every fridge entry becomes a search ingredient. The ingredient range runs from 1 to
            // the entry count, so three entries give 1 to 3.
            List<string> contents = lstFridge.Items.Cast<string>().ToList();
            RecipeSearchEventArgs args = new RecipeSearchEventArgs();
            args.Ingredients.AddRange(contents);
            args.MinIngredients = 1;
            args.MaxIngredients = contents.Count;
            // Selects the recipes tab before searching so the filtered list is on screen.
            tbcMain.SelectedItem = tabRecipes;
            // Goes through the RecipeSearchEventArgs branch of Search, so the query runs in the
            // background.
            Search(this, args);
        }

        private void Register(object sender, ExecutedRoutedEventArgs e)
        {
            PelteDexLicense.InstallLicense();
        }

        /// <summary>
        /// Imports the files chosen in WinImport: a backup is restored, any other format is parsed
        /// and its recipes and new categories saved.
        /// </summary>
        private void Import(object sender, ExecutedRoutedEventArgs e)
        {
            WinImport win = new WinImport(Constants.DataType.Unknown) { Owner = this };
            if (win.ShowDialog() != true) return;
            // Each progress message goes to txtStatus, which LoadItems clears once the reload
            // completes.
            var logger = new LegacyLogger(message => txtStatus.Text = message);
            try
            {
                // If any chosen file is a backup, only the backup files are restored and the rest
                // are ignored. Otherwise every file is parsed, and the result is saved only when
                // it is non-null.
                if (win.SelectedFiles.Any(f => f.FileType == Constants.DataType.PelteDexXML))
                {
                    Importer.Importer.ImportXml(win.SelectedFiles.Where(f => f.FileType == Constants.DataType.PelteDexXML), false, win.AutoAssignIcons, logger);
                }
                else
                {
                    var parsed = Importer.Importer.Import(win.SelectedFiles, false, win.AutoAssignIcons, logger);
                    if (parsed != null) Importer.Importer.AddParsedRecipes(parsed, logger);
                }
            }
            catch (Exception ex)
            {
                DialogBox.ShowAlert(this, ex.Message, I18nUtils.GetString("Errors", "Error"));
            }
            // Reloads after every import attempt, whether it failed or not.
            LoadItems();
        }

        /// <summary>
        /// Exports in the form the menu item names: "html" through WinExportHtml, "xml" a backup of
        /// the whole database, else RecipeML of the recipes chosen in WinChooseRecipes.
        /// </summary>
        private void Export(object sender, ExecutedRoutedEventArgs e)
        {
            // A parameter that is not a string gives null and falls through to the RecipeML
            // branch.
            string format = e.Parameter as string;
            try
            {
                if (format == "html")
                {
                    new WinExportHtml(null) { Owner = this, SaveAsFile = true }.ShowDialog();
                }
                else if (format == "xml")
                {
                    // Cancelling the save dialog exports nothing; otherwise the backup data read
                    // through a new SqLiteDal is written to the chosen zip.
                    var dlg = new Microsoft.Win32.SaveFileDialog { DefaultExt = ".zip", Filter = "Zip (*.zip)|*.zip", FileName = "PelteDex backup.zip" };
                    if (dlg.ShowDialog(this) == true)
                        new Exporter(dlg.FileName).ExportToXML(Exporter.GetBackupData(new SqLiteDal()));
                }
                else
                {
                    WinChooseRecipes win = new WinChooseRecipes { Owner = this };
                    if (win.ShowDialog() == true)
                        new Exporter(win.SelectedPath).ExportToRecipeML(win.SelectedRecipes);
                }
            }
            catch (Exception ex)
            {
                DialogBox.ShowAlert(this, ex.Message, I18nUtils.GetString("Errors", "Error"));
            }
        }

        private void ShowSynchronize(object sender, ExecutedRoutedEventArgs e)
        {
            new WinSynchronize { Owner = this }.ShowDialog();
        }

        private void ShowOptions(object sender, ExecutedRoutedEventArgs e)
        {
            // Reloads the lists once the options dialog closes, whatever its result.
            new WinOptions { Owner = this }.ShowDialog();
            LoadItems();
        }

        private void ShowUpdater(object sender, ExecutedRoutedEventArgs e)
        {
            new WinUpdater { Owner = this }.ShowDialog();
        }

        private void ShowAbout(object sender, ExecutedRoutedEventArgs e)
        {
            new WinAbout { Owner = this }.ShowDialog();
        }

        private void ShowTip(object sender, RoutedEventArgs e)
        {
            new WinTip { Owner = this }.ShowDialog();
        }

        private void ShowFollow(object sender, RoutedEventArgs e)
        {
            new WinFollow { Owner = this }.ShowDialog();
        }

        /// <summary>
        /// Answers the views' Properties command: an EditWineEventArgs opens WinAddWine on that wine,
        /// an EditRecipeEventArgs WinAddRecipe on that recipe.
        /// </summary>
        private void EditItem(object sender, ExecutedRoutedEventArgs e)
        {
            // Dispatches on the parameter's runtime type; a parameter of any other type is
            // ignored.
            if (e.Parameter is EditWineEventArgs)
            {
                // false marks an edit, so ShowAddWine writes with EditWine instead of AddWine.
                ShowAddWine(new WinAddWine((EditWineEventArgs)e.Parameter), false);
            }
            else if (e.Parameter is EditRecipeEventArgs)
            {
                // Passes the same arguments on, so EditRecipe casts the same parameter.
                EditRecipe(sender, e);
            }
        }

        private void AddWine(object sender, RoutedEventArgs e)
        {
            ShowAddWine(new WinAddWine(new ObservableWine()), true);
        }

        /// <summary>
        /// WinAddWine returns the wine edited; it is stored here, as a new wine or over the old one.
        /// </summary>
        private void ShowAddWine(WinAddWine win, bool isNew)
        {
            win.Owner = this;
            // Nothing is written unless the dialog returns true.
            if (win.ShowDialog() != true)
                return;
            var dal = new SqLiteDal();
            if (isNew)
                dal.AddWines(new IWine[] { win.Wine }, null);
            else
                dal.EditWine(win.Wine);
            // Switches to the wines tab before the reload so the stored wine's list is in view.
            tbcMain.SelectedItem = tabWines;
            LoadItems();
        }

        private void ShowWineRegions(object sender, ExecutedRoutedEventArgs e)
        {
            new WinWineRegions { Owner = this }.ShowDialog();
        }

        private void ShowWineBottles(object sender, ExecutedRoutedEventArgs e)
        {
            new WinBottleManager { Owner = this }.ShowDialog();
        }

        private void ShowCellarManager(object sender, ExecutedRoutedEventArgs e)
        {
            new WinCellarManager { Owner = this }.ShowDialog();
        }
        #endregion

        #region Meals and shopping
        private void ShowMealPlanner(object sender, ExecutedRoutedEventArgs e)
        {
            // Opened modeless with Show, so the planner stays open beside the main window.
            new WinMealPlanner { Owner = this }.Show();
        }

        private void ShowShoppingList(object sender, ExecutedRoutedEventArgs e)
        {
            new WinShoppingList { Owner = this }.Show();
        }

        private void ShowShopTesco(object sender, RoutedEventArgs e)
        {
            new WinShopTesco { Owner = this }.Show();
        }

        private void AddRecipe(object sender, ExecutedRoutedEventArgs e)
        {
            // Edits a new RecipeBase; win.Recipe is stored and the lists reloaded only on a true
            // dialog result.
            WinAddRecipe win = new WinAddRecipe(new RecipeBase());
            win.Owner = this;
            if (win.ShowDialog() == true)
            {
                new SqLiteDal().AddRecipes(new IRecipe[] { win.Recipe }, null);
                LoadItems();
            }
        }

        /// <summary>
        /// Opens the recipe editor a view asked for (ApplicationCommands.Properties with EditRecipeEventArgs).
        /// </summary>
        private void EditRecipe(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter must be an EditRecipeEventArgs; EditItem calls this only after
            // checking that type.
            WinAddRecipe win = new WinAddRecipe((EditRecipeEventArgs)e.Parameter);
            win.Owner = this;
            if (win.ShowDialog() == true)
            {
                new SqLiteDal().EditRecipe(win.Recipe);
                LoadItems();
            }
        }

        /// <summary>
        /// Edits the recipe shown for the list's selection, as the recipe view's pairings link does.
        /// </summary>
        private void EditSelectedRecipe(object sender, RoutedEventArgs e)
        {
            IRecipe selected = lstRecipes.SelectedItem as IRecipe;
            // Acts only when recipeView shows the selected recipe (same ID), so the editor never
            // opens on a recipe left over from an earlier selection while the new one is still
            // loading.
            if (selected != null && recipeView.Recipe != null && recipeView.Recipe.ID == selected.ID)
                ApplicationCommands.Properties.Execute(new EditRecipeEventArgs(recipeView.Recipe, null, null), this);
        }

        private void CanAddToShoppingList(object sender, CanExecuteRoutedEventArgs e)
        {
            // Needs a shopping list as the parameter and a selected recipe.
            e.CanExecute = e.Parameter is IShoppingList && lstRecipes.SelectedItem != null;
        }

        /// <summary>
        /// Adds the shown recipe's ingredients to the shopping list chosen in the recipe view's
        /// toolbar, as the meal planner adds a meal's.
        /// </summary>
        private void AddToShoppingList(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Converts each ingredient of the recipe in recipeView into an item of the chosen
                // list and stores them in one call. Success is shown in the status line rather
                // than in a dialog.
                string listId = ((IShoppingList)e.Parameter).ID;
                new SqLiteDal().AddShoppingListItems(recipeView.Recipe.Ingredients.Select(i => i.ToShoppingListItem(listId)));
                txtStatus.Text = I18nUtils.GetString("Strings", "Success");
            }
            catch (Exception ex)
            {
                DialogBox.ShowAlert(this, ex.Message, I18nUtils.GetString("Errors", "Error"));
            }
        }

        private void ShowCategories(object sender, ExecutedRoutedEventArgs e)
        {
            WinCategories win = new WinCategories();
            win.Owner = this;
            win.ShowDialog();
        }

        private void ShowSnapshots(object sender, ExecutedRoutedEventArgs e)
        {
            WinSnapshots win = new WinSnapshots();
            win.Owner = this;
            // Snapshot requests to show a recipe or wine go to View_RequestNavigate, the same
            // handler the views use.
            win.RequestNavigate += View_RequestNavigate;
            win.Show();
        }

        private void CanUseRecipe(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only on the recipes tab with a recipe loaded, so handlers that pass
            // recipeView.Recipe receive a non-null recipe.
            e.CanExecute = tbcMain.SelectedItem == tabRecipes && recipeView.Recipe != null;
        }

        private void ShowStickyFingers(object sender, ExecutedRoutedEventArgs e)
        {
            WinStickyFingers win = new WinStickyFingers(recipeView.Recipe);
            win.Owner = this;
            win.Show();
        }

        private void PrintRecipe(object sender, ExecutedRoutedEventArgs e)
        {
            WinRecipePrintPreview win = new WinRecipePrintPreview(recipeView.Recipe);
            win.Owner = this;
            win.ShowDialog();
        }

        private void EmailRecipe(object sender, ExecutedRoutedEventArgs e)
        {
            WinEmailPreview win = new WinEmailPreview(recipeView.Recipe);
            win.Owner = this;
            win.ShowDialog();
        }

        private void ShareRecipe(object sender, ExecutedRoutedEventArgs e)
        {
            WinShareRecipe win = new WinShareRecipe(recipeView.Recipe);
            win.Owner = this;
            win.ShowDialog();
        }

        private void DownloadRecipes(object sender, ExecutedRoutedEventArgs e)
        {
            WinDownloadRecipes win = new WinDownloadRecipes();
            win.Owner = this;
            win.ShowDialog();
            // Reloads after the download window closes, whatever its result.
            LoadItems();
        }

        private void ShowConverter(object sender, ExecutedRoutedEventArgs e)
        {
            new WinConverter { Owner = this }.Show();
        }

        private void ShowBmi(object sender, RoutedEventArgs e)
        {
            new WinBmi { Owner = this }.Show();
        }

        private void ShowTimer(object sender, ExecutedRoutedEventArgs e)
        {
            new WinTimer { Owner = this }.Show();
        }

        private void ShowDictionary(object sender, ExecutedRoutedEventArgs e)
        {
            new WinDictionary { Owner = this }.Show();
        }

        private void ShowSubstitutions(object sender, ExecutedRoutedEventArgs e)
        {
            new WinSubstitutions { Owner = this }.Show();
        }

        private void ShowMixComponents(object sender, ExecutedRoutedEventArgs e)
        {
            new WinMixComponentManager { Owner = this }.ShowDialog();
        }

        private void ShowSuppliers(object sender, ExecutedRoutedEventArgs e)
        {
            new WinManageSuppliers { Owner = this }.ShowDialog();
        }

        private void AddCocktail(object sender, RoutedEventArgs e)
        {
            // Nothing is written here; only a true dialog result reloads the lists.
            if (new WinAddMixedDrink(new ObservableMixedDrink()) { Owner = this }.ShowDialog() == true)
                LoadItems();
        }

        private void EditCocktail(object sender, MouseButtonEventArgs e)
        {
            // A double-click with no cocktail selected does nothing.
            IMixedDrink drink = lstCocktails.SelectedItem as IMixedDrink;
            if (drink != null && new WinAddMixedDrink(drink) { Owner = this }.ShowDialog() == true)
                LoadItems();
        }

        private void ShowNutrition(object sender, ExecutedRoutedEventArgs e)
        {
            new WinUSDANutrition { Owner = this }.Show();
        }

        private void ShowRecipeNutrition(object sender, RoutedEventArgs e)
        {
            // Does nothing until a recipe has been loaded into recipeView.
            if (recipeView.Recipe != null)
                new WinUSDANutritionMultiple(recipeView.Recipe) { Owner = this }.Show();
        }

        private void ShowFindRestaurants(object sender, ExecutedRoutedEventArgs e)
        {
            new WinFindRestaurants { Owner = this }.Show();
        }
        #endregion
    }
}
