/*
 * Runs a two-step food lookup against a nutrition database: the first tab searches foods by name
 * and category, the second lists serving measurements for the chosen food, and a last step fetches
 * nutrition for an entered amount and opens it in another window. Each step runs on a
 * BackgroundWorker held in one shared field, and each new step first pumps the dispatcher until
 * the previous worker has finished. Completion handlers re-enable the controls and call
 * InvalidateRequerySuggested so the CanExecute handlers see the idle worker. The data-source combo
 * picks the local file or the web service for every step, and PromptDownloadDb runs first in each
 * step and may switch that choice. When the window is opened for an ingredient, it searches on
 * load and later fills in the quantity in grams.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using PelteDex.Properties;
using PelteDex.Services.Nutrition;
using PelteDex.Services.Nutrition.USDA;
using PelteDex.Shared;
using PelteDex.Shared.USDA;
using Galrador.UI;
using Galrador.WPF;
using Convert = System.Convert;

namespace PelteDex
{
    /// <summary>
    /// Interaction logic for WinUSDANutrition.xaml
    /// </summary>
    public partial class WinUSDANutrition : Window
    {
        #region Fields

        /// <summary>
        /// Worker for whichever lookup is running. A fresh instance is made for each command, and
        /// its IsBusy state is what the CanExecute handlers test.
        /// </summary>
        private BackgroundWorker worker;
        /// <summary>
        /// Set only by the ingredient constructor and null otherwise. After measurements load, its
        /// quantity and measurement are converted to grams to fill in the quantity box.
        /// </summary>
        private ObservableIngredient ingredient;

        #endregion

        #region C'Tors

        /// <summary>
        /// Index 0 is the local data file item and 1 the web service item, in markup order. Setting
        /// it here fires cboDataSource_SelectionChanged, but that handler does nothing while
        /// IsLoaded is still false, so no download prompt appears before the window shows.
        /// </summary>
        public WinUSDANutrition()
        {
            InitializeComponent();

            // Now using app settings with an option to use local USDA DB off the bat
            cboDataSource.SelectedIndex = Settings.Default.LocalNutritionDb ? 0 : 1;
        }

        /// <summary>
        /// Chains to the default constructor, so the saved data source and the markup's Loaded
        /// handler are already in place before the ingredient is applied.
        /// </summary>
        public WinUSDANutrition(IIngredient ingredient)
            : this()
        {
            // Reuses the ingredient if it is already observable, otherwise wraps it.
            this.ingredient = ingredient as ObservableIngredient ?? new ObservableIngredient(ingredient);

            this.txtName.Text = ingredient.Name.ToString();

            // This handler is attached after Window_Loaded, which was wired during
            // InitializeComponent, so it runs second and the category list is bound before the
            // search reads it.
            this.Loaded += (s, e) =>
            {
                // The quantity is set right after the search is started, so it shows the raw
                // ingredient quantity until GetMeasurements replaces it with a gram value.
                NutritionCommands.FindFoodsCommand.Execute(null, this);

                // Set the quantity...
                txtQuantity.Text = ingredient.Quantity.ToString();
            };
        }

        #endregion

        #region Events

        #region Main Events

        /// <summary>
        /// The combo shows Value and selects by Key, so FindFoods receives the food group ID rather
        /// than its name; selecting index 0 means the first search always has a category.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            cboCategory.ItemsSource = USDADatabaseBase.FoodGroupsByID;
            cboCategory.SelectedIndex = 0;
        }

        /// <summary>
        /// Enables Find Foods only once the window is loaded and no lookup is running.
        /// </summary>
        private void IsWorkerBusy(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.IsLoaded && (worker == null || !worker.IsBusy);
        }

        /// <summary>
        /// Double-clicking a match does the same as the Next button.
        /// </summary>
        private void dgMatches_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            NutritionCommands.GetMeasurementsCommand.Execute(null, this);
        }

        #endregion

        #region Find Foods Command

        /// <summary>
        /// Reads the name, category and source on the UI thread before starting the worker, because
        /// DoWork runs on a pool thread and must not touch controls.
        /// </summary>
        private void FindFoods(object sender, ExecutedRoutedEventArgs e)
        {
            // Check the USDA local data file and download the file if not present and using that setting
            PromptDownloadDb();

            string foodName = txtName.Text.Trim();
            // With no selected category, the string "-1" is passed on as the category.
            string category = Convert.ToString(cboCategory.SelectedValue ?? "-1");
            bool useLocalDb = itmDataFile.IsSelected;

            // make sure anything else has completed
            if (worker != null && worker.IsBusy) 
            { 
                // BackgroundWorker keeps IsBusy true until its RunWorkerCompleted has run on this
                // thread. Pumping the dispatcher with an empty background-priority delegate lets
                // that callback run, otherwise this loop could never end.
                while (worker.IsBusy) 
                {
                    Dispatcher.Invoke(DispatcherPriority.Background, 
                                      new ThreadStart(delegate{;}));
                }
            }

            // A new worker per run keeps the handlers of an earlier command from firing again.
            worker = new BackgroundWorker();
            worker.DoWork += (s, dwe) =>
            {
                PelteDex.Services.Nutrition.USDA.USDACache usdaCache = new PelteDex.Services.Nutrition.USDA.USDACache();

                IEnumerable<USDAFood> matches = usdaCache.GetFoods(foodName, category, useLocalDb ? UsdaSearchMethod.LocalDB : UsdaSearchMethod.Service);
                dwe.Result = matches;
            };
            worker.RunWorkerCompleted += (s, rwe) =>
            {
                // Only the exception message is shown, and the grid keeps whatever it held before.
                if (rwe.Error != null)
                {
                    DialogBox.ShowAlert(this, rwe.Error.Message, PelteDex.Shared.I18nUtils.GetString("Errors", "Error"));
                }
                else if (rwe.Result != null)
                {
                    // A result of another type becomes null here and then nothing is shown, though
                    // the status still clears below.
                    IEnumerable<USDAFood> matches = rwe.Result as IEnumerable<USDAFood>;
                    if (matches != null)
                    {
                        // With zero matches the previous grid contents stay and an alert is shown;
                        // the count label is updated either way, so "0" is reported too.
                        int i = matches.Count();
                        if (i > 0)
                        {
                            dgMatches.ItemsSource = matches;
                            dgMatches.SelectedIndex = 0;
                        }
                        else
                        {
                            DialogBox.ShowAlert(this, I18nUtils.GetString("Strings", "NoMatchingFoodsFound"),
                                                PelteDex.Shared.I18nUtils.GetString("Errors", "Error"));
                        }
                        RecordCountChanged(i);
                    }
                }

                // This cleanup runs whatever the outcome. Requerying CanExecute now, instead of
                // waiting for the next input, re-enables the buttons as soon as the worker is
                // idle.
                SetStatus(null);

                this.dgMatches.IsEnabled = true;
                this.cboCategory.IsEnabled = true;

                CommandManager.InvalidateRequerySuggested();
            };

            // The grid and category are locked during the search so the selection that
            // GetMeasurements reads can't change mid-run.
            SetStatus(PelteDex.Shared.I18nUtils.GetString("Strings", "Searching"));
            dgMatches.IsEnabled = false;
            cboCategory.IsEnabled = false;

            worker.RunWorkerAsync();
        }

        #endregion

        #region Get Measurements Command

        /// <summary>
        /// Tests the same conditions as IsWorkerBusy; whether a food is actually selected is
        /// checked inside GetMeasurements.
        /// </summary>
        private void IsFoodSelected(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.IsLoaded && (worker == null || !worker.IsBusy);
        }

        /// <summary>
        /// Attaches a source-specific completion handler and then a shared one. Handlers fire in
        /// the order they were added, so results are bound first, then the status is cleared and
        /// the quantity filled in.
        /// </summary>
        private void GetMeasurements(object sender, ExecutedRoutedEventArgs e)
        {
            if (dgMatches.SelectedItem == null)
            {
                return;
            }

            // Check the USDA local data file and download the file if not present
            PromptDownloadDb();

            // make sure anything else has completed
            if (worker != null && worker.IsBusy) 
            { 
                while (worker.IsBusy) 
                {
                    Dispatcher.Invoke(DispatcherPriority.Background, 
                                      new ThreadStart(delegate{;}));
                }
            }

            // Captured before the worker starts so DoWork never reads the grid.
            USDAFood selectedFood = dgMatches.SelectedItem as USDAFood;
            bool useLocalDb = itmDataFile.IsSelected;
            worker = new BackgroundWorker();
            // The local file yields CommonFoodServing rows and the web service yields
            // USDAServiceServing rows. GetNutrition later casts the selected row to one of these
            // types based on the data source selected at that time.
            if (itmDataFile.IsSelected)
            {
                worker.DoWork += (s, dwe) =>
                {
                    PelteDex.Services.Nutrition.USDA.USDACache usdaCache = new PelteDex.Services.Nutrition.USDA.USDACache();
                    dwe.Result = usdaCache.GetMeasurements(selectedFood, useLocalDb ? UsdaSearchMethod.LocalDB : UsdaSearchMethod.Service);
                };
                worker.RunWorkerCompleted += (s, rwe) =>
                {
                    if (rwe.Error != null)
                    {
                        DialogBox.ShowAlert(this, rwe.Error, PelteDex.Shared.I18nUtils.GetString("Errors", "Error"));
                    }
                    else if (rwe.Result != null)
                    {
                        IEnumerable<CommonFoodServing> measurements = rwe.Result as IEnumerable<CommonFoodServing>;
                        int i = measurements.Count();
                        if (measurements != null && i > 0)
                        {
                            // On success it moves to the Measurement tab and selects the quantity
                            // text so typing replaces it.
                            dgMeasurements.ItemsSource = measurements;
                            dgMeasurements.SelectedIndex = 0;
                            tabWizard.SelectedItem = tbMeasurement;
                            txtQuantity.Focus();
                            txtQuantity.SelectAll();
                        }
                        else
                        {
                            DialogBox.ShowAlert(this, I18nUtils.GetString("Strings", "NoMatchingFoodsFound"),
                                                PelteDex.Shared.I18nUtils.GetString("Errors", "Error"));
                        }
                        RecordCountChanged(i);
                    }
                };
            }
            else
            {
                worker.DoWork += (s, dwe) =>
                {
                    dwe.Result = USDASearchService.GetMeasurements(selectedFood);
                };
                worker.RunWorkerCompleted += (s, rwe) =>
                {
                    if (rwe.Error != null)
                    {
                        DialogBox.ShowAlert(this, rwe.Error.Message, PelteDex.Shared.I18nUtils.GetString("Errors", "Error"));
                    }
                    else if (rwe.Result != null)
                    {
                        IEnumerable<USDAServiceServing> measurements = rwe.Result as IEnumerable<USDAServiceServing>;
                        int i = measurements.Count();
                        if (measurements != null && i > 0)
                        {
                            dgMeasurements.ItemsSource = measurements;
                            dgMeasurements.SelectedIndex = 0;
                            tabWizard.SelectedItem = tbMeasurement;
                            txtQuantity.Focus();
                            txtQuantity.SelectAll();
                        }
                        else
                        {
                            DialogBox.ShowAlert(this, I18nUtils.GetString("Strings", "NoMatchingFoodsFound"), 
                                                PelteDex.Shared.I18nUtils.GetString("Errors", "Error"));
                        }
                        RecordCountChanged(i);
                    }
                };
            }

            // Runs after the branch handler above. If the ingredient has a supported measurement
            // and a positive quantity, it is converted and the gram value overwrites the quantity;
            // with format "0.##", a conversion of 212.6667 shows "212.67" and 100 shows "100".
            worker.RunWorkerCompleted += (s, rwe) =>
            {
                SetStatus(null);
                dgMeasurements.IsEnabled = true;

                if (ingredient != null && ingredient.Measurement != null && ingredient.Quantity > 0)
                {
                    MeasurementConverter.Unit? unit = MeasurementConverter.GetSupportedMeasurement(ingredient.Measurement);
                    if (unit.HasValue)
                    {
                        // The conversion results are keyed by unit name, so the gram entry is
                        // found through the Name of the Gram unit in SupportedMeasurements.
                        Dictionary<string, double> conversions = MeasurementConverter.Convert(ingredient.Quantity, txtName.Text, unit.Value);

                        double grams = conversions[MeasurementConverter.SupportedMeasurements[MeasurementConverter.Unit.Gram].Name];
                        txtQuantity.Text = grams.ToString("0.##");
                    }
                }

                CommandManager.InvalidateRequerySuggested();
            };

            SetStatus(PelteDex.Shared.I18nUtils.GetString("Strings", "Searching"));
            dgMeasurements.IsEnabled = false;

            worker.RunWorkerAsync();
        }

        private void dgMeasurements_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            NutritionCommands.GetNutritionCommand.Execute(null, this);
        }

        #endregion

        #region Convert Units Command

        /// <summary>
        /// Opens a modeless converter treating the quantity as grams, only when it parses to a
        /// positive number; otherwise the command silently does nothing.
        /// </summary>
        private void ConvertUnits(object sender, ExecutedRoutedEventArgs e)
        {
            double f = 1.0;
            if (double.TryParse(txtQuantity.Text, out f) && f > 0)
            {
                var converter = new WinConverter(f, txtName.Text, MeasurementConverter.Unit.Gram) { Owner = this };
                converter.Show();
            }
        }

        #endregion

        #region Get Nutrition Command

        /// <summary>
        /// Unlike the other gates, this one also requires a selected measurement row.
        /// </summary>
        private void CanExecuteGetNutrition(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.IsLoaded && (worker == null || !worker.IsBusy) && dgMeasurements.SelectedItem != null;
        }

        private void GetNutrition(object sender, ExecutedRoutedEventArgs e)
        {
            if (dgMeasurements.SelectedItem == null)
            {
                return;
            }

            // Check the USDA local data file and download the file if not present
            PromptDownloadDb();

            // Read after PromptDownloadDb, because declining the download switches the source to
            // the web service, and this run then follows that choice.
            bool useLocalDb = itmDataFile.IsSelected;

            double amount = 0.0;

            // The quantity is parsed with the current culture; zero and negative values pass this
            // check.
            if (!double.TryParse(txtQuantity.Text, out amount))
            {
                DialogBox.ShowAlert(this, PelteDex.Shared.I18nUtils.GetString("Errors", "QuantityRequired"), PelteDex.Shared.I18nUtils.GetString("Errors", "Error"));
                return;
            }

            // make sure anything else has completed
            if (worker != null && worker.IsBusy) 
            { 
                while (worker.IsBusy) 
                {
                    Dispatcher.Invoke(DispatcherPriority.Background, 
                                      new ThreadStart(delegate{;}));
                }
            }

            worker = new BackgroundWorker();

            // The worker thread assigns this captured local instead of the worker's Result, and
            // the completion handler reads it on the UI thread after DoWork has finished.
            CommonFoodServing serving = null;
            if (useLocalDb)
            {
                // The cast relies on the grid rows having come from the local source; a row of the
                // other type gives null.
                CommonFoodServing selectedMeasurement = dgMeasurements.SelectedItem as CommonFoodServing;
                worker.DoWork += (s, dwe) =>
                {
                    PelteDex.Services.Nutrition.USDA.USDACache usdaCache = new PelteDex.Services.Nutrition.USDA.USDACache();
                    serving = usdaCache.GetNutrition(selectedMeasurement, amount, useLocalDb ? UsdaSearchMethod.LocalDB : UsdaSearchMethod.Service);
                };
            }
            else
            {
                USDAServiceServing selectedMeasurement = dgMeasurements.SelectedItem as USDAServiceServing;
                worker.DoWork += (s, dwe) =>
                {
                    serving = USDASearchService.GetNutrition(selectedMeasurement, amount);
                };
            }
            // The nutrition window is owned by this window's owner, not by this window, so it is
            // not tied to this window's lifetime.
            worker.RunWorkerCompleted += (s, rwe) =>
            {
                SetStatus(null);
                dgMeasurements.IsEnabled = true;
                
                if (rwe.Error != null)
                {
                    DialogBox.ShowAlert(this, rwe.Error.Message, PelteDex.Shared.I18nUtils.GetString("Errors", "Error"));
                }
                else
                {
                    // Show a dialog for the results
                    new WinNutrition(serving) { Owner = this.Owner }.Show();
                }

                CommandManager.InvalidateRequerySuggested();
            };

            SetStatus(I18nUtils.GetString("Strings", "Loading"));
            dgMeasurements.IsEnabled = false;

            worker.RunWorkerAsync();
        }

        #endregion

        #region Restart Command

        /// <summary>
        /// Returns to the first tab while keeping the matches, measurements and quantity already
        /// entered.
        /// </summary>
        private void Restart(object sender, ExecutedRoutedEventArgs e)
        {
            tabWizard.SelectedIndex = 0;
            txtQuantity.Focus();
        }

        #endregion

        #region Help Command

        private void ShowHelp(object sender, ExecutedRoutedEventArgs e)
        {
            WPFUtils.OpenHelp("Nutrition.html");
        }

        #endregion

        #region SelectionChanged Events

        /// <summary>
        /// Reacts only to a switch to the local file after load. It offers the download and clears
        /// matches fetched from the other source; switching to the web service leaves the matches
        /// in place.
        /// </summary>
        private void cboDataSource_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!itmDataFile.IsSelected)
                return;

            if (this.IsLoaded)
            {
                PromptDownloadDb();

                this.dgMatches.ItemsSource = null;
            }
        }

        #endregion

        #region KeyDown Events

        /// <summary>
        /// In WPF, Key.Enter and Key.Return are the same value, so either test catches the Enter
        /// key.
        /// </summary>
        private void txtFoodName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                NutritionCommands.FindFoodsCommand.Execute(null, this);
            }
        }

        /// <summary>
        /// Enter in the quantity box requests nutrition, subject to the same CanExecute gate as the
        /// button.
        /// </summary>
        private void txtQuantity_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                NutritionCommands.GetNutritionCommand.Execute(null, this);
            }
        }

        #endregion

        #endregion

        #region Private Methods

        /// <summary>
        /// Does nothing when the web service is selected. The path comes from settings or the
        /// default, and if the file is missing the user is asked. On yes the file is downloaded and
        /// the path is saved; on no the web service item is selected, and its SelectionChanged
        /// returns early. Any exception is shown and swallowed, so the caller always goes on with
        /// its lookup.
        /// </summary>
        private void PromptDownloadDb()
        {
            if(!itmDataFile.IsSelected)
                return;

            try
            {
                // Get the stored path
                string fullDbPath = Settings.Default.NutritionDbPath;

                // If the stored path is invalid change the user path for user local db
                if (string.IsNullOrEmpty(fullDbPath))
                {
                    fullDbPath = Services.Nutrition.USDA.USDABLL.GetDefaultUsdaDbPath();
                }

                // Check to see if the file is there with the LocalNutirtionPath
                if (!System.IO.File.Exists(fullDbPath))
                {
                    if (DialogBox.Show(this, PelteDex.Shared.I18nUtils.GetString("Strings", "DatabaseFileDownloadPrompt"),
                                       PelteDex.Shared.I18nUtils.GetString("Strings", "NutritionSearch"),
                                       DialogBoxType.YesNo, DialogBoxIcon.Question, DialogBoxButton.Yes) == DialogBoxButton.Yes)
                    {
                        // Download the file
                        Services.Nutrition.USDA.USDABLL.DownloadDatabase(this, fullDbPath);

                        // if it succedded set the setting
                        Settings.Default.NutritionDbPath = fullDbPath;
                        Settings.Default.Save();
                    }
                    else // The user wants to save bandwidth - use the web service calls
                    {
                        itmWebService.IsSelected = true;
                        DialogBox.Show(this, PelteDex.Shared.I18nUtils.GetString("Strings", "FileDownloadDeclined"),
                                       PelteDex.Shared.I18nUtils.GetString("Strings", "Information"),
                                       DialogBoxType.OK, DialogBoxIcon.Information, DialogBoxButton.OK);
                    }
                }
            }
            catch (Exception ex)
            {
                DialogBox.ShowAlert(this, ex.Message, PelteDex.Shared.I18nUtils.GetString("Errors", "Error"));
            }
        }

        /// <summary>
        /// A null message hides both the label and the indeterminate progress bar; any other
        /// message shows both.
        /// </summary>
        private void SetStatus(string message)
        {
            if (message == null)
            {
                prgStatus.Visibility = System.Windows.Visibility.Collapsed;
                lblStatus.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                prgStatus.Visibility = System.Windows.Visibility.Visible;
                lblStatus.Visibility = System.Windows.Visibility.Visible;
                lblStatus.Text = message;
            }
        }

        /// <summary>
        /// A negative count hides the label. The callers in this window pass sequence counts, which
        /// are never negative, so the label is always shown.
        /// </summary>
        private void RecordCountChanged(int count)
        {
            if (count >= 0)
            {
                lblRecordCount.Text = I18nUtils.GetString("Strings", "FoundMatchesFmt", count.ToString());
                lblRecordCount.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                lblRecordCount.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        #endregion
    }
}
