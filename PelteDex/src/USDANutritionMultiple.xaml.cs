/*
 * Matches every ingredient of one recipe to a food in the USDA database, lets the user adjust each
 * match, serving and calorie figure, and shows nutrition for the selected row and for the whole
 * recipe. All database and storage calls run on one BackgroundWorker held in a single field. Each
 * operation first waits for the previous worker, then replaces it, so operations run one at a time
 * and in the order they were started. The chain of work is fixed: loading builds the rows and
 * picks default matches. After that, changing a row's food saves the match and reloads its
 * servings, and a new serving refreshes the selected-ingredient label. Calculate totals the
 * included rows into the recipe label.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Documents;
using System.Threading;
using PelteDex.Shared;
using PelteDex.Services;
using Galrador.UI;
using Galrador.WPF;

namespace PelteDex
{
	public partial class WinUSDANutritionMultiple : Window
    {
        /// <summary>
        /// The default instance in this metadata would be shared by every window, so the
        /// constructor assigns each window its own collection. Because Foods is a dependency
        /// property, the grid and record count bound by ElementName follow later replacements of
        /// the whole collection.
        /// </summary>
        public static readonly DependencyProperty FoodsProperty = DependencyProperty.Register("Foods", typeof(ObservableCollection<RecipeNutritionMeasurement>), typeof(WinUSDANutritionMultiple), new PropertyMetadata(new ObservableCollection<RecipeNutritionMeasurement>()));
        public ObservableCollection<RecipeNutritionMeasurement> Foods
        {
            get { return GetValue(FoodsProperty) as ObservableCollection<RecipeNutritionMeasurement>; }
            set { SetValue(FoodsProperty, value); }
        }
        /// <summary>
        /// The one worker that every background operation reuses. A non-null, busy worker disables
        /// the commands and makes the next operation wait.
        /// </summary>
        private BackgroundWorker worker = null;
        private IRecipe recipe;

		public WinUSDANutritionMultiple()
		{
            // Must run before InitializeComponent so the bindings first see this window's own
            // collection, not the shared default.
            Foods = new ObservableCollection<RecipeNutritionMeasurement>();
			this.InitializeComponent();
		}

        public WinUSDANutritionMultiple(IRecipe recipe)
            : this()
        {
            this.recipe = recipe;
            // Rows are built only once the window has loaded, so the completion handler can touch
            // the grid and show dialogs with this window as owner.
            this.Loaded += (sLoaded, e) => {
                AssignFoods();
            };
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }
        
        /// <summary>
        /// Rows are created on the UI thread, but they are filled on the worker and published as
        /// Foods only when it completes. No bound item therefore changes off the UI thread while
        /// the grid shows it.
        /// </summary>
        private void AssignFoods()
        {
            List<RecipeNutritionMeasurement> foodsInRecipe = new List<RecipeNutritionMeasurement>();

            foreach (IIngredient dbIngredient in recipe.Ingredients)
            {
                RecipeNutritionMeasurement newFood = new RecipeNutritionMeasurement(dbIngredient);
                foodsInRecipe.Add(newFood);
            }

            worker = new BackgroundWorker();
            worker.DoWork += (s, dwe) =>
            {
                DAL.SqLiteDal biDal = new DAL.SqLiteDal();
                Services.Nutrition.USDA.USDACache usdaCache = new Services.Nutrition.USDA.USDACache();
                Services.Nutrition.USDA.USDADatabase usdaDb = new Services.Nutrition.USDA.USDADatabase();

                // Saved choices keyed by ingredient name. A hit skips the text search, and
                // AlternativeFoods is then left as the row was constructed.
                Dictionary<string, string> userMappings = biDal.GetUSDAMappings(recipe);

                foreach (RecipeNutritionMeasurement ingredient in foodsInRecipe)
                {
                    Shared.USDA.USDAFood foundFood = null;

                    if (userMappings.ContainsKey(ingredient.RecipeIngredient.Name))
                    {
                        foundFood = usdaDb.GetFoodByID(userMappings[ingredient.RecipeIngredient.Name]);
                    }

                    // Also covers a saved ID that no longer returns a food, which falls back to a
                    // name search and takes its first hit.
                    if (foundFood == null)
                    {
                        List<Shared.USDA.USDAFood> foundFoods = usdaDb.SearchFoods(ingredient.RecipeIngredient.Name).ToList();

                        ingredient.AlternativeFoods = foundFoods;

                        foundFood = foundFoods.FirstOrDefault();
                    }

                    if (foundFood != null)
                    {
                        ingredient.SelectedIngredient = foundFood;

                        List<Shared.USDA.USDAServiceServing> foundMeasures = usdaDb.GetMeasurements(foundFood).ToList();
                        ingredient.AlternativeMeasurements = foundMeasures;

                        // is the ingredient measurement a descriptor like small, medium, large
                        string ingMeasure = MeasurementConverter.ClosestIngredient(ingredient.RecipeIngredient.Name);
                        // Case-insensitive name match, so a recipe unit of "cup" selects a serving
                        // named "CUP"; that serving also takes the recipe's quantity.
                        Shared.USDA.USDAServiceServing selectedMeasurement = foundMeasures.FirstOrDefault(m => string.Equals(ingredient.RecipeIngredient.Measurement, m.Name, StringComparison.InvariantCultureIgnoreCase));

                        // not a descriptor, see if we can convert from weight or volumes
                        MeasurementConverter.Unit? recipeMeasurement = MeasurementConverter.GetSupportedMeasurement(ingredient.RecipeIngredient.Measurement);

                        // if there's a match for the measurement, we're pretty much sorted
                        if (selectedMeasurement != null)
                        {
                            // use the quantity specified by the user
                            selectedMeasurement.Amount = ingredient.RecipeIngredient.Quantity;
                            // This writes Amount onto a serving object from foundMeasures, so the
                            // chosen serving itself carries the user's quantity.
                            ingredient.SelectedMeasurement = selectedMeasurement;
                        }
                        // is the measurement blank?
                        // try and find "medium" as the size
                        else if (string.IsNullOrEmpty(ingredient.RecipeIngredient.Measurement))
                        {
                            // use a default measurement (medium whatever)
                            var defaultAmount = foundMeasures.FirstOrDefault(m => m.Name.ToLowerInvariant().Contains("medium"));

                            // The "medium" serving takes the recipe's quantity when one is given
                            // ("2 Bananas" are two medium bananas).
                            if (defaultAmount != null)
                            {
                                if (ingredient.RecipeIngredient.Quantity > 0)
                                    defaultAmount.Amount = ingredient.RecipeIngredient.Quantity;
                                ingredient.SelectedMeasurement = defaultAmount;
                            }
                        }

                        // Last fallback is the "grams" serving. A convertible recipe unit sets the
                        // gram amount; otherwise the amount is 1.
                        if (ingredient.SelectedMeasurement == null)
                        {
                            double newAmount = 1;
                            Shared.USDA.USDAServiceServing defaultAmount = foundMeasures.FirstOrDefault(m => m.Name == "grams");

                            if (recipeMeasurement != null)
                            {
                                // Math.Round rounds halves to even, so a conversion of 283.5 g
                                // gives 284 and 282.5 g gives 282.
                                newAmount = Math.Round(MeasurementConverter.ConvertMeasurement(ingredient.RecipeIngredient.Quantity, ingMeasure, recipeMeasurement.Value, MeasurementConverter.Unit.g));
                            }

                            defaultAmount.Amount = newAmount;
                            ingredient.SelectedMeasurement = defaultAmount;
                        }
                    }

                    // Subscribed only after the defaults above are set, so the initial choices
                    // neither save mappings nor start lookups; later user edits on the UI thread
                    // do.
                    ingredient.PropertyChanged += (pcs, pce) =>
                    {
                        switch (pce.PropertyName.ToLower())
                        {
                            case "selectedingredient":
                                // A new food match is saved and its servings are reloaded, which
                                // in turn refreshes the selected label through the measurement
                                // change.
                                Food_IngredientChanged(pcs as RecipeNutritionMeasurement);
                                break;
                            case "selectedmeasurement":
                                UpdateSelectedNutrition();
                                break;
                        }
                    };
                }
            };

            // Runs on the UI thread. After an error the rows filled before the failure are still
            // published, and the remaining rows stay unmatched.
            worker.RunWorkerCompleted += (s, rwe) =>
            {
                if (rwe.Error != null)
                {
                    DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
                }

                // make ObservableCollection version for use with DataGrid
                Foods = new ObservableCollection<RecipeNutritionMeasurement>(foodsInRecipe);

                if (Foods.Count > 0)
                {
                    // Selecting the first row raises SelectionChanged, which loads that row's
                    // nutrition into the ingredient label.
                    dgIngredients.SelectedIndex = 0;
                }

                // The command bindings are requeried so Calculate and search become enabled now
                // that the worker is idle.
                CommandManager.InvalidateRequerySuggested();
            };

            worker.RunWorkerAsync();
        }

        private void IsWorkerBusy(object sender, CanExecuteRoutedEventArgs e)
        {
            // CanExecute is true only while the window is loaded and no worker is running. Both
            // commands are disabled during any background operation.
            e.CanExecute = (IsLoaded && (worker == null || worker.IsBusy == false));
        }

        /// <summary>
        /// BackgroundWorker clears IsBusy only when its completion callback runs on the UI thread.
        /// A plain wait here would never end, so each pass pumps the dispatcher at Background
        /// priority to let that callback and pending input run.
        /// </summary>
        private void WaitForWorker()
        {
            if (worker != null && worker.IsBusy)
            {
                while (worker.IsBusy)
                {
                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(delegate { }));
                }
            }
        }

        /// <summary>
        /// The command parameter is the row's match ComboBox, passed by txtFoodName_KeyDown. Its
        /// sibling TextBox and label are found by name in the same cell template.
        /// </summary>
        private void FindFoods(object sender, ExecutedRoutedEventArgs e)
		{
			ComboBox cboMatches = e.Parameter as ComboBox;
			DockPanel container = cboMatches.Parent as DockPanel;
			TextBox txtFood = container.FindName("txtFoodName") as TextBox;
			string foodName = txtFood.Text.Trim();

			// A blank search text returns at once, leaving the row's matches unchanged.
			if (foodName.Length == 0)
			{
				return;
			}

            WaitForWorker();

            worker = new BackgroundWorker();
            worker.DoWork += (s, dwe) =>
            {
                Services.Nutrition.USDA.USDADatabase usdaDb = new Services.Nutrition.USDA.USDADatabase();
                // ToList runs the whole search on the worker and gives the List type that the
                // completion handler casts to.
                IEnumerable<Shared.USDA.USDAFood> foods = usdaDb.SearchFoods(foodName).ToList();
                dwe.Result = foods;
            };

            worker.RunWorkerCompleted += (s, rwe) =>
            {
                if (rwe.Error != null)
                {
                    DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
                }
                else if (rwe.Result != null)
                {
                    List<Shared.USDA.USDAFood> foods = rwe.Result as List<Shared.USDA.USDAFood>;
                    if (foods != null)
                    {
                        // get the current food measurement
                        RecipeNutritionMeasurement food = cboMatches.DataContext as RecipeNutritionMeasurement;
                        // update the matches
                        food.AlternativeFoods = foods;

                        // lblNoMatches is looked up in the same cell template as the TextBox.
                        TextBlock lblNoMatches = container.FindName("lblNoMatches") as TextBlock;

                        // only allow selecting new items if there are new matches
                        if (foods.Any())
                        {
                            // select the first found food
                            cboMatches.SelectedIndex = 0;
                            // Setting the index pushes the food through the SelectedItem binding
                            // into SelectedIngredient. That saves the new mapping and reloads
                            // servings through the row's PropertyChanged handler.
                            cboMatches.IsEnabled = true;
                            lblNoMatches.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            cboMatches.IsEnabled = false;
                            lblNoMatches.Visibility = Visibility.Visible;
                        }
                    }
                }

                // allow switching away from unmatched ingredients
                SetStatus(null);

                cboMatches.IsEnabled = true;
                txtFood.IsEnabled = true;
                CommandManager.InvalidateRequerySuggested();
            };

            SetStatus(I18nUtils.GetString("Strings", "Searching"));
            // don't switch ingredient rows until we're done finding a match
            cboMatches.IsEnabled = false;
            // Both inputs stay disabled until the completion handler turns them back on, whether
            // the search succeeds or fails.
            txtFood.IsEnabled = false;

            worker.RunWorkerAsync();
			e.Handled = true;
		}

        /// <summary>
        /// Same rule as IsWorkerBusy: true only when loaded and no worker is running.
        /// </summary>
        private void IsFoodSelected(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (IsLoaded && (worker == null || worker.IsBusy == false));
        }

        private void cboFoodName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Works on the grid's selected row, not on the sender's DataContext. It does nothing
            // without a selected row or when the sender is not a ComboBox.
            RecipeNutritionMeasurement selectedFood = dgIngredients.SelectedItem as RecipeNutritionMeasurement;
            ComboBox ingredientSelect = sender as ComboBox;

            if (selectedFood == null || ingredientSelect == null)
            {
                return;
            }

            GetMeasurements(selectedFood);
        }

        /// <summary>
        /// Saves the row's new food as the match for its recipe ingredient, so the next load's
        /// GetUSDAMappings returns it instead of searching.
        /// </summary>
        private void Food_IngredientChanged(RecipeNutritionMeasurement measurement)
        {
            WaitForWorker();

            worker = new BackgroundWorker();
            worker.DoWork += (s, dwe) =>
            {
                // A cleared selection saves nothing, but the completion handler still reloads
                // servings.
                if (measurement.SelectedIngredient == null)
                {
                    return;
                }

                DAL.SqLiteDal biDal = new DAL.SqLiteDal();
                biDal.UpdateUSDAMapping(measurement.RecipeIngredient, measurement.SelectedIngredient.FoodID);
            };

            worker.RunWorkerCompleted += (s, rwe) =>
            {
                SetStatus(null);

                if (rwe.Error != null)
                {
                    DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
                }

                // Runs even after an error. At this point the old worker's IsBusy is already
                // clear, so GetMeasurements starts without waiting.
                GetMeasurements(measurement);
            };

            SetStatus(I18nUtils.GetString("Strings", "Loading"));
            worker.RunWorkerAsync();
        }

        private void GetMeasurements(RecipeNutritionMeasurement selectedItem)
        {
            // The food is read on the UI thread before the worker starts, so the lookup uses the
            // food chosen at call time.
            Shared.USDA.USDAFood selectedFood = selectedItem.SelectedIngredient;

            WaitForWorker();

            worker = new BackgroundWorker();
            worker.DoWork += (s, dwe) =>
            {
                Services.Nutrition.USDA.USDACache usdaCache = new Services.Nutrition.USDA.USDACache();
                dwe.Result = usdaCache.GetMeasurements(selectedFood);
            };

            worker.RunWorkerCompleted += (s, rwe) =>
            {
                SetStatus(null);

                if (rwe.Error != null)
                {
                    DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
                }
                else if (rwe.Result != null)
                {
                    IEnumerable<CommonFoodServing> measurements = rwe.Result as IEnumerable<CommonFoodServing>;
                    // Assigned even if the cast gives null. Only a non-null list selects a
                    // serving.
                    selectedItem.AlternativeMeasurements = measurements;
                    if (measurements != null)
                    {
                        CommonFoodServing measurement = measurements.First();
                        // Taking the first serving raises the row's SelectedMeasurement change,
                        // which reloads the selected-ingredient label.
                        selectedItem.SelectedMeasurement = measurement;
                    }
                }

                CommandManager.InvalidateRequerySuggested();
            };

            SetStatus(I18nUtils.GetString("Strings", "Searching"));

            worker.RunWorkerAsync();
        }

        private void CanExecuteGetNutrition(object sender, CanExecuteRoutedEventArgs e)
        {
            // Like IsWorkerBusy, but it also needs at least one row in the grid.
            e.CanExecute = (IsLoaded && (worker == null || worker.IsBusy == false) && dgIngredients.Items.Count > 0);
        }

        private void dgIngredients_SelectedItemChanged(object sender, EventArgs e)
        {
            UpdateSelectedNutrition();
        }
        
        /// <summary>
        /// Gets the selected ingredient nutrition.
        /// </summary>
        private void UpdateSelectedNutrition()
        {
            RecipeNutritionMeasurement selectedIngredient = dgIngredients.SelectedItem as RecipeNutritionMeasurement;
            // An unselected, unmatched or invalid row shows an all-zero serving instead of leaving
            // the previous ingredient's figures.
            if (selectedIngredient == null || selectedIngredient.SelectedIngredient == null || selectedIngredient.SelectedMeasurement == null || !selectedIngredient.IsValid)
            {
                nutSelectedIngredient.Nutrition = new CommonFoodServing(0, string.Empty, 0);
                return;
            }

            // The grid is disabled so the selection cannot move to another row while this row's
            // nutrition is loading.
            dgIngredients.IsEnabled = false;

            WaitForWorker();

            // Set on the worker and read in the completion handler, which runs after DoWork has
            // finished, so the value is complete when read.
            CommonFoodServing serving = null;

            worker = new BackgroundWorker();
            worker.DoWork += (s, dwe) =>
            {
                Services.Nutrition.USDA.USDADatabase usda = new Services.Nutrition.USDA.USDADatabase();
                serving = usda.GetNutrition(selectedIngredient.SelectedMeasurement, selectedIngredient.SelectedMeasurement.Amount);
            };

            worker.RunWorkerCompleted += (s, rwe) =>
            {
                SetStatus(null);

                if (rwe.Error != null)
                {
                    DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
                }
                else if (serving != null)
                {
                    // On an error or a null result the label keeps its earlier figures.
                    nutSelectedIngredient.Nutrition = serving; 
                }

                dgIngredients.IsEnabled = true;
                CommandManager.InvalidateRequerySuggested();
            };

            SetStatus(I18nUtils.GetString("Strings", "Loading"));
            worker.RunWorkerAsync();
        }

        private void UpdateRecipeNutrition(object sender, ExecutedRoutedEventArgs e)
        {
            // Pending cell edits, such as a typed quantity or calorie override, are committed into
            // the items before they are read.
            dgIngredients.CommitEdit(DataGridEditingUnit.Row, true);

            // don't get nutrition off of an unsorted list if the user changes it mid-calc
            List<RecipeNutritionMeasurement> foodsClone = Foods.ToList();

            dgIngredients.IsEnabled = false;

            WaitForWorker();

            worker = new BackgroundWorker();
            worker.DoWork += (s, dwe) =>
            {
                RecipeNutritionData recipeNutrition = new RecipeNutritionData();
                Services.Nutrition.USDA.USDADatabase usda = new Services.Nutrition.USDA.USDADatabase();

                foreach (RecipeNutritionMeasurement measurement in foodsClone)
                {
                    CommonFoodServing result = null;

                    // Unticked rows add nothing to the recipe totals.
                    if (measurement.IsIncluded)
                    {
                        // calculate nutrition
                        if (measurement.SelectedMeasurement != null && measurement.SelectedMeasurement.Food != null)
                        {
                            result = usda.GetNutrition(measurement.SelectedMeasurement, measurement.SelectedMeasurement.Amount);
                        }

                        // verify if the calorie value's been overridden manually
                        if (measurement.CalorieOverride > 0)
                        {
                            if (result == null)
                            {
                                result = new CommonFoodServing(0, string.Empty, 0);
                            }

                            result.Calories = measurement.CalorieOverride;
                        }

                        if (result != null)
                        {
                            recipeNutrition.IngredientNutrition.Add(result);
                        }
                    }
                }

                dwe.Result = recipeNutrition;
            };

            worker.RunWorkerCompleted += (s, rwe) =>
            {
                SetStatus(null);

                if (rwe.Error != null)
                {
                    DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
                }
                else if (rwe.Result != null)
                {
                    RecipeNutritionData recipeNutrition = rwe.Result as RecipeNutritionData;
                    // The result is tied to this window's recipe before the label gets it.
                    recipeNutrition.Recipe = recipe;
                    nutWholeRecipe.Nutrition = recipeNutrition;
                }

                // Runs after errors too, so the grid is never left disabled.
                dgIngredients.IsEnabled = true;

                CommandManager.InvalidateRequerySuggested();
            };

            SetStatus(I18nUtils.GetString("Strings", "Loading"));
            worker.RunWorkerAsync();
        }

        private void dg_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Recomputes the selected label once a cell edit ends, which picks up a changed
            // quantity.
            Dispatcher.BeginInvoke(new Action(UpdateSelectedNutrition), System.Windows.Threading.DispatcherPriority.Background);
        }

        // allow a single click to start editing
        private void DataGridCell_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DataGridCell cell = sender as DataGridCell;
            // Read-only cells and cells already editing are left to the grid's normal click
            // handling.
            if (cell != null && !cell.IsEditing && !cell.IsReadOnly)
            {
                if (!cell.IsFocused)
                {
                    cell.Focus();
                }
                DataGrid dataGrid = Galrador.WPF.WPFUtils.FindVisualParent<DataGrid>(cell);
                if (dataGrid != null)
                {
                    // The grid here selects full rows, so the row branch runs. Selecting the row
                    // first lets one click both select it and reach the cell's control.
                    if (dataGrid.SelectionUnit != DataGridSelectionUnit.FullRow)
                    {
                        if (!cell.IsSelected)
                            cell.IsSelected = true;
                    }
                    else
                    {
                        DataGridRow row = Galrador.WPF.WPFUtils.FindVisualParent<DataGridRow>(cell);
                        if (row != null && !row.IsSelected)
                        {
                            row.IsSelected = true;
                        }
                    }
                }
            }
        }

        private void txtFoodName_KeyDown(object sender, KeyEventArgs e)
        {
            // In WPF Key.Enter and Key.Return are the same value, so either test matches the key.
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                DockPanel container = (sender as FrameworkElement).Parent as DockPanel;
                ComboBox matches = container.FindName("cboMatches") as ComboBox;

                // The window is given as the target so its FindFoods binding receives the search
                // with the match ComboBox as parameter.
                Services.Nutrition.NutritionCommands.FindFoodsCommand.Execute(matches, this);
                e.Handled = true;
            }
        }

        private void txtQuantity_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                // Starts a recipe calculation through the window's own command binding.
                Services.Nutrition.NutritionCommands.GetNutritionCommand.Execute(null, this);
            }
        }

        private void SetStatus(string message)
        {
            // A null message hides both the progress bar and the text. Any other message shows
            // both.
            if (message == null)
            {
                prgStatus.Visibility = Visibility.Collapsed;
                lblStatus.Visibility = Visibility.Collapsed;
                return;
            }

            prgStatus.Visibility = Visibility.Visible;
            lblStatus.Visibility = Visibility.Visible;
            lblStatus.Text = message;
        }
        
        private void ShowHelp(object sender, ExecutedRoutedEventArgs e)
		{
			WPFUtils.OpenHelp("Nutrition.html#wholerecipe");
		}

        private void chkAutoCalories_Checked(object sender, RoutedEventArgs e)
        {
            // Acts on the grid's selected row, which the cell's preview click handler selects
            // before the checkbox receives the click.
            RecipeNutritionMeasurement item = dgIngredients.SelectedItem as RecipeNutritionMeasurement;
            // blank the user-specified calories out, so it gets recalculated from
            // updated quantities/measures or an auto measure is selected
            item.CalorieOverride = 0;
        }

        /// <summary>
        /// Each header click moves the column one step in the cycle: unsorted to ascending,
        /// ascending to descending, and descending back to unsorted.
        /// </summary>
        private void dg_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // cycle through ascending, descending and unsorted
            switch (e.Column.SortDirection)
            {
                case ListSortDirection.Ascending:
                    e.Column.SortDirection = ListSortDirection.Descending;
                    break;
                case ListSortDirection.Descending:
                    e.Column.SortDirection = null;
                    break;
                default:
                    e.Column.SortDirection = ListSortDirection.Ascending;
                    break;
            }

            e.Handled = true;
            ICollectionView view = CollectionViewSource.GetDefaultView(((DataGrid)sender).ItemsSource);
            view.SortDescriptions.Clear();
            if (e.Column.SortDirection != null)
            {
                view.SortDescriptions.Add(new SortDescription(e.Column.SortMemberPath, e.Column.SortDirection.Value));
            }
        }
    }
}
