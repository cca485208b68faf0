/*
 * Runs the meal-planning window: recipes, shopping lists and planned meals are read from and
 * written to SqLiteDal on a BackgroundWorker, and the results are bound to the recipe grid, the
 * meal-time tree, the calendar and the all-meals grid. Every database task goes through the one
 * shared worker field, and callers usually run WaitForWorker before replacing it. Completion
 * handlers run on the UI thread, then most of them execute NavigationCommands.Refresh, which calls
 * UpdateView to rebuild the layout for CurrentView and reload that view's data. Drag and drop
 * between the recipe grid and the tree creates or moves meals. Routed command handlers, gated by
 * the CanExecute methods on the current selection, cover servings, deletion, copying to a date,
 * printing, searching and building shopping lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using Xceed.Wpf.DataGrid;

using PelteDex.Core;
using PelteDex.DAL;
using PelteDex.Shared;
using static PelteDex.Shared.Constants;
using PelteDex.Mobile;
using PelteDex.Mobile.Sync;

using Galrador;
using Galrador.UI;
using Galrador.WPF;

namespace PelteDex
{
    public partial class WinMealPlanner : Window
    {
        #region Dependency Properties

        /// <summary>
        /// Shopping lists offered in the all-meals grid's context menu. The metadata default is one
        /// empty List shared by every instance, and LoadShoppingLists replaces it with an
        /// ObservableCollection once the lists have been read.
        /// </summary>
        public static readonly DependencyProperty AvailableShoppingListsProperty = DependencyProperty.Register("AvailableShoppingLists",
            typeof(IEnumerable<IShoppingList>), typeof(WinMealPlanner),
            new UIPropertyMetadata(new List<IShoppingList>()));

        public IEnumerable<IShoppingList> AvailableShoppingLists
        {
            get
            {
                return GetValue(AvailableShoppingListsProperty) as IEnumerable<IShoppingList>;
            }

            set
            {
                SetValue(AvailableShoppingListsProperty, value);
            }
        }

        /// <summary>
        /// Chooses the layout UpdateView builds. Every change runs CurrentViewChanged, so assigning
        /// this property is all it takes to switch views. The default Day value does not raise the
        /// callback, so the default alone never runs UpdateView.
        /// </summary>
        public static readonly DependencyProperty CurrentViewProperty = DependencyProperty.Register("CurrentView",
            typeof(ViewType), typeof(WinMealPlanner),
            new PropertyMetadata(ViewType.Day, new PropertyChangedCallback(CurrentViewChanged)));

        public ViewType CurrentView
        {
            get
            {
                return (ViewType)GetValue(CurrentViewProperty);
            }

            set
            {
                SetValue(CurrentViewProperty, value);
            }
        }

        /// <summary>
        /// PropertyMetadata needs a static callback, so the window is recovered from d before it
        /// rebuilds its layout, which for List and Day also starts a fresh data load.
        /// </summary>
        private static void CurrentViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WinMealPlanner sender = d as WinMealPlanner;
            sender.UpdateView();
        }
        #endregion Dependency Properties

        /// <summary>
        /// Worker for the latest database task. Callers generally run WaitForWorker before
        /// assigning a new one, and WaitForWorker checks whatever worker the field holds at that
        /// moment.
        /// </summary>
        private BackgroundWorker worker;
        /// <summary>
        /// Set when a drag starts so another DoDragDrop is not begun. A mouse move without the left
        /// button or the end of tre_Drop clears it.
        /// </summary>
        private bool isDragging;
        /// <summary>
        /// Backing collection for the recipe grid, rebuilt on every LoadRecipes. Search compares
        /// its Count with the old selection index.
        /// </summary>
        private ObservableCollection<ObservableRecipe> recipes;
        /// <summary>
        /// SortMemberPath handed to GetPlannedMeals, so the list view is ordered by the data layer
        /// rather than by the grid. dgAllMeals_Sorting sets it, and it starts as Date.
        /// </summary>
        private string allMealsGrid_sortExpression;

        public WinMealPlanner()
        {
            // InitializeComponent must run before the column lookup, because dgAllMeals only
            // exists once the window's markup has been loaded.
            InitializeComponent();

            // default sort
            const string defaultSort = "Name";
            DataGridColumn defaultSortColumn = dgAllMeals.Columns.SingleOrDefault(col => col.SortMemberPath == defaultSort);

            allMealsGrid_sortExpression = "Date";
        }

        #region Window Events

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // LoadShoppingLists calls WaitForWorker, which pumps the dispatcher until this recipe
            // load is done, so the two loads run one after the other.
            LoadRecipes();
            LoadShoppingLists();

            // Gives the calendar a date for ShowDay and CopyToDate to use. ShowDay still falls
            // back to DateTime.Now when SelectedDate is null.
            calendar.SelectedDate = DateTime.Now;
        }

        #endregion Window Events

        #region Data Loading

        /// <summary>
        /// Reads all shopping lists on the worker thread into the captured lists variable. The
        /// lists are published only from the completion handler, which runs on the UI thread that
        /// owns the dependency property.
        /// </summary>
        private void LoadShoppingLists()
        {
            WaitForWorker();

            // Written by DoWork and read by RunWorkerCompleted, which fires only after DoWork has
            // returned.
            IList<IShoppingList> lists = null;

            worker = new BackgroundWorker();
            worker.DoWork += delegate(object s, DoWorkEventArgs dwe)
            {
                SqLiteDal dal = new SqLiteDal();
                lists = dal.GetShoppingLists();
            };
            worker.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs rwe)
            {
                // Hides the status indicator before the error check, so it clears whether the load
                // failed or succeeded.
                SetStatus(null);

                if (rwe.Error != null)
                {
                    DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
                }
                else
                {
                    // make these available for adding meals to the shopping list
                    AvailableShoppingLists = new ObservableCollection<IShoppingList>(lists);
                }
            };
            // Status is shown before RunWorkerAsync so it stays visible for the whole load. The
            // completion handler hides it again.
            SetStatus(I18nUtils.GetString("Strings", "Loading"));
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Reloads every recipe on the worker thread and wraps each one in an ObservableRecipe. It
        /// installs a new DataGridCollectionView sorted by Name as the grid's source, then restores
        /// the previous selection index. The grid is disabled before the worker starts and enabled
        /// again only when a list comes back. After an error or a non-list result it stays
        /// disabled.
        /// </summary>
        private void LoadRecipes()
        {
            WaitForWorker();
            // Read before the reload so the same row position can be reselected. For example,
            // index 5 with only 3 recipes after the reload falls back to row 0.
            int selectedIndex = dgRecipes.SelectedIndex;

            worker = new BackgroundWorker();
            worker.DoWork += delegate(object s, DoWorkEventArgs dwe)
            {
                SqLiteDal dal = new SqLiteDal();
                dwe.Result = dal.GetRecipes();
            };
            worker.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs rwe)
            {
                SetStatus(null);

                if (rwe.Error != null)
                {
                    DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
                }
                else
                {
                    // The as cast makes any non-list result skip the update instead of throwing.
                    IList<IRecipe> localRecipes = rwe.Result as IList<IRecipe>;
                    if (localRecipes != null)
                    {
                        // Recipe
                        this.recipes = new ObservableCollection<ObservableRecipe>();
                        foreach (IRecipe recipe in localRecipes)
                            this.recipes.Add(new ObservableRecipe(recipe));

                        // A new view is built on every load, so a Search filter set on the
                        // previous view no longer applies.
                        DataGridCollectionView view = new DataGridCollectionView(this.recipes);
                        view.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                        this.dgRecipes.ItemsSource = view;
                        // RemovingItem fires when the grid removes a row. This is how a confirmed
                        // delete reaches recipeView_ItemRemoved and the database. The handler is
                        // attached to each new view in turn.
                        view.RemovingItem += new EventHandler<DataGridRemovingItemEventArgs>(recipeView_ItemRemoved);

                        dgRecipes.IsEnabled = true;
                        if (this.recipes.Count > 0)
                        {
                            // Selection is restored by position, not by recipe. After deletions or
                            // a reload, the same index may therefore show a different recipe.
                            if (selectedIndex < this.recipes.Count)
                                dgRecipes.SelectedIndex = selectedIndex;
                            else
                                dgRecipes.SelectedIndex = 0;
                            this.dgRecipes.Focus();
                        }
                    }
                }
                // Makes WPF re-run the CanExecute handlers, which depend on the grid's selection
                // that has just been replaced.
                CommandManager.InvalidateRequerySuggested();
            };

            dgRecipes.IsEnabled = false;
            SetStatus(I18nUtils.GetString("Strings", "LoadingRecipes"));
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Turns the command parameter into a ViewType, ignoring case; the toolbar buttons pass
        /// List and Day. A null parameter becomes an empty string, which Enum.Parse rejects, so the
        /// catch returns and the view is left unchanged.
        /// </summary>
        private void ChangeView(object sender, ExecutedRoutedEventArgs e)
        {
            ViewType view;
            try
            {
                view = (ViewType)Enum.Parse(typeof(ViewType), (e.Parameter ?? string.Empty).ToString(), true);
            }
            catch
            {
                // Parameter is null or not a valid ViewType
                return;
            }

            // set the view before we update
            this.CurrentView = view;
        }

        /// <summary>
        /// Rearranges grdMain for CurrentView: it resizes the four rows and three columns, sets
        /// which of the calendar, splitters, meal tree, week tree and all-meals grid are visible,
        /// and moves dgRecipes to another cell. List and Day then start their data load. Both
        /// toggle buttons are cleared first so that only the current view's button ends up checked,
        /// and Week checks neither.
        /// </summary>
        public void UpdateView()
        {
            this.btnDay.IsChecked = false;
            this.btnList.IsChecked = false;

            switch (this.CurrentView)
            {
                case ViewType.List:

                    this.btnList.IsChecked = true;
                    
                    // rows
                    grdMain.RowDefinitions[0].Height = new GridLength(0, GridUnitType.Pixel); // calendar
                    // The recipe grid in row 1 and the all-meals grid in row 3 are both 1* rows,
                    // so they split the free height evenly. The calendar row is forced to zero
                    // pixels.
                    grdMain.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star); // list
                    grdMain.RowDefinitions[2].Height = new GridLength(0, GridUnitType.Auto); // hsplitter
                    grdMain.RowDefinitions[3].Height = new GridLength(1, GridUnitType.Star); // treemealtimes

                    // columns
                    grdMain.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Auto); // calendar
                    // In this layout dgRecipes and dgAllMeals both span all three columns, so the
                    // column split matters little.
                    grdMain.ColumnDefinitions[1].Width = new GridLength(0, GridUnitType.Auto); // hsplitter
                    grdMain.ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Star); // recipes

                    calendar.Visibility = Visibility.Collapsed;
                    rowSizer.Visibility = Visibility.Visible;
                    columnSizer.Visibility = Visibility.Collapsed;
                    treMealTimes.Visibility = Visibility.Collapsed;
                    treWeekView.Visibility = Visibility.Collapsed;
                    dgAllMeals.Visibility = Visibility.Visible;

                    // Places the recipe grid in row 1 across all columns, above the row splitter
                    // in row 2 and the all-meals grid in row 3.
                    Grid.SetRow(dgRecipes, 1);
                    Grid.SetColumn(dgRecipes, 0);
                    Grid.SetRowSpan(dgRecipes, 1);
                    Grid.SetColumnSpan(dgRecipes, 3);
                    // Loads all planned meals using the stored sort expression.
                    this.ShowList();
                    break;

                case ViewType.Day:

                    this.btnDay.IsChecked = true;

                    // rows
                    grdMain.RowDefinitions[0].Height = new GridLength(0, GridUnitType.Auto); // calendar
                    grdMain.RowDefinitions[1].Height = new GridLength(0, GridUnitType.Auto); // hsplitter
                    grdMain.RowDefinitions[2].Height = new GridLength(0, GridUnitType.Star); // list
                    grdMain.RowDefinitions[3].Height = new GridLength(1, GridUnitType.Star); // treemealtimes

                    // columns
                    grdMain.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star); // calendar
                    grdMain.ColumnDefinitions[1].Width = new GridLength(0, GridUnitType.Auto); // vsplitter
                    grdMain.ColumnDefinitions[2].Width = new GridLength(3, GridUnitType.Star); // recipes

                    calendar.Visibility = Visibility.Visible;
                    rowSizer.Visibility = Visibility.Collapsed;
                    columnSizer.Visibility = Visibility.Visible;
                    treMealTimes.Visibility = Visibility.Visible;
                    treWeekView.Visibility = Visibility.Collapsed;
                    dgAllMeals.Visibility = Visibility.Collapsed;

                    // The recipe grid moves back to column 2 and spans all four rows beside the
                    // calendar and the tree.
                    Grid.SetRow(dgRecipes, 0);
                    Grid.SetColumn(dgRecipes, 2);
                    Grid.SetRowSpan(dgRecipes, 4);
                    Grid.SetColumnSpan(dgRecipes, 1);
                    // Loads the meals around the selected date and fills the tree and the
                    // calendar.
                    this.ShowDay();
                    break;

                // Shows the week tree in place of the meal-time tree. No data load is started for
                // this view.
                case ViewType.Week:
                    // rows
                    grdMain.RowDefinitions[0].Height = new GridLength(0, GridUnitType.Auto); // calendar
                    grdMain.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Auto); // vsplitter
                    grdMain.RowDefinitions[2].Height = new GridLength(0, GridUnitType.Auto); // hsplitter
                    grdMain.RowDefinitions[3].Height = new GridLength(1, GridUnitType.Star); // treweek
                    
                    // columns
                    grdMain.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Auto); // calendar
                    grdMain.ColumnDefinitions[1].Width = new GridLength(0, GridUnitType.Auto); // hsplitter
                    grdMain.ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Star); // recipes

                    calendar.Visibility = Visibility.Visible;
                    rowSizer.Visibility = Visibility.Visible;
                    // Hidden, unlike Collapsed, keeps the splitter's space in its Auto column.
                    columnSizer.Visibility = Visibility.Hidden;
                    treMealTimes.Visibility = Visibility.Collapsed;
                    treWeekView.Visibility = Visibility.Visible;
                    dgAllMeals.Visibility = Visibility.Collapsed;

                    Grid.SetRow(dgRecipes, 0);
                    Grid.SetColumn(dgRecipes, 2);
                    Grid.SetRowSpan(dgRecipes, 2);
                    Grid.SetColumnSpan(dgRecipes, 3);
                    break;
            }
        }

        /// <summary>
        /// Handler for NavigationCommands.Refresh, which the completion handlers and the calendar's
        /// date handler execute to reload whichever view is showing.
        /// </summary>
        private void Refresh(object sender, ExecutedRoutedEventArgs e)
        {
            UpdateView();
        }

        private void cal_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            // Going through the Refresh command means a new date runs UpdateView and reloads that
            // day's meals.
            NavigationCommands.Refresh.Execute(null, this);
        }

        /// <summary>
        /// Loads every planned meal, with no date limit, and binds the result to dgAllMeals. The
        /// ordering comes from GetPlannedMeals through allMealsGrid_sortExpression. The grid does
        /// no sorting of its own because dgAllMeals_Sorting cancels it and calls back into this
        /// method.
        /// </summary>
        private void ShowList()
        {
            Title = I18nUtils.GetString("Strings", "MealPlanner");

            WaitForWorker();

            worker = new BackgroundWorker();
            worker.DoWork += delegate(object s, DoWorkEventArgs dwe)
            {
                SqLiteDal dal = new SqLiteDal();
                IList<IPlannedMeal> meals = dal.GetPlannedMeals(null, null, null, this.allMealsGrid_sortExpression);
                dwe.Result = meals;
            };
            worker.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs rwe)
            {
                SetStatus(null);

                if (rwe.Error != null)
                {
                    // This alert overload receives the exception object itself, while most other
                    // handlers pass only its Message.
                    DialogBox.ShowAlert(this, rwe.Error, I18nUtils.GetString("Errors", "ErrorLoadingMeals"));
                }
                else
                {
                    IList<IPlannedMeal> meals = rwe.Result as IList<IPlannedMeal>;
                    if (meals != null)
                    {
                        dgAllMeals.ItemsSource = meals;
                    }
                }
                CommandManager.InvalidateRequerySuggested();
            };
            SetStatus(I18nUtils.GetString("Strings", "Loading"));
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Builds the day view. It fetches meals for the selected month plus six days on either
        /// side and groups them by date, then by meal time. It makes sure the selected date has a
        /// group for every MealTimes value, in sorted order. The completion handler binds that
        /// day's groups to the tree and gives the whole dictionary to the calendar. The calendar
        /// and tree are disabled from before the worker starts until it completes.
        /// </summary>
        private void ShowDay()
        {
            // A null selection falls back to the current moment. The rebuilt DateTime keeps only
            // the date, so the lookups at the end of the load use midnight of that day.
            DateTime currentDate = this.calendar.SelectedDate ?? DateTime.Now;
            currentDate = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day); // clear time component

            // The title shows the long date pattern "D" of the current culture, followed by the
            // localized window name.
            Title = string.Format("{0} - {1}",
                currentDate.ToString("D"),
                I18nUtils.GetString("Strings", "MealPlanner"));

            WaitForWorker();

            worker = new BackgroundWorker();
            worker.DoWork += delegate(object s, DoWorkEventArgs dwe)
            {
                // The range covers the whole month plus six days on each side. For a 30-day month
                // it runs from six days before the 1st to six days after the 30th, 42 days in all.
                int days = DateTime.DaysInMonth(currentDate.Year, currentDate.Month);

                DateTime surroundingStart = new DateTime(currentDate.Year, currentDate.Month, 1).AddDays(-6);
                DateTime surroundingEnd = new DateTime(currentDate.Year, currentDate.Month, days).AddDays(6);

                SqLiteDal dal = new SqLiteDal();
                IList<IPlannedMeal> meals = dal.GetPlannedMeals(surroundingStart, surroundingEnd);

                // The outer grouping keys on each meal's full Date, time of day included, so a
                // meal stored with a time forms a key separate from midnight. The inner groups are
                // a deferred query, so new PlannedMealGroup objects are created each time a day's
                // value is enumerated.
                Dictionary<DateTime, IEnumerable<PlannedMealGroup>> mealDays = meals.GroupBy(m => m.Date).ToDictionary(day => day.Key, time => (from t in time group t by t.MealTime into gt select new PlannedMealGroup(gt.Key) { Meals = gt.ToList() }));
                
                // ensure all meal times present for the selected date
                IEnumerable<PlannedMealGroup> mealTimes;
                Dictionary<MealTimes, PlannedMealGroup> mealGroups;
                // If the selected day has meals, its groups are reused, keyed by meal time.
                // Otherwise the dictionary starts empty and the loop below fills every meal time.
                if (mealDays.TryGetValue(currentDate, out mealTimes))
                {
                    mealGroups = mealTimes.ToDictionary(k => k.MealTime, v => v);
                }
                else
                {
                    mealGroups = new Dictionary<MealTimes, PlannedMealGroup>();
                }

                Array mts = Enum.GetValues(typeof(MealTimes));
                // Adds an empty group for each missing meal time. The tree then always shows every
                // meal time as a node to drop onto, even on a day with no meals.
                foreach (var mt in mts)
                {
                    if (!mealGroups.ContainsKey((MealTimes)mt))
                    {
                        mealGroups.Add((MealTimes)mt, new PlannedMealGroup((MealTimes)mt));
                    }
                }

                // sort so meal times are in order
                List<PlannedMealGroup> gs = mealGroups.Values.ToList();
                gs.Sort();

                // Stores the complete, sorted list under the selected day, adding or replacing the
                // entry. The lookup in the completion handler therefore always finds a key, even
                // for a day with no meals.
                mealDays[new DateTime(currentDate.Year, currentDate.Month, currentDate.Day)] = gs;

                dwe.Result = mealDays;
            };
            worker.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs rwe)
            {
                SetStatus(null);
                // Re-enabled before the result is checked, so a failed load does not leave the
                // controls disabled.
                this.calendar.IsEnabled = true;
                this.treMealTimes.IsEnabled = true;

                if (rwe.Error != null)
                {
                    DialogBox.ShowAlert(this, rwe.Error, I18nUtils.GetString("Errors", "ErrorLoadingMeals"));
                }
                else
                {
                    Dictionary<DateTime, IEnumerable<PlannedMealGroup>> mealDays = rwe.Result as Dictionary<DateTime, IEnumerable<PlannedMealGroup>>;
                    if (mealDays != null)
                    {
                        // This key always exists because the worker put it there, and currentDate
                        // is the same captured midnight value.
                        this.treMealTimes.ItemsSource = mealDays[currentDate];

                        // The calendar receives every day in the range, including the selected
                        // day's fully populated group list.
                        calendar.Meals = mealDays;
                    }
                }
                CommandManager.InvalidateRequerySuggested();
            };
            this.calendar.IsEnabled = false;
            this.treMealTimes.IsEnabled = false;
            SetStatus(I18nUtils.GetString("Strings", "Loading"));
            worker.RunWorkerAsync();
        }

        #endregion Data Loading

        #region Mouse Events

        #region List View

        /// <summary>
        /// Starts dragging the pressed recipe row. Since no movement threshold is checked, a plain
        /// click on a row already enters DoDragDrop, which runs synchronously until the drag ends.
        /// isDragging stays true after that until a mouse move without the left button, or
        /// tre_Drop, clears it.
        /// </summary>
        private void DataRow_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DataRow rowcont = sender as DataRow;
            ObservableRecipe recipe = rowcont.DataContext as ObservableRecipe;
            if (!isDragging && recipe != null && e.LeftButton == MouseButtonState.Pressed)
            {
                isDragging = true;
                // The recipe object itself is the drag data, which tre_DragOver and tre_Drop look
                // for under the ObservableRecipe type.
                DragDrop.DoDragDrop(dgRecipes, recipe, DragDropEffects.Move);
            }
        }

        /// <summary>
        /// Stop dragging if the left mouse button is no longer pressed.
        /// </summary>
        private void dg_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                isDragging = false;
            }
        }

        #endregion List View

        #region Calendar View

        /// <summary>
        /// Start dragging a meal or a recipe if the left mouse button moves.
        /// </summary>
        private void tre_MouseMove(object sender, MouseEventArgs e)
        {
            // The drag carries the tree's SelectedValue, not the item under the pointer. A meal
            // must already be selected and the selection must be a PlannedMealBase, so pressing on
            // a meal-time group starts no drag.
            if (!isDragging && treMealTimes.SelectedValue != null && e.LeftButton == MouseButtonState.Pressed && treMealTimes.SelectedItem is PlannedMealBase)
            {
                isDragging = true;
                DragDrop.DoDragDrop(treMealTimes, treMealTimes.SelectedValue, DragDropEffects.Move);
            }
        }

        /// <summary>
        /// Offers a move only for recipe, planned-meal or RecipeBase data. For anything else
        /// Effects is left as it was.
        /// </summary>
        private void tre_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(ObservableRecipe)) || e.Data.GetDataPresent(typeof(PlannedMealBase)) || e.Data.GetDataPresent(typeof(RecipeBase)))
            {
                e.Effects = DragDropEffects.Move;
            }
        }

        /// <summary>
        /// Turns a drop on the meal tree into a database change. Recipe data becomes a new
        /// one-serving meal on the selected date at the target meal time, and planned-meal data
        /// moves that meal to the same date and time. The meal time comes from the group node under
        /// the pointer, or else from the meal node. A drop on empty space only clears isDragging.
        /// </summary>
        private void tre_Drop(object sender, DragEventArgs e)
        {
            // Figure out which item was dropped on
            TreeViewItem pGroupingNode, itemNode;
            FindDropTarget(treMealTimes, out pGroupingNode, out itemNode, e);
            
            MealTimes mealTime;
            // When the pointer is over a meal, both nodes are found. The group is checked first,
            // so the meal time always comes from the group the meal sits in.
            if (pGroupingNode != null)
            {
                PlannedMealGroup mealGroup = pGroupingNode.DataContext as PlannedMealGroup;
                mealTime = mealGroup.MealTime;
            }
            else if (itemNode != null && itemNode.IsVisible)
            {
                IPlannedMeal meal = itemNode.DataContext as IPlannedMeal;
                // Reached only when no group ancestor was found, so the meal time is taken from
                // the meal dropped onto.
                mealTime = meal.MealTime;
            }
            else
            {
                this.isDragging = false;
                return;
            }

            // The target date is the calendar selection, or the current date and time when nothing
            // is selected, with the time of day included.
            DateTime selectedDate = this.calendar.SelectedDate ?? DateTime.Now;

            // Add recipe to the target
            WaitForWorker();
            worker = new BackgroundWorker();
            if (e.Data.GetDataPresent(typeof(ObservableRecipe)))
            {
                // Add a new Meal
                ObservableRecipe recipe = e.Data.GetData(typeof(ObservableRecipe)) as ObservableRecipe;
                PlannedMealBase meal = new PlannedMealBase(recipe);
                meal.Date = selectedDate;
                meal.MealTime = mealTime;
                // New meals always start at one serving. ChangeServingNumber changes this later.
                meal.Servings = 1;

                worker.DoWork += delegate(object s, DoWorkEventArgs dwe)
                {
                    SqLiteDal dal = new SqLiteDal();
                    dal.AddPlannedMeal(meal);
                };
            }
            else if (e.Data.GetDataPresent(typeof(PlannedMealBase)))
            {
                // Modify an existing meal
                PlannedMealBase meal = e.Data.GetData(typeof(PlannedMealBase)) as PlannedMealBase;

                // Day, month and year are compared separately so a difference in time of day still
                // counts as the same date. Only the same date together with the same meal time is
                // a no-op.
                if (meal.Date.Day == selectedDate.Day && meal.Date.Month == selectedDate.Month && meal.Date.Year == selectedDate.Year && meal.MealTime == mealTime)
                {
                    // dropped onto itself, don't need to do anything
                    this.isDragging = false;
                    return;
                }

                // The dragged meal object is changed in place before the save, and EditPlannedMeal
                // writes these new values.
                meal.Date = selectedDate;
                meal.MealTime = mealTime;
                worker.DoWork += delegate(object s, DoWorkEventArgs dwe)
                {
                    SqLiteDal dal = new SqLiteDal();
                    dal.EditPlannedMeal(meal);
                };
            }

            // Data that is neither an ObservableRecipe nor a PlannedMealBase adds no DoWork
            // handler. The worker then completes at once and the handler below just refreshes.
            worker.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs rwe)
            {
                SetStatus(null);
                calendar.IsEnabled = true;
                treMealTimes.IsEnabled = true;

                if (rwe.Error != null)
                {
                    DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "ErrorSaving"));
                    // After a failed save it returns before the refresh.
                    return;
                }

                // Reloads the day so the new or moved meal appears under its meal time.
                NavigationCommands.Refresh.Execute(null, this);
            };

            WaitForWorker();
            SetStatus(I18nUtils.GetString("Strings", "Loading"));
            calendar.IsEnabled = false;
            treMealTimes.IsEnabled = false;
            // The drag ends here. The calendar and tree stay disabled until the completion handler
            // re-enables them.
            isDragging = false;
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Attached to every TreeViewItem through the item style and runs in the tunnelling phase.
        /// The first TreeViewItem the event reaches takes focus, which selects it in the TreeView,
        /// and Handled stops the event before it reaches any item nested inside.
        /// </summary>
        private void tre_PreviewMouseRightButtonDown(object sender, MouseEventArgs e)
        {
            TreeViewItem tvi = sender as TreeViewItem;
            if (tvi != null)
            {
                // need to put focus on right-clicked item so we can show the right context menu
                tvi.Focus();
                e.Handled = true;
            }
        }

        #endregion Calendar View

        /// <summary>
        /// Opens the selected meal's recipe in a modeless window, scaled to the meal's servings.
        /// </summary>
        private void tre_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (treMealTimes.SelectedItem is IPlannedMeal)
            {
                IPlannedMeal meal = treMealTimes.SelectedItem as IPlannedMeal;
                WinViewRecipe win = new WinViewRecipe(new ObservableRecipe(meal.Recipe), meal.Servings);
                win.Owner = this;
                win.Show();
            }
        }

        /// <summary>
        /// Right-clicking a cell selects its row. The grid's context menu binds its ViewRecipe
        /// parameter to SelectedItem, so the menu then acts on that recipe.
        /// </summary>
        private void dgRecipesCell_MouseRightButtonUp(object sender, MouseEventArgs e)
        {
            DataCell dc = sender as DataCell;
            if (dc != null)
            {
                // ensure the right-clicked item is selected
                this.dgRecipes.SelectedItem = dc.ParentRow.DataContext;
            }
        }

        /// <summary>
        /// In the list view a planned meal selected in dgAllMeals wins and is shown through its
        /// ScaledRecipe. Otherwise the recipe selected in dgRecipes is used. Either way the window
        /// opens at the recipe's own Servings.
        /// </summary>
        private void dgRecipesCell_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            ObservableRecipe recipe = null;
            if (this.CurrentView == ViewType.List && this.dgAllMeals.SelectedItem is IPlannedMeal)
            {
                // a meal was double clicked in the list view
                recipe = new ObservableRecipe(((IPlannedMeal)this.dgAllMeals.SelectedItem).ScaledRecipe);
            }
            else if (this.dgRecipes.SelectedItem != null)
            {
                // assume a recipee
                recipe = this.dgRecipes.SelectedItem as ObservableRecipe;
            }

            if (recipe != null)
            {
                WinViewRecipe win = new WinViewRecipe(recipe, recipe.Servings);
                win.Owner = this;
                win.Show();
            }
        }

        #endregion Mouse Events

        #region Command Events

        /// <summary>
        /// Enables ViewRecipe, ChangeServings and Delete once the window is loaded and there is a
        /// selected tree meal, an explicit command parameter or any selected recipe. Because a
        /// selected recipe alone is enough, the Executed handlers still check their parameter and
        /// return when it does not fit.
        /// </summary>
        private void IsItemSelected(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsLoaded && (treMealTimes.SelectedItem is PlannedMealBase || e.Parameter != null || dgRecipes.SelectedItem != null);
        }

        private void IsMealSelected(object sender, CanExecuteRoutedEventArgs e)
        {
            // True only for a planned meal selected in the day tree.
            e.CanExecute = IsLoaded && (treMealTimes.SelectedItem is PlannedMealBase);
        }

        private void IsParameterNull(object sender, CanExecuteRoutedEventArgs e)
        {
            // Requires a parameter that is an ObservableRecipe or a PlannedMealBase.
            e.CanExecute = IsLoaded && e.Parameter != null && (e.Parameter is ObservableRecipe || e.Parameter is PlannedMealBase);
        }

        /// <summary>
        /// A meal parameter shows its recipe at the meal's servings, and a recipe parameter shows
        /// the recipe at its own Servings. Any other parameter, null included, opens nothing. The
        /// starting value of 1 is replaced in both branches.
        /// </summary>
        private void ViewRecipe(object sender, ExecutedRoutedEventArgs e)
        {
            WinViewRecipe win = null;
            IRecipe recipe = null;
            double servings = 1;
            if (e.Parameter is PlannedMealBase)
            {
                IPlannedMeal meal = e.Parameter as PlannedMealBase;
                recipe = new ObservableRecipe(meal.Recipe);
                servings = meal.Servings;
            }
            else if (e.Parameter is ObservableRecipe)
            {
                recipe = e.Parameter as ObservableRecipe;
                servings = recipe.Servings;
            }

            if (recipe != null)
            {
                // RequiredServings is set through an initializer, whereas the double-click paths
                // pass servings to the constructor.
                win = new WinViewRecipe(recipe) { RequiredServings = servings };
                win.Owner = this;
                win.Show();
            }
        }

        /// <summary>
        /// Asks for a whole number of servings, prefilled with the current value, saves the changed
        /// meal in the background and then refreshes. Only a meal passed as the command parameter
        /// is handled, as the tree's context menu does.
        /// </summary>
        private void ChangeServingNumber(object sender, ExecutedRoutedEventArgs e)
        {
            IPlannedMeal meal = e.Parameter as IPlannedMeal;

            if (meal == null)
            {
                return;
            }

            WinInputDialog dlg = new WinInputDialog(I18nUtils.GetString("Strings", "NumServings"),
                I18nUtils.GetString("Strings", "NumServingsMealPrompt"));
            dlg.Owner = this;

            dlg.UserInput = meal.Servings.ToString();

            // Runs on accept; returning false rejects the input after the alert. Only text that
            // int.TryParse accepts passes: for example "2" passes while "2.5" and an empty string
            // fail. Values such as 0 or -3 also parse.
            dlg.ValidateInput += delegate()
            {
                int servings = 1;
                if (string.IsNullOrEmpty(dlg.UserInput) || !int.TryParse(dlg.UserInput, out servings))
                {
                    DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "MustBeNumberFmt"),
                        I18nUtils.GetString("Errors", "NumServings"));
                    return false;
                }

                return true;
            };

            if (dlg.ShowDialog() == true)
            {
                // The validator accepted this text, so TryParse yields the same number it saw.
                int servings = 1;
                int.TryParse(dlg.UserInput, out servings);

                // The meal changes in memory before the save. If the save fails, the Refresh below
                // reloads the stored values from the database.
                meal.Servings = servings;

                // save changes
                WaitForWorker();
                worker = new BackgroundWorker();
                worker.DoWork += delegate(object s, DoWorkEventArgs dwe)
                {
                    SqLiteDal dal = new SqLiteDal();
                    dal.EditPlannedMeal(meal);
                };
                worker.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs rwe)
                {
                    if (rwe.Error != null)
                    {
                        DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "Error", rwe.Error.Message),
                            I18nUtils.GetString("Errors", "ErrorSaving"));
                    }

                    // The refresh runs whether or not the save failed.
                    NavigationCommands.Refresh.Execute(null, this);

                    CommandManager.InvalidateRequerySuggested();
                };
                worker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Pressing Delete in the all-meals grid asks to delete every selected meal. The key event
        /// is not marked handled.
        /// </summary>
        private void dg_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                PromptDeleteListMeals();
            }
        }

        private void dgMeals_Delete(object sender, ExecutedRoutedEventArgs e)
        {
            PromptDeleteListMeals();
        }

        /// <summary>
        /// Confirms and deletes every selected row of the all-meals grid. With an empty selection
        /// it does nothing. Declining the prompt reloads the list instead of deleting.
        /// </summary>
        private void PromptDeleteListMeals()
        {
            bool abort = false; // proceed unless the user changes this

            IEnumerable<PlannedMealBase> meals = this.dgAllMeals.SelectedItems.Cast<PlannedMealBase>().ToList();

            if (!meals.Any())
                return;

            // The prompt's default button is No.
            if (DialogBox.Show(this.Parent as Window, I18nUtils.GetString("Strings", "DeleteMealPrompt"), I18nUtils.GetString("Strings", "ConfirmRemoval"), DialogBoxType.YesNo, DialogBoxIcon.Question, DialogBoxButton.No) != DialogBoxButton.Yes)
                abort = true;

            if (abort)
            {
                ShowList();
                return;
            }

            DeleteListMeal(meals);
        }

        /// <summary>
        /// Deletes the given meals in one data-layer call. Afterwards the recipes and the list are
        /// reloaded whether or not the delete failed.
        /// </summary>
        private void DeleteListMeal(IEnumerable<PlannedMealBase> meals)
        {
            WaitForWorker();
            worker = new BackgroundWorker();
            worker.DoWork += delegate(object s, DoWorkEventArgs dwe)
            {
                SqLiteDal dal = new SqLiteDal();
                dal.DeletePlannedMeals(meals);
            };
            worker.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs rwe)
            {
                if (rwe.Error != null)
                {
                    DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ErrorDeletingFmt", rwe.Error.Message),
                        I18nUtils.GetString("Errors", "Error"));
                }
                // need to refresh recipe list too in case a recipe was orphaned
                this.LoadRecipes();
                // ShowList's WaitForWorker pumps the dispatcher until the recipe load just started
                // has finished, so the two reloads run in turn.
                this.ShowList();
                CommandManager.InvalidateRequerySuggested();
            };
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// The command parameter is used first, then the current view's selection. Week and Month
        /// pick nothing, so the command returns without a prompt. After a Yes it deletes that one
        /// meal and refreshes, even when the delete failed. Inside dgAllMeals, the grid's own
        /// Delete binding runs dgMeals_Delete instead.
        /// </summary>
        private void DeleteMeal(object sender, ExecutedRoutedEventArgs e)
        {
            IPlannedMeal meal = null;
            switch (this.CurrentView)
            {
                case ViewType.List: meal = ((e.Parameter ?? dgAllMeals.SelectedItem) as IPlannedMeal); break;
                case ViewType.Day: meal = ((e.Parameter ?? treMealTimes.SelectedItem) as IPlannedMeal); break;
                case ViewType.Week:
                    break;
                case ViewType.Month:
                    break;
            }

            if (meal == null)
            {
                return;
            }

            if (DialogBox.Show(this, I18nUtils.GetString("Strings", "DeleteMealPrompt"), I18nUtils.GetString("Strings", "ConfirmRemoval"), DialogBoxType.YesNo, DialogBoxIcon.Question, DialogBoxButton.No) == DialogBoxButton.Yes)
            {
                WaitForWorker();
                worker = new BackgroundWorker();
                worker.DoWork += delegate(object s, DoWorkEventArgs dwe)
                {
                    SqLiteDal dal = new SqLiteDal();
                    dal.DeletePlannedMeal(meal);
                };
                worker.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs rwe)
                {
                    if (rwe.Error != null)
                    {
                        DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ErrorDeletingFmt", rwe.Error.Message),
                            I18nUtils.GetString("Errors", "Error"));
                    }
                    NavigationCommands.Refresh.Execute(null, this);
                    CommandManager.InvalidateRequerySuggested();
                };
                worker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Runs on the recipe grid's DeletingSelectedItems event. Setting Cancel stops the removal,
        /// so recipeView_ItemRemoved only runs after a Yes. With nothing selected it returns
        /// without cancelling.
        /// </summary>
        private void ConfirmDeleteRecipe(object sender, CancelRoutedEventArgs e)
        {
            if (this.dgRecipes.SelectedItems.Count == 0) return;

            if (DialogBox.Show(this, I18nUtils.GetString("Strings", "DeleteRecipePrompt"), I18nUtils.GetString("Strings", "ConfirmRemoval"), DialogBoxType.YesNo, DialogBoxIcon.Question, DialogBoxButton.No) != DialogBoxButton.Yes)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Deletes the removed recipe and its snapshots from the database, then reloads
        /// the recipes to make sure they're all in sync.
        /// </summary>
        private void recipeView_ItemRemoved(object sender, DataGridRemovingItemEventArgs e)
        {
            WaitForWorker();
            // The recipe the view reports as removed is read on the UI thread, before the worker
            // starts and before any reload replaces the collection.
            ObservableRecipe recipe = e.Item as ObservableRecipe;

            worker = new BackgroundWorker();
            // Each snapshot is deleted separately and its failure is swallowed, so a failing
            // snapshot does not stop the recipe deletion. A failure in DeleteRecipe does surface
            // as rwe.Error.
            worker.DoWork += delegate
            {
                // delete snapshots
                foreach (ObservableSnapshot snap in recipe.Snapshots)
                {
                    try
                    {
                        SnapshotBLL.DeleteSnapshot(recipe.ID, snap.ID);
                    }
                    catch
                    {
                        // ignored
                    }
                }

                // delete recipe from the database
                SqLiteDal dal = new SqLiteDal();
                dal.DeleteRecipe(recipe);
            };
            worker.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs rwe)
            {
                if (rwe.Error != null)
                {
                    DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ErrorDeletingFmt", rwe.Error.Message),
                        I18nUtils.GetString("Errors", "Error"));
                }
                // The grid is reloaded from the database in every case, so it matches what was
                // actually deleted.
                LoadRecipes();
                CommandManager.InvalidateRequerySuggested();
            };
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Stores the clicked column's SortMemberPath and reloads from the database sorted by it.
        /// For example, the recipe column passes "Name", not its bound path Recipe.Name. Handled
        /// stops the DataGrid's own sort. Clicking the same column again reloads with the same
        /// expression.
        /// </summary>
        private void dgAllMeals_Sorting(object sender, DataGridSortingEventArgs e)
        {
            string sortMemberPath = e.Column.SortMemberPath;
            this.allMealsGrid_sortExpression = sortMemberPath;

            this.ShowList();

            // cancel default sorting
            e.Handled = true;
        }
        #region Drop Targets

        /// <summary>
        /// Hit-tests the drop point and walks up the visual tree. A TreeViewItem holding a
        /// PlannedMealGroup is recorded as pGroupingNode and one holding a RecipeBase as itemNode;
        /// a later match overwrites an earlier one. The walk stops at the tree itself, so a hit on
        /// bare background returns with both left null.
        /// </summary>
        private static void FindDropTarget(TreeView tree, out TreeViewItem pGroupingNode, out TreeViewItem itemNode, DragEventArgs dragArgs)
        {
            itemNode = null;
            pGroupingNode = null;
            DependencyObject depObj = VisualTreeHelper.HitTest(tree, dragArgs.GetPosition(tree)).VisualHit;
            while (depObj != null)
            {
                if (depObj is TreeViewItem)
                {
                    TreeViewItem dObj = depObj as TreeViewItem;
                    if (dObj.DataContext is PlannedMealGroup)
                        pGroupingNode = dObj;
                    else if (dObj.DataContext is RecipeBase)
                        itemNode = dObj;
                }
                else if (depObj == tree)
                {
                    // empty space, don't need to go any further
                    return;
                }

                depObj = VisualTreeHelper.GetParent(depObj);
            }
        }

        #endregion Drop Targets

        #endregion

        #region Utility Methods

        /// <summary>
        /// Holds the caller until the current worker is no longer busy without freezing the UI.
        /// Each pass synchronously invokes an empty delegate at Background priority, which makes
        /// the dispatcher process queued higher-priority work first. While it waits, other event
        /// handlers can run on the same thread.
        /// </summary>
        private void WaitForWorker()
        {
            if (worker != null && worker.IsBusy)
            {
                // wait for previous task to complete
                while (worker.IsBusy)
                {
                    // HACK: came from http://msdn.microsoft.com/en-us/magazine/dd419663.aspx#id0090030
                    this.Dispatcher.Invoke(
                        System.Windows.Threading.DispatcherPriority.Background,
                        new System.Threading.ThreadStart(delegate { }));
                }
            }
        }

        /// <summary>
        /// Used for Find and Help, which need no selection.
        /// </summary>
        private void CanAlwaysExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Null hides both the label and the progress bar. Any other string, the empty one
        /// included, shows them with that text.
        /// </summary>
        private void SetStatus(string message)
        {
            if (message == null)
            {
                prgStatus.Visibility = lblStatus.Visibility = Visibility.Collapsed;
            }
            else
            {
                prgStatus.Visibility = lblStatus.Visibility = Visibility.Visible;
                lblStatus.Text = message;
            }
        }

        #endregion Utility Methods

        #region Print

        /// <summary>
        /// Serves both Print and PrintPreview. The range defaults to now and now, and otherwise
        /// spans the earliest to the latest selected calendar date. When the command comes from the
        /// calendar, it prints or previews a shopping list for that range; with no dates selected
        /// there it does nothing. From anywhere else it opens the meal print preview for the
        /// current view.
        /// </summary>
        private void Print(object sender, ExecutedRoutedEventArgs e)
        {
            DateTime startDate = DateTime.Now;
            DateTime endDate = DateTime.Now;
            if (this.calendar.SelectedDates.Count >= 1)
            {
                startDate = this.calendar.SelectedDates.Min();
                endDate = this.calendar.SelectedDates.Max();
            }

            if (e.Source is MealCalendar)
            {
                var c = e.Source as MealCalendar;
                if (c.SelectedDates != null && c.SelectedDates.Count >= 1)
                {
                    // Which command ran decides whether the shopping list is previewed or printed
                    // straight away.
                    this.PrintShoppingList(startDate, endDate, e.Command == ApplicationCommands.PrintPreview);
                    return;
                }
            }
            else
            {
                ViewType toPrint = this.CurrentView;
                // Whole DateTime values are compared. For example, selecting the 3rd to the 5th
                // gives different start and end dates, so the list layout for those three days is
                // printed.
                if (this.CurrentView == ViewType.Day && startDate != endDate)
                {
                    // several days selected, print the whole period
                    toPrint = ViewType.List;
                }

                WinMealsPrintPreview win = new WinMealsPrintPreview(toPrint, startDate, endDate);
                win.Owner = this;
                win.ShowDialog();
            }
        }

        /// <summary>
        /// On the worker thread, reads the meals in the range and turns them into ingredients
        /// through PelteDexBLL.CreateShoppingList. On the UI thread those become shopping-list
        /// items with an empty list ID, shown in a preview window or sent straight to
        /// FlowDocumentPrinter. Errors while building or printing are shown as an alert instead of
        /// escaping the completion handler.
        /// </summary>
        private void PrintShoppingList(DateTime startDate, DateTime endDate, bool preview)
        {
            WaitForWorker();
            worker = new BackgroundWorker();

            worker.DoWork += delegate(object s, DoWorkEventArgs dwe)
            {
                SqLiteDal dal = new SqLiteDal();
                IList<IPlannedMeal> meals = dal.GetPlannedMeals(startDate, endDate);

                List<IIngredient> slist = PelteDexBLL.CreateShoppingList(meals);
                dwe.Result = slist;
            };
            worker.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs rwe)
            {
                SetStatus(null);
                calendar.IsEnabled = true;
                treMealTimes.IsEnabled = true;
                if (rwe.Error != null)
                {
                    DialogBox.ShowAlert(this, rwe.Error, I18nUtils.GetString("Errors", "ErrorLoadingMeals"));
                }
                else if (rwe.Result != null)
                {
                    IEnumerable<IIngredient> slist = rwe.Result as IEnumerable<IIngredient>;
                    try
                    {
                        // Select is deferred. items is enumerated only by ToList in the preview
                        // branch, and the print branch builds its own sequence.
                        IEnumerable<IShoppingListItem> items = slist.Select(i => i.ToShoppingListItem(string.Empty));

                        if (preview)
                        {
                            // This list is never saved; it exists only for the preview and is
                            // named with the "M" month-day pattern for both ends of the range.
                            IShoppingList list = new ShoppingListBase()
                            {
                                Name = string.Format("{0} {1}-{2}", I18nUtils.GetString("Strings", "MealPlanner"),
                                    startDate.ToString("M"), endDate.ToString("M")),
                                Items = items.ToList()
                            };

                            WinShoppingListPrintPreview picker = new WinShoppingListPrintPreview(list);
                            picker.Owner = this;
                            picker.ShowDialog();
                        }
                        else
                        {
                            FlowDocumentPrinter.PrintShoppingList(slist.Select(i => i.ToShoppingListItem(string.Empty)), string.Format("{0} {1}-{2}", I18nUtils.GetString("Strings", "MealPlanner"),
                                    startDate.ToString("M"), endDate.ToString("M")));
                        }
                    }
                    catch (Exception ex)
                    {
                        DialogBox.ShowAlert(this, ex.Message, I18nUtils.GetString("Errors", "Error"));
                    }
                }
                CommandManager.InvalidateRequerySuggested();
            };
            SetStatus(I18nUtils.GetString("Strings", "Loading"));
            calendar.IsEnabled = false;
            treMealTimes.IsEnabled = false;
            worker.RunWorkerAsync();
        }

        #endregion Print

        #region Shopping Lists
        /// <summary>
        /// From the calendar, saves one new shopping list built from every meal in the selected
        /// date range. From the all-meals grid, it either saves a new list for the selected meals
        /// or appends their ingredients to an existing list. The grid path reads the target from an
        /// AddToShoppingListEventArgs command parameter or the list ID its menu passes, and an empty
        /// ShoppingListID means a new list is created.
        /// </summary>
        private void CreateShoppingList(object sender, ExecutedRoutedEventArgs e)
        {
            // are they creating a shopping list from the calendar or all meals grid?
            if (e.Source is MealCalendar)
            {
                var c = e.Source as MealCalendar;
                if (c.SelectedDates != null && c.SelectedDates.Count >= 1)
                {
                    DateTime startDate = c.SelectedDates.Min();
                    DateTime endDate = c.SelectedDates.Max();
                    WaitForWorker();
                    worker = new BackgroundWorker();

                    worker.DoWork += delegate(object s, DoWorkEventArgs dwe)
                    {
                        SqLiteDal dal = new SqLiteDal();
                        // Unlike the grid path, this path names the list directly, without
                        // checking the names of existing lists.
                        List<IPlannedMeal> meals = dal.GetPlannedMeals(startDate, endDate);

                        List<IIngredient> ingredients = PelteDexBLL.CreateShoppingList(meals);

                        IShoppingList list = new ShoppingListBase()
                        {
                            Name = string.Format("{0} {1}-{2}", I18nUtils.GetString("Strings", "MealPlanner"),
                                startDate.ToString("M"), endDate.ToString("M")),
                            Items = ingredients.Select(i => i.ToShoppingListItem(string.Empty)).ToList()
                        };
                        // AddShoppingLists takes a collection, so the single list is wrapped in an
                        // array.
                        dal.AddShoppingLists(new IShoppingList[] { list });
                    };
                    worker.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs rwe)
                    {
                        SetStatus(null);
                        calendar.IsEnabled = true;
                        treMealTimes.IsEnabled = true;
                        if (rwe.Error != null)
                        {
                            DialogBox.ShowAlert(this, rwe.Error, I18nUtils.GetString("Errors", "ErrorLoadingMeals"));
                        }
                        CommandManager.InvalidateRequerySuggested();

                        // refresh the lists, so the grid's menu offers the new one
                        this.LoadShoppingLists();
                    };
                    SetStatus(I18nUtils.GetString("Strings", "Loading"));
                    calendar.IsEnabled = false;
                    treMealTimes.IsEnabled = false;
                    worker.RunWorkerAsync();
                }
            }
            else if (e.Source == dgAllMeals)
            {
                var meals = dgAllMeals.SelectedItems.Cast<IPlannedMeal>().ToList();
                // An empty selection returns before any worker is created.
                if (!meals.Any()) return;

                AddToShoppingListEventArgs args = e.Parameter as AddToShoppingListEventArgs ?? new AddToShoppingListEventArgs(e.Parameter as string);

                // create a new list if we don't have an id
                WaitForWorker();
                worker = new BackgroundWorker();

                // The new list's name is chosen on the UI thread. One meal gives the recipe name
                // with its date, several meals on one date give the window name with that date,
                // and meals on several dates give the first and last date, all in the "M" pattern.
                if (string.IsNullOrEmpty(args.ShoppingListID))
                {
                    DateTime startDate = meals.Min(m => m.Date);
                    DateTime endDate = meals.Max(m => m.Date);

                    string listName;
                    if (meals.Count() == 1)
                    {
                        listName = string.Format("{0} ({1:M})", meals.First().Recipe.Name, meals.First().Date);
                    }
                    else if (startDate == endDate)
                    {
                        // just current day
                        listName = string.Format("{0} {1:M}", I18nUtils.GetString("Strings", "MealPlanner"),
                                    startDate);
                    }
                    else
                    {
                        listName = string.Format("{0} {1:M}-{2:M}", I18nUtils.GetString("Strings", "MealPlanner"),
                                    startDate, endDate);
                    }

                    worker.DoWork += delegate(object s, DoWorkEventArgs dwe)
                    {
                        SqLiteDal dal = new SqLiteDal();
                        IEnumerable<string> ns = dal.GetShoppingLists().Select(l => l.Name);
                        // GetNextAvailableName receives the proposed name together with the names
                        // of every saved list.
                        string name = PelteDex.Core.Utils.GetNextAvailableName(listName, ns);

                        // The new-list branch goes through PelteDexBLL.CreateShoppingList,
                        // while the append branch below copies each recipe's Ingredients directly.
                        List<IIngredient> ingredients = PelteDexBLL.CreateShoppingList(meals);

                        IShoppingList list = new ShoppingListBase()
                        {
                            Name = name,
                            Items = ingredients.Select(i => i.ToShoppingListItem(string.Empty)).ToList()
                        };
                        dal.AddShoppingLists(new IShoppingList[] { list });
                    };
                }
                else
                {
                    worker.DoWork += delegate(object s, DoWorkEventArgs dwe)
                    {
                        // Add the items to the existing shopping list
                        SqLiteDal dal = new SqLiteDal();

                        // Every ingredient of every selected meal's recipe, scaled to the meal's
                        // servings, becomes an item tied to the chosen list ID. Two meals that
                        // share an ingredient therefore add it twice.
                        IEnumerable<IShoppingListItem> items = from ing in (from m in meals from ing in m.ScaledRecipe.Ingredients select ing)
                                select ing.ToShoppingListItem(args.ShoppingListID);
                        dal.AddShoppingListItems(items);
                    };
                }

                worker.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs rwe)
                {
                    SetStatus(null);
                    calendar.IsEnabled = true;
                    treMealTimes.IsEnabled = true;
                    if (rwe.Error != null)
                    {
                        DialogBox.ShowAlert(this, rwe.Error, I18nUtils.GetString("Errors", "ErrorLoadingMeals"));
                    }
                    // The shopping lists are reloaded afterwards, even after an error, so the
                    // context menu can offer a newly created list.
                    CommandManager.InvalidateRequerySuggested();

                    // refresh the lists
                    this.LoadShoppingLists();
                };
                SetStatus(I18nUtils.GetString("Strings", "Loading"));
                calendar.IsEnabled = false;
                treMealTimes.IsEnabled = false;
                worker.RunWorkerAsync();
            }
        }
        #endregion Shopping Lists Commands

        #region Search

        /// <summary>
        /// Opens the modeless search window. Each search it raises sets a filter on the recipe
        /// view, and closing the window clears the filter so that all recipes show again.
        /// </summary>
        private void Search(object sender, ExecutedRoutedEventArgs e)
        {
            WinSearch win = new WinSearch();
            win.Owner = this;
            win.Closed += delegate(object s, EventArgs fce)
            {
                DataGridCollectionView rview = this.dgRecipes.ItemsSource as DataGridCollectionView;
                // The view is fetched when the window closes, so the filter is cleared on
                // whichever view LoadRecipes last installed.
                rview.Filter = null;
            };
            // Subscribes the SearchEventArgs overload below; the two Search methods differ only in
            // their signatures.
            win.Search += new SearchDelegate(Search);
            win.Show();
        }

        /// <summary>
        /// Replaces the recipe view's filter with one built from the search. A recipe must pass the
        /// name condition and the minimum rating. It must then either fall inside the
        /// ingredient-match range or, when no ingredients were given and a category list is
        /// supplied, share a category with that list.
        /// </summary>
        private void Search(object sender, SearchEventArgs e)
        {
            RecipeSearchEventArgs args = e as RecipeSearchEventArgs;
            if (args == null) return;

            DataGridCollectionView rview = this.dgRecipes.ItemsSource as DataGridCollectionView;

            int index = dgRecipes.SelectedIndex;

            rview.Filter = delegate(object obj)
            {
                ObservableRecipe myRecipe = obj as ObservableRecipe;
                // An empty name skips name matching. StartsWith and EndsWith ignore case under the
                // invariant culture, and Contains compares lower-invariant copies. For example,
                // "chick" matches "Roast Chicken" only with Contains.
                if (e.Name.Length > 0)
                {
                    switch (e.NameFilterType)
                    {
                        case SearchEventArgs.FilterType.StartsWith:
                            if (!myRecipe.Name.StartsWith(e.Name, StringComparison.InvariantCultureIgnoreCase))
                                return false;
                            break;
                        case SearchEventArgs.FilterType.EndsWith:
                            if (!myRecipe.Name.EndsWith(e.Name, StringComparison.InvariantCultureIgnoreCase))
                                return false;
                            break;
                        case SearchEventArgs.FilterType.Contains:
                            if (!myRecipe.Name.ToLowerInvariant().Contains(e.Name.ToLowerInvariant()))
                                return false;
                            break;
                    }
                }

                // The rating is a minimum: a recipe rated 3 fails a search for 4.
                if (myRecipe.Rating < e.Rating) return false;

                if (args.Ingredients.Count > 0)
                {
                    int numMatches = 0;
                    foreach (string ingredient in args.Ingredients)
                    {
                        if (myRecipe.HasIngredient(ingredient))
                        {
                            numMatches++;
                        }
                    }

                    // The number of searched ingredients the recipe has must lie in the inclusive
                    // range. For example, with three ingredients searched, a minimum of 2 and a
                    // maximum of 3, a recipe with two of them passes and one with a single match
                    // fails. Returning here means categories are not checked once ingredients were
                    // given.
                    return numMatches >= args.MinIngredients && numMatches <= args.MaxIngredients;
                }
                else
                {
                    // A non-null category list requires at least one matching CategoryID, so an
                    // empty list excludes every recipe.
                    if (e.Categories != null)
                    {
                        foreach (IRecipeCategory cat in myRecipe.Categories)
                        {
                            if (e.Categories.Contains(cat.CategoryID)) return true;
                        }
                        return false;
                    }
                }

                return true;
            };

            // Restores the previous row position after filtering, using the count of the
            // unfiltered recipes as the bound.
            if (this.recipes.Count > index)
                dgRecipes.SelectedIndex = index;
            else
                dgRecipes.SelectedIndex = 0;
        }

        #endregion Search

        #region Help

        private void ShowHelp(object sender, ExecutedRoutedEventArgs e)
        {
            WPFUtils.OpenHelp("Meal.Planner.html");
        }

        #endregion Help

        #region Menu Commands

        private void IsSingleDateSelected(object sender, CanExecuteRoutedEventArgs e)
        {
            // CopyToDate is enabled only while exactly one calendar date is selected.
            e.CanExecute = IsLoaded && calendar.SelectedDates.Count == 1;
        }

        /// <summary>
        /// Copies every meal of one day to another date chosen in WinCopyToDay. The source date
        /// comes from a parseable command parameter, or else from the calendar selection; with
        /// neither it returns. Each copy keeps its meal time and its time of day, and its date
        /// moves by the target-minus-source span, so a 3-day gap moves a meal on the 10th to the
        /// 13th.
        /// </summary>
        private void CopyToDate(object sender, ExecutedRoutedEventArgs e)
        {
            DateTime sourceDate;
            if (!DateTime.TryParse((e.Parameter ?? string.Empty).ToString(), out sourceDate))
            {
                // no matching param, use current date
                if (this.calendar.SelectedDate.HasValue)
                {
                    sourceDate = this.calendar.SelectedDate.Value;
                }
                else
                {
                    // no current date
                    return;
                }
            }

            WinCopyToDay win = new WinCopyToDay(sourceDate);
            win.Owner = this;

            if (win.ShowDialog() != true)
            {
                return;
            }

            // Both dates are read back from the dialog after it closes, so the source can differ
            // from the one passed in.
            sourceDate = win.SourceDate.Value;
            DateTime targetDate = win.TargetDate.Value;
            TimeSpan difference = targetDate - sourceDate;

            WaitForWorker();
            worker = new BackgroundWorker();
            worker.DoWork += delegate
            {
                SqLiteDal dal = new SqLiteDal();
                IEnumerable<IPlannedMeal> meals = dal.GetPlannedMeals(sourceDate);
                foreach (IPlannedMeal meal in meals)
                {
                    // A new MealID makes each copy a separate meal rather than an update of the
                    // original.
                    meal.MealID = Galrador.Utils.GenID(true);
                    meal.Date = meal.Date.Add(difference);
                }

                // The fetched meal objects themselves, with their new IDs and dates, are inserted
                // as the copies.
                dal.AddPlannedMeals(meals);
            };
            worker.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs rwe)
            {
                if (rwe.Error != null)
                {
                    DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ErrorDeletingFmt", rwe.Error.Message),
                        I18nUtils.GetString("Errors", "Error"));
                }
                // The refresh runs whether or not the copy failed.
                NavigationCommands.Refresh.Execute(null, this);
                CommandManager.InvalidateRequerySuggested();
            };
            worker.RunWorkerAsync();
        }

        #endregion Menu Commands

        private void dgCell_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
