/*
 * Builds a printable preview of planned meals and sends it to a printer. A change to the view
 * type, the start date, either date picker or the recipe checkbox calls UpdateView. UpdateView
 * reads the database on a BackgroundWorker and groups the meals by date and then by meal time. It
 * then hands the resulting dictionary to FlowDocumentPrinter on the UI thread. The generated
 * FlowDocument is shown in the reader, and the Print command lays out that same document on the
 * chosen printer's page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using Galrador.UI;
using System.Windows.Input;
using PelteDex.Shared;
using System.Windows.Controls;
using Galrador;
using System.Linq;
using PelteDex.DAL;
using Galrador.WPF;

namespace PelteDex
{
    public partial class WinMealsPrintPreview
    {        
        #region Properties
        /// <summary>
        /// Shares the CurrentViewChanged callback, so changing the start date reloads the preview
        /// just as changing the view does.
        /// </summary>
        public static readonly DependencyProperty StartDateProperty = DependencyProperty.Register(
            "StartDate", typeof(DateTime), typeof(WinMealsPrintPreview), 
            new PropertyMetadata(DateTime.Now, CurrentViewChanged));

        public DateTime StartDate
        {
            get { return (DateTime)GetValue(StartDateProperty); }
            set { SetValue(StartDateProperty, value); }
        }

        /// <summary>
        /// Has no change callback; the preview refreshes on an end date change only through the
        /// date picker's SelectedDateChanged handler in the XAML.
        /// </summary>
        public static readonly DependencyProperty EndDateProperty = DependencyProperty.Register(
            "EndDate", typeof(DateTime), typeof(WinMealsPrintPreview),
            new PropertyMetadata(DateTime.Now));

        public DateTime EndDate
        {
            get { return (DateTime)GetValue(EndDateProperty); }
            set { SetValue(EndDateProperty, value); }
        }

        public static readonly DependencyProperty CurrentViewProperty = DependencyProperty.Register(
            "CurrentView", typeof(ViewType), typeof(WinMealsPrintPreview),
            new PropertyMetadata(ViewType.Day, CurrentViewChanged));
        
        public ViewType CurrentView
        {
            get { return (ViewType)GetValue(CurrentViewProperty); }
            set { SetValue(CurrentViewProperty, value); }
        }

        /// <summary>
        /// Runs for both StartDate and CurrentView changes; the name of the property that changed
        /// is ignored and the whole view is rebuilt.
        /// </summary>
        private static void CurrentViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WinMealsPrintPreview pp = d as WinMealsPrintPreview;
            pp.UpdateView();
        }
        #endregion

        #region Fields
        private BackgroundWorker _worker;
        #endregion

        public WinMealsPrintPreview()
        {
            this.InitializeComponent();

            // The list box shows each Value and writes the selected Key back to CurrentView, so
            // only List and Day can be picked from the window itself.
            Dictionary<ViewType, string> dict = new Dictionary<ViewType, string>
            {
                { ViewType.List, I18nUtils.GetString("Strings","List") },
                { ViewType.Day, I18nUtils.GetString("Strings","Day") }
            };

            lstCurrentView.ItemsSource = dict;
        }

        /// <summary>
        /// These setters fire the change callbacks before the window is loaded, so UpdateView
        /// returns early and the first render happens on the Loaded event.
        /// </summary>
        public WinMealsPrintPreview(ViewType currentView, DateTime startDate, DateTime endDate)
            : this()
        {
            this.CurrentView = currentView;
            this.StartDate = startDate;
            this.EndDate = endDate;
        }

        #region Events
        private void UpdateView(object sender, RoutedEventArgs e)
        {
            UpdateView();
        }

        private void CloseWindow(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Starts a fresh worker on each call, and each worker's completion handler renders only
        /// that worker's result.
        /// </summary>
        private void UpdateView()
        {
            // Skips work before Loaded, when the constructor's property setters trigger callbacks;
            // Loaded itself calls back here once.
            if (!this.IsLoaded) { return; }

            WPFUtils.WaitForWorker(_worker);
            _worker = new BackgroundWorker();

            // Copied into locals because the DoWork delegates run on a background thread, where
            // reading a dependency property throws.
            DateTime start = StartDate, end = EndDate;
            endDate.IsEnabled = true;

            switch (CurrentView)
            {
                case ViewType.List:
                    _worker.DoWork += delegate(object s, DoWorkEventArgs dwe)
                    {
                        SqLiteDal dal = new SqLiteDal();
                        var meals1 = dal.GetPlannedMeals(start, end);

                        // Example: meals on the 3rd (Lunch, Dinner) and the 1st (Lunch) give keys
                        // 1st then 3rd. Each value is a deferred query, so enumerating it again
                        // regroups the meals and creates new PlannedMealGroup objects.
                        var meals2 = meals1.GroupBy(m => m.Date)
                            .OrderBy(m => m.Key)
                            .ToDictionary(day => day.Key,
                                time => time.GroupBy(t => t.MealTime).Select(t =>
                                    new PlannedMealGroup(t.Key)
                                    { Meals = t.ToList() }));

                        dwe.Result = meals2;
                    };
                    break;
                case ViewType.Day:
                    // disable end date, since it's only one day
                    if (this.IsLoaded) { endDate.IsEnabled = false; }

                    _worker.DoWork += delegate(object s, DoWorkEventArgs dwe)
                    {

                        // Drops the time of day so the range query and the TryGetValue below use
                        // the midnight key; a start of 14:30 on the 5th becomes 00:00 on the 5th.
                        DateTime day = new DateTime(start.Year, start.Month, start.Day);
                        SqLiteDal dal = new SqLiteDal();
                        var meals1 = dal.GetPlannedMeals(day, day);

                        var meals2 = meals1.GroupBy(m => m.Date)
                            .ToDictionary(day2 => day2.Key,
                                time => time.GroupBy(t => t.MealTime)
                                    .Select(t => new PlannedMealGroup(t.Key)
                                        { Meals = t.ToList() }));

                        IEnumerable<PlannedMealGroup> mealsForDay;
                        Dictionary<Constants.MealTimes, PlannedMealGroup> mealsByTime;
                        
                        if (meals2.TryGetValue(day, out mealsForDay))
                        {
                            // Cannot hit a duplicate key, because GroupBy yields each MealTime
                            // once.
                            mealsByTime = mealsForDay.ToDictionary(k => k.MealTime, v => v);
                        }
                        else
                        {
                            mealsByTime = new Dictionary<Constants.MealTimes, PlannedMealGroup>();
                        }

                        var sortedMeals = mealsByTime.Values.ToList();
                        // Orders the groups with PlannedMealGroup's own comparison, which replaces
                        // the group order that came from the database.
                        sortedMeals.Sort();

                        // Adds or replaces the entry for the day, so the result dictionary is
                        // never empty, even on a day with no meals; the completion handler's
                        // First() depends on this.
                        meals2[new DateTime(day.Year, day.Month, day.Day)] = sortedMeals;

                        dwe.Result = meals2;
                    };
                    break;
                case ViewType.Week:
                    break;
                case ViewType.Month:
                    break;
            }
            // Raised on the UI thread, because the worker is started from the UI thread, so the
            // controls can be touched here.
            _worker.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs rwe)
            {
                if (rwe.Error != null)
                {
                    DialogBox.ShowAlert(this, rwe.Error, I18nUtils.GetString("Errors", "ErrorLoadingMeals"));
                }
                else if (rwe.Result != null)
                {            
                    // IsChecked is nullable; an indeterminate state counts as unchecked.
                    bool includeRecipes = chkIncludeRecipes.IsChecked != null &&
                        chkIncludeRecipes.IsChecked.Value;
                    // Both DoWork branches build a Dictionary<DateTime,
                    // IEnumerable<PlannedMealGroup>>, so this cast matches their results.
                    var meals = rwe.Result as Dictionary<DateTime, IEnumerable<PlannedMealGroup>>;

                    FlowDocument doc = null;

                    switch (CurrentView)
                    {
                        case ViewType.List:
                            doc = FlowDocumentPrinter.GenerateMealList(meals, includeRecipes);
                            break;
                        case ViewType.Day:
                            // there should only be one
                            var kvp = meals.First();

                            doc = FlowDocumentPrinter.GenerateMealDayView(kvp.Key, kvp.Value, includeRecipes);
                            break;
                        case ViewType.Week:
                            break;
                        case ViewType.Month:
                            break;
                    }

                    // Replacing the document drops the previous preview entirely; nothing is
                    // merged.
                    this.reader.Document = doc;
                }
                
                this.lstCurrentView.IsEnabled = true;       // disabled before
                // Makes WPF re-query command availability now that the document has changed.
                CommandManager.InvalidateRequerySuggested();
            };

            // Keeps the view type from changing while a load is running; the completion handler
            // above turns the list back on.
            lstCurrentView.IsEnabled = false;
            _worker.RunWorkerAsync();
        }

        private void Print(object sender, ExecutedRoutedEventArgs e)
        {
            // FlowDocument implements IDocumentPaginatorSource, so the document on screen is the
            // one that is printed.
            IDocumentPaginatorSource idpSource = reader.Document;
            
            try
            {
                PrintDialog printDialog = new PrintDialog();
                if (printDialog.ShowDialog() == true)
                {
                    var queue = printDialog.PrintQueue;
                    int margin = 5;
                    // Trims 5 units from each edge: a printable area 816 wide and 1056 high gives
                    // a page of 806 by 1046.
                    Size pageSize = 
                        new Size(printDialog.PrintableAreaWidth - margin * 2,
                                    printDialog.PrintableAreaHeight - margin * 2);

                    // Setting PageSize makes the FlowDocument lay out its pages again at the
                    // printer's size before printing.
                    idpSource.DocumentPaginator.PageSize = pageSize;

                    printDialog.PrintDocument(idpSource.DocumentPaginator, "Planned Meals");
                }
            }
            catch (Exception ex)
            {
                // Any failure while opening the dialog or printing is shown as a message instead
                // of propagating.
                DialogBox.ShowAlert(this, ex.Message, I18nUtils.GetString("Errors","Error"));
            }
        }
        #endregion
    }
}
