/*
 * Drives the add/edit recipe dialog. It wraps the incoming recipe in an ObservableRecipe and fills
 * the form from it, then on Loaded fetches categories, measurements, ingredient names and all
 * pairings from SQLite on a background worker before binding them. Ingredient sections appear in
 * an outer grid whose row details host a child ingredient grid. Each child grid edits a copied
 * collection that is written back into its section when rows are added, when the details collapse
 * and when ingredients are reordered. Categories, pairings and snapshots are edited against
 * working collections and copied into the recipe as they change, while deletions of snapshot files
 * wait in a queue. Save runs ValidateRecipe, which copies sections back, drops blank ingredients
 * and computes prep time, then starts the queued deletions and closes the dialog with a true
 * result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.Windows.Documents;
using System.IO;
using Galrador;
using Galrador.UI;
using Galrador.WPF;
using PelteDex.Shared;
using PelteDex.DAL;
using PelteDex.Core;
using Microsoft.Win32;
using System.Windows.Threading;

namespace PelteDex
{
    /// <summary>
    /// Interaction logic for WinAddRecipe.xaml
    /// </summary>
    public partial class WinAddRecipe : Window
    {
        /// <summary>
        /// The tabs of tbcTabs, in their order.
        /// </summary>
        public enum Tabs { RecipeDetails, Ingredients, Directions, Snapshots, Icon, Pairings }

        #region properties

        /// <summary>
        /// Controls which available pairings the filter lets through: all, beverages only or food
        /// only; defaults to All. No change callback is registered, so a new value takes effect
        /// only on the next RefreshAvailablePairings.
        /// </summary>
        public static readonly DependencyProperty AvailablePairingsDisplayModeProperty =
            DependencyProperty.Register("AvailablePairingDisplayMode", typeof(Shared.AvailablePairingsDisplayMode),
            typeof(WinAddRecipe), new UIPropertyMetadata(Shared.AvailablePairingsDisplayMode.All));

        public Shared.AvailablePairingsDisplayMode AvailablePairingDisplayMode
        {
            get { return (Shared.AvailablePairingsDisplayMode)GetValue(AvailablePairingsDisplayModeProperty); }
            set { SetValue(AvailablePairingsDisplayModeProperty, value); }
        }

        /// <summary>
        /// Backing store for the recipe being edited. The registered default is a single
        /// ObservableRecipe instance; every constructor replaces it, which runs recipe_Changed.
        /// </summary>
        public static readonly DependencyProperty RecipeProperty =
            DependencyProperty.Register("Recipe", typeof(ObservableRecipe),
            typeof(WinAddRecipe),
                new PropertyMetadata(new ObservableRecipe(), recipe_Changed));

        /// <summary>
        /// Runs whenever Recipe is assigned: it pushes the stored prep time into the three time
        /// boxes and starts a background load of this recipe's pairings. The constructor sets
        /// Recipe after InitializeComponent, so the text boxes already exist when this runs.
        /// </summary>
        private static void recipe_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WinAddRecipe dlg = d as WinAddRecipe;

            IRecipe newRecipe = e.NewValue as IRecipe;
            // A null or non-IRecipe value leaves the form untouched and loads no pairings.
            if (newRecipe == null)
            {
                return;
            }

            //prep time
            TimeSpan ts = TimeSpan.FromSeconds(newRecipe.PrepTime);

            // PrepTime is held in seconds and split into its parts, e.g. 5400 becomes 1, 30 and 0;
            // ValidateRecipe later rebuilds the seconds from these same boxes.
            dlg.txtHours.Text = ((int)ts.TotalHours).ToString();
            dlg.txtMinutes.Text = ts.Minutes.ToString();
            dlg.txtSeconds.Text = ts.Seconds.ToString();

            BackgroundWorker worker = new BackgroundWorker();

            worker.DoWork += new DoWorkEventHandler(
                delegate(object s, DoWorkEventArgs dwe)
                {
                    // A new data-access object is created on the worker thread, and the lookup
                    // asks for the pairings of this recipe's ID, stored with the Recipe type.
                    SqLiteDal dal = new SqLiteDal();

                    //pairings
                    dwe.Result = dal.GetPairingsForItem(newRecipe.ID, PairingTypes.Recipe);                    
                }
            );

            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
                delegate(object s, RunWorkerCompletedEventArgs rwe)
                {
                    // The completion handler runs back on the UI thread, so it can replace the
                    // bound Pairings collection directly.
                    if (rwe.Error == null)
                    {
                        List<IDbPairing> pairings = rwe.Result as List<IDbPairing>;
                        // The Current list holds the loaded objects; the recipe already holds its
                        // own copies of them.
                        dlg.Pairings = new ObservableCollection<IDbPairing>(pairings);
                    }
                    else
                    {
                        // A failed load is reported and leaves Pairings at whatever collection it
                        // held before.
                        DialogBox.ShowAlert(dlg, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
                    }
                }
            );

            worker.RunWorkerAsync();
        }

        public ObservableRecipe Recipe
        {
            get { return (ObservableRecipe)GetValue(RecipeProperty); }
            set { SetValue(RecipeProperty, value); }
        }

        /// <summary>
        /// Pairings shown on the Current tab. Until the background load finishes this is the
        /// window's own empty collection; AddPairing and RemovePairing keep it in step with
        /// Recipe.Pairings.
        /// </summary>
        public static readonly DependencyProperty PairingsProperty =
            DependencyProperty.Register("Pairings", typeof(ObservableCollection<IDbPairing>),
            typeof(WinAddRecipe), new UIPropertyMetadata(new ObservableCollection<IDbPairing>()));

        public ObservableCollection<IDbPairing> Pairings
        {
            get { return GetValue(PairingsProperty) as ObservableCollection<IDbPairing>; }
            set { SetValue(PairingsProperty, value); }
        }

        /// <summary>
        /// Measurement suggestions for the editable Measurement combo boxes, held on the
        /// CollectionBinder that the measurementProvider resource creates. The editing templates
        /// bind to its Collection path, so replacing the collection here reaches every open editor.
        /// </summary>
        public ObservableCollection<string> Measurements
        {
            get
            {
                ObjectDataProvider provider = FindResource("measurementProvider") as ObjectDataProvider;
                return (provider.ObjectInstance as CollectionBinder).Collection;
            }

            set
            {
                ObjectDataProvider provider = FindResource("measurementProvider") as ObjectDataProvider;
                (provider.ObjectInstance as CollectionBinder).Collection = value;
            }
        }

        /// <summary>
        /// Ingredient-name suggestions for the Ingredient combo boxes, stored the same way as
        /// Measurements; AddCachedIngredient appends names typed into new rows.
        /// </summary>
        public ObservableCollection<string> Ingredients
        {
            get
            {
                ObjectDataProvider provider = FindResource("ingredientsProvider") as ObjectDataProvider;
                return (provider.ObjectInstance as CollectionBinder).Collection;
            }

            set
            {
                ObjectDataProvider provider = FindResource("ingredientsProvider") as ObjectDataProvider;
                (provider.ObjectInstance as CollectionBinder).Collection = value;
            }
        }

        /// <summary>
        /// Every known category keyed by name, each carrying an IsSelected flag bound two-way to
        /// its list item. It stays null until the Loaded worker completes.
        /// </summary>
        private Galrador.WPF.ObservableDictionary<string, ObservableAssignedRecipeCategory> availableCategories;

        /// <summary>
        /// View source behind the Available pairings list; Window_Loaded sets its Source and
        /// attaches AvailablePairingItems_Filter.
        /// </summary>
        protected CollectionViewSource AvailablePairingsSource
        {
            get
            {
                CollectionViewSource source = Resources["AvailablePairingItems"] as CollectionViewSource;
                return source;
            }
        }

        /// <summary>
        /// Snapshots removed in this session whose stored files are deleted only once Save
        /// succeeds; closing without saving leaves them in place.
        /// </summary>
        private List<ISnapshot> snapshotsPendingDeletion;        

        /// <summary>
        /// Resource-backed view source for the outer section grid; its Source is the RecipeSections
        /// collection.
        /// </summary>
        protected CollectionViewSource RecipeSectionsSource
        {
            get
            {
                CollectionViewSource source = Resources["recipeSectionsSource"] as CollectionViewSource;
                return source;
            }
        }

        /// <summary>
        /// Working list of sections bound to dgSections. It is separate from Recipe.Sections:
        /// additions and deletions land here, and ValidateRecipe copies this list back into the
        /// recipe at save.
        /// </summary>
        protected ObservableCollection<ObservableRecipeSection> RecipeSections
        {
            get 
            {
                return this.RecipeSectionsSource.Source as ObservableCollection<ObservableRecipeSection>; 
            }

            set 
            {
                this.RecipeSectionsSource.Source = value;
            }
        }

        #endregion

        #region constructors

        /// <summary>
        /// Opens the dialog on the Recipe Details tab.
        /// </summary>
        public WinAddRecipe(IRecipe recipe) : this(recipe, false) { }

        /// <summary>
        /// Queues snapshot files supplied by the caller. The work waits for Loaded so the snapshot
        /// boxes and command bindings are live, and each path is placed in the path box and pushed
        /// through the AddSnapshot command, the same route the user takes.
        /// </summary>
        public WinAddRecipe(IRecipe recipe, IEnumerable<string> snapshotsToAdd)
            : this(recipe, false)
        {
            this.Loaded += delegate(object s, RoutedEventArgs e)
            {
                //automatically queue up any snapshots supplied
                foreach (string snapshot in snapshotsToAdd)
                {
                    txtSnapshotPath.Text = snapshot;
                    PelteDexCommands.AddSnapshot.Execute(null, this);
                }

                // A non-empty name marks an existing recipe, so the user goes straight to the
                // Snapshots tab; a blank new recipe keeps the details tab first.
                if (recipe.Name.Length > 0)
                {
                    tbcTabs.SelectedItem = tabSnapshots;
                }
            };
        }

        /// <summary>
        /// Adds caller-supplied ingredient sections on Loaded, both to the recipe and to the
        /// displayed section list, wrapping plain sections in ObservableRecipeSection.
        /// </summary>
        public WinAddRecipe(IRecipe recipe, IEnumerable<IRecipeSection> sectionsToAdd)
            : this(recipe, false)
        {
            this.Loaded += delegate(object s, RoutedEventArgs e)
            {
                //automatically queue up any sections supplied
                foreach (IRecipeSection section in sectionsToAdd)
                {
                    recipe.Sections.Add(section);
                    this.RecipeSections.Add(section as ObservableRecipeSection ?? new ObservableRecipeSection(section));
                }

                if (recipe.Name.Length > 0)
                {
                    tbcTabs.SelectedItem = tabIngredients;
                }
            };
        }

        /// <summary>
        /// Opens an existing recipe on a requested tab; ParentTab indexes tbcTabs and ChildTab
        /// indexes the nested pairing tabs.
        /// </summary>
        public WinAddRecipe(EditRecipeEventArgs args) : this(args.Recipe, false)
        {
            if (args.ParentTab.HasValue)
            {
                this.tbcTabs.SelectedIndex = args.ParentTab.Value;

                switch (args.ParentTab)
                {
                    // Index 5 is the sixth top-level tab, Pairings, the only one with nested tabs;
                    // a ChildTab of 0 shows Current and 1 shows Available.
                    case 5:
                        if (args.ChildTab.HasValue)
                        {
                            tbcPairings.SelectedIndex = args.ChildTab.Value;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Standard constructor
        /// </summary>
        public WinAddRecipe(IRecipe recipe, bool focusSnapshots)
        {
            Pairings = new ObservableCollection<IDbPairing>();
            // InitializeComponent must run first, because assigning Recipe below triggers
            // recipe_Changed, which writes into the prep-time text boxes.
            InitializeComponent();

            // Fixed choices for the preheat unit combo box, whose SelectedItem is bound to
            // Recipe.TemperatureType.
            cboTemperatureType.ItemsSource = new TemperatureTypes[] { TemperatureTypes.Auto, TemperatureTypes.Fahrenheit, TemperatureTypes.Celcius };

            // An ObservableRecipe passed in is edited in place; any other IRecipe is wrapped in a
            // new ObservableRecipe.
            this.Recipe = recipe as ObservableRecipe ?? new ObservableRecipe(recipe);

            if (recipe.Name.Length > 0)
            {
                this.Title = I18nUtils.GetString("Strings", "EditRecipe");
            }

            // Routes paste events inside the window to Window_Pasted so that pasted files become
            // snapshots.
            DataObject.AddPastingHandler(this, Window_Pasted);

            this.snapshotsPendingDeletion = new List<ISnapshot>();

            if (focusSnapshots)
            {
                tbcTabs.SelectedItem = tabSnapshots;
            }
        }

        #endregion

        #region window

        /// <summary>
        /// Starts one background worker that reads categories, measurements, ingredient names and
        /// all pairings, and binds them when it completes; meanwhile the icon list is filled
        /// synchronously.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //load cats from db, custom icons from app dir
            BackgroundWorker worker = new BackgroundWorker();

            worker.DoWork += new DoWorkEventHandler(
                delegate(object s, DoWorkEventArgs dwe)
                {
                    SqLiteDal dal = new SqLiteDal();

                    //measurements
                    List<string> measurements = dal.GetMeasurements();

                    //cats
                    List<IRecipeCategory> cats = dal.GetCategories();

                    //ingredients
                    List<string> ingredients = dal.GetIngredients();

                    //pairings
                    List<IDbPairing> pairings = dal.GetPairings();

                    // The array order is fixed: the completion handler reads categories at 0,
                    // measurements at 1, ingredients at 2 and pairings at 3.
                    dwe.Result = new object[] { cats, measurements, ingredients, pairings };
                }
            );

            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
                delegate(object s, RunWorkerCompletedEventArgs rwe)
                {
                    // A failed worker, a result of the wrong type or an array of the wrong length
                    // all skip the bindings and fall to the error branch.
                    object[] results = rwe.Error == null ? rwe.Result as object[] : null;

                    if (results != null && results.Length == 4)
                    {
                        List<IRecipeCategory> cats = results[0] as List<IRecipeCategory>;

                        //add the cats as assigned cats, but mark selected where necessary
                        availableCategories = new ObservableDictionary<string, ObservableAssignedRecipeCategory>(
                            cats.ToDictionary(c => c.Name, c =>
                            {
                                // Each category becomes an assigned-category wrapper whose
                                // IsSelected starts true when the recipe already lists a category
                                // with the same CategoryID. ToDictionary throws if two categories
                                // share a name.
                                ObservableAssignedRecipeCategory assignedCat = new ObservableAssignedRecipeCategory(c);
                                assignedCat.IsSelected = Recipe.Categories.Any(recipeCat =>
                                    recipeCat.CategoryID.Equals(assignedCat.CategoryID));
                                return assignedCat;
                            }));

                        //rebind cats with updated selected states
                        Binding binding = new Binding() { Source = availableCategories.Values, Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
                        // Binding to the dictionary's Values shows every category in the list,
                        // with selection driven by each item's IsSelected through the item
                        // container style.
                        lstCategories.SetBinding(ItemsControl.ItemsSourceProperty, binding);

                        // A second pass marks selection by category name, which also covers recipe
                        // categories that match by name rather than by ID.
                        UpdateCategoriesFromRecipe();

                        //populate measurements
                        ObjectDataProvider measProvider = FindResource("measurementProvider") as ObjectDataProvider;
                        ObservableCollection<string> measurements = new ObservableCollection<string>(results[1] as List<string>);
                        CollectionBinder collectBinder = measProvider.ObjectInstance as CollectionBinder;
                        // Replacing the binder's collection updates every measurement combo box
                        // bound to its Collection path.
                        collectBinder.Collection = measurements;

                        //populate ingredients
                        ObjectDataProvider ingProvider = FindResource("ingredientsProvider") as ObjectDataProvider;
                        ObservableCollection<string> ingredients = new ObservableCollection<string>(results[2] as List<string>);
                        CollectionBinder ingBinder = ingProvider.ObjectInstance as CollectionBinder;
                        ingBinder.Collection = ingredients;

                        //populate available pairings
                        ObservableCollection<IDbPairing> allPairings = new ObservableCollection<IDbPairing>(results[3] as List<IDbPairing>);
                        CollectionViewSource source = FindResource("AvailablePairingItems") as CollectionViewSource;
                        // The source is set before the filter is attached; from then on
                        // AvailablePairingItems_Filter decides visibility on every refresh.
                        source.Source = allPairings;
                        source.Filter += new FilterEventHandler(AvailablePairingItems_Filter);

                        //recipe sections
                        RecipeSections = new ObservableCollection<ObservableRecipeSection>(Recipe.Sections.Select(sect => new ObservableRecipeSection(sect)));

                        // After the sections are bound, the blank template for the child grids'
                        // placeholder row is cached, and its absence is treated as fatal.
                        _newRowControlTemplate = FindResource("NewIngredientRow") as ControlTemplate;

                        if (_newRowControlTemplate == null)
                            throw new NullReferenceException("Unable to find NewIngredientRow from the resources.");
                    }
                    else
                    {
                        DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
                    }
                }
            );

            worker.RunWorkerAsync();

            //common icons from the built-in list; additional icons from app/icons directory
            List<string> icons = new List<string>(Constants.Icons);
            try
            {
                // Custom icons are looked up by the business layer at size 32; if that fails the
                // error is reported, but the built-in icons are still offered.
                IEnumerable<string> customIcons = PelteDexBLL.GetCustomIconNames(32);
                icons.AddRange(customIcons);
            }
            catch (Exception ex)
            {
                DialogBox.ShowAlert(this, ex.Message, I18nUtils.GetString("Errors", "Error"));
            }

            lstIcon.ItemsSource = icons;
        }

        //handles anything that takes focus on this window
        protected void txt_GotFocus(object sender, EventArgs e)
        {
            // Shared by the prep-time boxes and the child grids' editing text boxes: focusing a
            // box selects all its text, so typing replaces the old value.
            TextBox txt = sender as TextBox;

            if (txt != null)
            {
                txt.Focus();
                txt.SelectAll();
            }
        }

        //for textboxes on datagrid rows
        protected void txt_LostFocus(object sender, EventArgs e)
        {
            // When an editing text box in an ingredient row loses focus, the whole row is
            // committed so the edit is not left pending in the grid.
            TextBox txt = sender as TextBox;
            DataGrid dg = txt.FindVisualParent<DataGrid>();
            if (dg != null)
            {
                dg.CommitEdit(DataGridEditingUnit.Row, true);
            }
        }

        private void CanAlwaysExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Activates the parameter-specified tab and focuses on a default element
        /// </summary>        
        private void JumpToTab(object sender, ExecutedRoutedEventArgs e)
        {
            // The tab index comes from the command parameter, e.g. "2" selects Directions; a
            // missing or non-numeric parameter leaves the tabs unchanged.
            int tabIndex = 0;

            //param is required, b/c we don't want to stop keypressed for pairing handling            
            if (e.Parameter == null || !int.TryParse(e.Parameter.ToString(), out tabIndex))
            {
                return;
            }

            tbcTabs.SelectedIndex = tabIndex;

            //place focus on the txt field that is most likely to be edited in this page

            TextBoxBase defaultElement = null;

            // Only Recipe Details and Directions have a default field; on other tabs focus stays
            // where it is.
            if (tabIndex == tbcTabs.Items.IndexOf(tabRecipeDetails))
            {
                defaultElement = txtName;
            }
            else if (tabIndex == tbcTabs.Items.IndexOf(tabDirections))
            {
                defaultElement = txtDirections;
            }

            if (defaultElement != null)
            {
                if (defaultElement.IsVisible)
                {
                    defaultElement.Focus();
                }
                else //defer
                {
                    // A freshly selected tab's content may not be visible yet, so focus waits for
                    // the first IsVisibleChanged, and the handler removes itself after firing
                    // once.
                    DependencyPropertyChangedEventHandler deferredFocus = null;
                    deferredFocus = delegate
                    {
                        defaultElement.Focus();
                        defaultElement.IsVisibleChanged -= deferredFocus;
                    };

                    defaultElement.IsVisibleChanged += deferredFocus;
                }
            }
        }

        private void ShowAvailablePairings(object sender, ExecutedRoutedEventArgs e)
        {
            int tabIndex = 0;

            // The parameter selects the nested pairing tab: 0 for Current, 1 for Available.
            if (e.Parameter != null && int.TryParse(e.Parameter.ToString(), out tabIndex))
            {
                tbcPairings.SelectedIndex = tabIndex;
            }
        }

        /// <summary>
        /// Shows a dialog for a bigger size text editor
        /// </summary>        
        private void ShowFullEditor(object sender, ExecutedRoutedEventArgs e)
        {
            //figure out what's been clicked on
            TextBox txt = e.OriginalSource as TextBox;
            // The editor opens only when the command came from a text box. The text is edited in
            // WinFullEditor and written back only when that dialog returns true.
            if (txt == null)
            {
                return;
            }

            WinFullEditor edit = new WinFullEditor(I18nUtils.GetString("Strings", "Editor"), txt.Text);
            edit.Owner = this;
            edit.ShowDialog();

            if (edit.DialogResult == true)
            {
                txt.Text = edit.Text;
            }
        }

        /// <summary>
        /// Determines if the selected tab supports add operations
        /// </summary>        
        private void CanAddInContext(object sender, CanExecuteRoutedEventArgs e)
        {
            // Only the Ingredients and Pairings tabs can enable New, and on any other tab
            // CanExecute keeps its default of false. On Pairings, New also needs an item selected
            // in the Available list.
            switch (tbcTabs.SelectedIndex)
            {
                case (byte)Tabs.Ingredients: 
                    e.CanExecute = true;
                    break;
                case (byte)Tabs.Pairings:
                    e.CanExecute = IsLoaded && lstPairingsAvailableItems.SelectedItem is IDbPairing;
                    break;
            }
        }

        private void AddInContext(object sender, ExecutedRoutedEventArgs e)
        {
            // New means a new ingredient row on the Ingredients tab and adding the selected
            // available pairing on the Pairings tab.
            switch (tbcTabs.SelectedIndex)
            {
                case (byte)Tabs.Ingredients:
                    AddIngredient(sender, e);
                    break;
                case (byte)Tabs.Pairings:
                    AddPairing(sender, e);
                    break;
            }
        }

        /// <summary>
        /// Determines if the selected tab supports delete operations
        /// </summary>        
        private void CanExecuteDeleteInContext(object sender, CanExecuteRoutedEventArgs e)
        {
            switch (tbcTabs.SelectedIndex)
            {
                case (byte)Tabs.Ingredients:
                    // Deleting an ingredient needs a selected section, an ingredient as the
                    // command parameter and a command origin inside a DataGrid.
                    if (IsLoaded && dgSections.SelectedItem != null)
                    {
                        IIngredient ingredientToDelete = e.Parameter as IIngredient;
                        DataGrid childDg = (e.OriginalSource as FrameworkElement).FindVisualParent<DataGrid>();

                        e.CanExecute = (childDg != null && ingredientToDelete != null);
                    }

                    break;

                case (byte)Tabs.Pairings:
                    // On the Pairings tab, a pairing must be selected in the Current list.
                    e.CanExecute = IsLoaded && lstPairings.SelectedItem is IDbPairing;

                    break;
            }
        }

        private void DeleteInContext(object sender, ExecutedRoutedEventArgs e)
        {
            switch (tbcTabs.SelectedIndex)
            {
                case (byte)Tabs.Ingredients:
                    // The ingredient to delete is taken from the child grid inside the selected
                    // section row, not from the command parameter.
                    IRecipeSection parentSect = dgSections.SelectedItem as IRecipeSection;
                    DataGridRow parentRow = dgSections.GetSelectedRow();
                    if (parentRow != null)
                    {
                        DataGrid childGrid = parentRow.GetVisualChild<DataGrid>();
                        if (childGrid != null)
                        {
                            // The child grid edits a copy of the section's ingredients (see
                            // BindIngredientsGrid). The grid's Delete command removes the row from
                            // that copy, so the section's own list is updated separately.
                            IIngredient ingredientToDelete = childGrid.SelectedItem as IIngredient;

                            //trigger deletion
                            ApplicationCommands.Delete.Execute(ingredientToDelete, childGrid);

                            //ingredient hasn't actually been commit, so delete it manually
                            parentSect.Ingredients.Remove(ingredientToDelete);
                        }
                    }
                    break;

                case (byte)Tabs.Pairings:
                    // RemovePairing reads the pairing from the command parameter, which the
                    // Current list's double-click supplies.
                    RemovePairing(sender, e);
                    break;
            }
        }

        //simple can execute handler that executes when the parameter is not null
        private void IsParameterNull(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enables the command once the window has loaded and a parameter is present, e.g. a
            // selected snapshot for the caption, delete and upload buttons.
            e.CanExecute = IsLoaded && e.Parameter != null;
        }

        private void IsWorkerBusy(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.IsLoaded && e.Parameter != null;
        }

        #endregion

        #region pairings

        /// <summary>
        /// Adds the selected available pairing to both the recipe and the Current list as the same
        /// object, then refreshes the filter so it drops out of the Available list.
        /// </summary>
        public void AddPairing(object sender, ExecutedRoutedEventArgs e)
        {
            IDbPairing pairing = lstPairingsAvailableItems.SelectedItem as IDbPairing;
            Recipe.Pairings.Add(pairing);
            Pairings.Add(pairing);
            RefreshAvailablePairings(this, null);
        }

        public void RemovePairing(object sender, ExecutedRoutedEventArgs e)
        {
            IDbPairing pairing = e.Parameter as IDbPairing;
            if (pairing == null)
            {
                return;
            }

            // Removal happens only after a Yes confirmation, and No is the default button. The
            // loaded pairings in the recipe are clones, which is why the loop below matches by
            // ItemID.
            if (DialogBox.Show(this, I18nUtils.GetString("Strings", "DeletePairingPrompt"), I18nUtils.GetString("Strings", "ConfirmDeletion"), DialogBoxType.YesNo, DialogBoxIcon.Question, DialogBoxButton.No) == DialogBoxButton.Yes)
            {
                Pairings.Remove(pairing);
                //due to deep clone in the recipe, need to compare pairing ids instead
                for (int i = 0; i < Recipe.Pairings.Count; i++)
                {
                    if (Recipe.Pairings[i].ItemID == pairing.ItemID)
                    {
                        Recipe.Pairings.RemoveAt(i);
                        // Only the first recipe pairing with that ItemID is removed.
                        break;
                    }
                }

                RefreshAvailablePairings(this, null);
            }
        }

        /// <summary>
        /// Refreshes the available pairings after each update.
        /// </summary>        
        private void RefreshAvailablePairings(object sender, ExecutedRoutedEventArgs e)
        {
            //refresh the bindings on pairing count and the list

            OnPropertyChanged("AvailablePairingItems");
            // Refresh runs AvailablePairingItems_Filter again over every pairing, so assignment
            // changes and the current search text take effect.
            this.AvailablePairingsSource.View.Refresh();
        }

        /// <summary>
        /// Performs quick search on Enter.
        /// </summary>        
        private void txtQuickSearch_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter applies the filter again with the current search text; other keys only edit
            // the box.
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                e.Handled = true;
                RefreshAvailablePairings(sender, null);
            }
        }

        /// <summary>
        /// Filter callback to text boxes and if should be shown
        /// </summary>        
        private void FindPairings(object sender, ExecutedRoutedEventArgs e)
        {
            RefreshAvailablePairings(sender, null);
        }

        /// <summary>
        /// Filter callback when text of qusearch box is changed
        /// </summary>        
        private void AvailablePairingItems_Filter(object sender, FilterEventArgs e)
        {
            // Called for every pairing whenever the Available view refreshes.
            e.Accepted = ShouldShowAvailablePairing(e.Item);
        }

        /// <summary>
        /// Checks run in order. Non-pairings, pairings already on the recipe (matched by ItemID)
        /// and the recipe itself are hidden. The rest must contain the search text, compared
        /// case-insensitively, and match the display mode. For example, a search of "ch" keeps
        /// "Chicken Soup" when the mode is All, or when the mode is Food and that item is a food
        /// pairing.
        /// </summary>
        private bool ShouldShowAvailablePairing(object item)
        {
            IDbPairing pairing = item as IDbPairing;
            if (pairing == null)
            {
                return false;
            }

            //hide pairings that are currently assigned
            if (this.Recipe.Pairings.Any(p => p.ItemID == pairing.ItemID))
            {
                return false;
            }

            //hide itself from availabe pairings
            if (pairing.ItemID == this.Recipe.ID)
            {
                return false;
            }

            //apply quick search if it exists
            if (string.IsNullOrEmpty(txtQuickSearchAvailablePairings.Text) ||
                pairing.Name.ToLowerInvariant().Contains(txtQuickSearchAvailablePairings.Text.ToLowerInvariant()))
            {
                // An unrecognised display mode falls back to showing the item.
                switch (this.AvailablePairingDisplayMode)
                {
                    case Shared.AvailablePairingsDisplayMode.All:
                        return true;

                    case Shared.AvailablePairingsDisplayMode.Beverage:
                        return pairing.ItemType == PairingTypes.Wine;

                    case Shared.AvailablePairingsDisplayMode.Food:
                        return pairing.ItemType == PairingTypes.Food;

                    default:
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Determines which pairing indicator (ie, "no pairings for foo..." text block or pairings) to show
        /// </summary>        
        private void lstPairings_LayoutUpdated(object sender, EventArgs e)
        {
            // Runs on every layout pass and switches between the list and the empty-state message,
            // depending on whether the Current list has items.
            if (lstPairings.HasItems)
            {
                stkNoPairings.Visibility = Visibility.Collapsed;
                lstPairings.Visibility = Visibility.Visible;
            }
            else
            {
                stkNoPairings.Visibility = Visibility.Visible;
                lstPairings.Visibility = Visibility.Collapsed;
            }
        }

        private void lstPairingsAvalaible_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click goes through ApplicationCommands.New, whose AddInContext handler adds
            // the selected pairing while the Pairings tab is active.
            ApplicationCommands.New.Execute(this.lstPairingsAvailableItems.SelectedItem, this);
        }

        private void lstPairingsCurrent_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click goes through ApplicationCommands.Delete with the selected pairing as
            // its parameter, which reaches RemovePairing and its confirmation prompt.
            ApplicationCommands.Delete.Execute(this.lstPairings.SelectedItem, this);
        }

        #endregion

        #region category

        /// <summary>
        /// For each category already on the recipe, marks the available category of the same name
        /// as selected; it never clears a selection.
        /// </summary>
        private void UpdateCategoriesFromRecipe()
        {
            foreach (AssignedRecipeCategoryBase assignedCategory in Recipe.Categories)
            {
                ObservableAssignedRecipeCategory cat;
                if (availableCategories.TryGetValue(assignedCategory.Name, out cat))
                {
                    cat.IsSelected = true;
                }
            }
        }

        private void txtNewCategory_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter or a comma commits the typed category, and handling the key keeps the comma
            // out of the text box.
            if (e.Key == Key.Return || e.Key == Key.Return || e.Key == Key.OemComma)
            {
                PelteDexCommands.AddCategory.Execute(this, null);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Adds the typed category to the recipe, first creating it in the database when no
        /// category of that exact name exists. The dictionary lookup is case-sensitive, while the
        /// check against the recipe's own categories ignores case.
        /// </summary>
        private void AddCategory(object sender, ExecutedRoutedEventArgs e)
        {
            string categoryName = txtNewCategory.Text.Trim();
            // Blank or whitespace-only input is ignored.
            if (String.IsNullOrEmpty(categoryName))
                return;

            ObservableAssignedRecipeCategory assignedCategory = null;

            //adds a new cat to the db, syncs the avail list        
            if (!availableCategories.TryGetValue(categoryName, out assignedCategory))
            {

                assignedCategory = new ObservableAssignedRecipeCategory()
                {
                    Name = categoryName,
                    IsSelected = true,
                    RecipeID = Recipe.ID
                };


                // The new category is written to the database immediately, before the recipe
                // itself is saved, and then added to the in-memory dictionary.
                SqLiteDal dal = new SqLiteDal();
                dal.AddCategory(assignedCategory);

                availableCategories.Add(assignedCategory.Name, assignedCategory);
                lstCategories.GetBindingExpression(ItemsControl.ItemsSourceProperty).UpdateSource();
            }

            //toggles selection of the category in the available list
            assignedCategory.IsSelected = true;

            //adds it to the recipes, unless it's already there
            if (!Recipe.Categories.Any(c => c.Name.Equals(categoryName, StringComparison.InvariantCultureIgnoreCase)))
            {
                // Recipe.Categories is also rebuilt by lstCategories_SelectionChanged from the
                // IsSelected flags whenever the selection changes.
                Recipe.Categories.Add(assignedCategory);
            }

            //rebind categories
            Binding binding = new Binding() { Source = availableCategories.Values, Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
            // Clearing ItemsSource before rebinding makes the list regenerate its items, so the
            // new category appears.
            lstCategories.ItemsSource = null;
            lstCategories.SetBinding(ItemsControl.ItemsSourceProperty, binding);

            UpdateCategoriesFromRecipe();

            //clear out the new category's old value
            txtNewCategory.Text = String.Empty;
        }

        private void lstCategories_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Rebuilds the recipe's categories from scratch using the IsSelected flags, which the
            // item container style binds two-way. List selection is therefore what decides the
            // recipe's categories.
            Recipe.Categories.Clear();

            foreach (ObservableAssignedRecipeCategory cat in availableCategories.Values)
            {
                if (cat.IsSelected)
                    Recipe.Categories.Add(cat);
            }
        }

        #endregion

        #region snapshots

        private void BrowseForSnapshot(object sender, ExecutedRoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.DefaultExt = ".jpg";
            dlg.CheckPathExists = true;
            // Offers two filters, all files first and images second; FilterIndex is 1-based, so
            // the dialog opens on the image filter.
            dlg.Filter = String.Format("{0}|*.*|{1}|*.jpg;*.png;*.bmp;*.gif;*.jpeg", I18nUtils.GetString("Strings", "AllFiles"), I18nUtils.GetString("Strings", "Images"));
            dlg.FilterIndex = 2; //image files only

            // Starts from the last chosen image when that file still exists, otherwise from a
            // suggested name in the user's Pictures folder.
            string lastFile = Properties.Settings.Default.LastImageFile;
            if (File.Exists(lastFile))
            {
                dlg.FileName = lastFile;
            }
            else
            {
                dlg.FileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), "snapshot.jpg");
            }

            dlg.Title = I18nUtils.GetString("Strings", "ChooseFile");
            dlg.Multiselect = false;

            // The chosen path only fills the path box; the snapshot is added later through the
            // AddSnapshot command.
            if (dlg.ShowDialog() == true)
            {
                this.txtSnapshotPath.Text = dlg.FileName;

                // Remembers the file for the next browse. Any failure while saving the setting is
                // ignored, since the path box already holds the choice.
                try
                {
                    FileInfo info = new FileInfo(dlg.FileName);
                    if (info.Exists)
                    {
                        Properties.Settings.Default.LastImageFile = info.FullName;
                        Properties.Settings.Default.Save();
                    }
                }
                catch (Exception) { }
            }
        }

        private void txtSnapshotPath_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in either snapshot box adds the snapshot with the current path and caption.
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                PelteDexCommands.AddSnapshot.Execute(this, null);
                e.Handled = true;
            }
        }

        private void CanExecuteAddSnapshot(object sender, CanExecuteRoutedEventArgs e)
        {
            // Adding is enabled only after load and when the path box holds non-whitespace text.
            e.CanExecute = this.IsLoaded && txtSnapshotPath.Text.Trim().Length > 0;
        }

        /// <summary>
        /// Stores the file through SnapshotBLL under the recipe's ID and adds a matching snapshot
        /// to the recipe, using the returned snapshot ID. The boxes are cleared only on success, so
        /// after an error the user can correct the path and retry.
        /// </summary>
        private void AddSnapshot(object sender, RoutedEventArgs e)
        {
            try
            {
                //the p/c will automatically be updated upon success
                string path = txtSnapshotPath.Text.Trim();
                string caption = txtSnapshotCaption.Text.Trim();

                string snapid = SnapshotBLL.AddSnapshot(Recipe.ID, path, caption).ID;
                Recipe.Snapshots.Add(new ObservableSnapshot(Recipe.ID, snapid, caption));

                //clear for next add
                this.txtSnapshotPath.Text = String.Empty;
                this.txtSnapshotCaption.Text = String.Empty;
            }
            catch (Exception ex)
            {
                DialogBox.ShowAlert(this, ex.Message, I18nUtils.GetString("Errors", "Error"));
            }
        }

        private void EditCaption(object sender, ExecutedRoutedEventArgs e)
        {
            // Uses the list's selection rather than the command parameter, although both come from
            // the same list.
            ISnapshot selectedSnapshot = lstSnapshots.SelectedItem as ISnapshot;
            if (selectedSnapshot == null)
            {
                return;
            }

            WinInputDialog dlg = new WinInputDialog(I18nUtils.GetString("Strings", "Caption"), String.Empty) { Owner = this };
            dlg.UserInput = selectedSnapshot.Caption;
            bool? b = dlg.ShowDialog();

            if (b == true)
            {
                // The new caption is applied to the snapshot object at once and saved on a
                // background worker. A save error is reported, but the caption in memory stays
                // changed.
                selectedSnapshot.Caption = dlg.UserInput;
                BackgroundWorker worker = new BackgroundWorker();

                worker.DoWork += new DoWorkEventHandler(
                    delegate(object s, DoWorkEventArgs dwe)
                    {
                        SqLiteDal dal = new SqLiteDal();
                        dal.EditSnapshot(selectedSnapshot);
                    }
                );

                worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
                    delegate(object s, RunWorkerCompletedEventArgs rwe)
                    {
                        if (rwe.Error != null)
                        {
                            DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "ErrorSaving"));
                        }

                        // Requerying commands and refreshing the list after the save makes the
                        // buttons and the displayed captions reflect the edited snapshot.
                        CommandManager.InvalidateRequerySuggested();

                        //process already updated itself                        
                        this.lstSnapshots.GetBindingExpression(ItemsControl.ItemsSourceProperty).UpdateTarget();
                        this.lstSnapshots.GetBindingExpression(ItemsControl.ItemsSourceProperty).UpdateTarget();
                        lstSnapshots.Items.Refresh();
                    }
                );

                worker.RunWorkerAsync();
            }
        }

        private void DeleteSnapshot(object sender, ExecutedRoutedEventArgs e)
        {
            ISnapshot snap = e.Parameter as ISnapshot;
            if (snap == null)
            {
                return;
            }

            if (DialogBox.Show(this, I18nUtils.GetString("Strings", "DeleteSnapshotPrompt"), I18nUtils.GetString("Strings", "ConfirmDeletion"), DialogBoxType.YesNo, DialogBoxIcon.Question, DialogBoxButton.No) == DialogBoxButton.Yes)
            {
                // The snapshot leaves the list now, but its stored file stays until Save runs the
                // queued deletions; closing without saving keeps the file.
                Recipe.Snapshots.Remove(snap);
                //don't commit any physical deletion until the recipe is actually saved
                snapshotsPendingDeletion.Add(snap);
            }
        }

        #endregion

        #region online

        private void ToFlickr(object sender, ExecutedRoutedEventArgs e)
        {
            ISnapshot snap = e.Parameter as ISnapshot;
            if (snap == null)
            {
                DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "NoSnapshotSelected"), I18nUtils.GetString("Errors", "Error"));
                return;
            }

            // An empty Flickr token means the user has not authenticated, so they are offered the
            // options dialog instead of the upload window.
            if (Properties.Settings.Default.FlickrToken.Length == 0)
            {
                if (DialogBox.Show(this, I18nUtils.GetString("Strings", "FlickrAuthRequiredPrompt"), I18nUtils.GetString("Strings", "AuthenticationRequired"), DialogBoxType.YesNo, DialogBoxIcon.Info, DialogBoxButton.Yes) == DialogBoxButton.Yes)
                {
                    PelteDexCommands.Options.Execute(null, this);
                }
            }
            else
            {
                // The upload is handed to a modal WinFlickr window owned by this dialog.
                WinFlickr web = new WinFlickr(snap);
                web.Owner = this;
                web.ShowDialog();
            }
        }

        private void ToPicasa(object sender, ExecutedRoutedEventArgs e)
        {
            ISnapshot snap = e.Parameter as ISnapshot;
            if (snap == null)
            {
                DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "NoSnapshotSelected"), I18nUtils.GetString("Errors", "Error"));
                return;
            }

            // Picasa needs no token check here; WinPicasa is shown modally with the selected
            // snapshot.
            WinPicasa picasa = new WinPicasa(snap);
            picasa.Owner = this;
            picasa.ShowDialog();
        }

        #endregion

        #region ingredients & directions

        /// <summary>
        /// Saving goes ahead only when ValidateRecipe succeeds. It first adds any snapshot path
        /// still typed in the path box, then starts the queued file deletions and sets
        /// DialogResult, which closes the window while the deletions continue in the background.
        /// </summary>
        private void Save(object sender, ExecutedRoutedEventArgs e)
        {
            if (ValidateRecipe())
            {
                //add the previously entered snapshot sans requiring the user to take additional steps
                PelteDexCommands.AddSnapshot.Execute(null, this);

                //actually delete anything (async) queued to be deleted during editing
                BackgroundWorker worker = new BackgroundWorker();

                worker.DoWork += new DoWorkEventHandler(
                    delegate(object s, DoWorkEventArgs dwe)
                    {
                        // Deletions begin after a two-second pause on the worker thread. Each
                        // failure is reported on its own and does not stop the remaining
                        // deletions.
                        System.Threading.Thread.Sleep(2000);
                        snapshotsPendingDeletion.ForEach(snapshot =>
                        {
                            try
                            {
                                SnapshotBLL.DeleteSnapshot(snapshot.ItemID, snapshot.ID);
                            }
                            catch (Exception ex)
                            {
                                this.Dispatcher.Invoke(new Action(() =>
                                    DialogBox.Show(this, ex.Message, I18nUtils.GetString("Errors", "Error"), DialogBoxType.Ok, DialogBoxIcon.Warning)));
                            }
                        });
                    });

                worker.RunWorkerAsync();

                DialogResult = true;
            }
        }

        void AddIngredient(object sender, RoutedEventArgs e)
        {
            // On the Ingredients tab, New only makes sure that tab is showing; rows are actually
            // added through the child grid's placeholder row.
            if (tbcTabs.SelectedItem != tabIngredients)
            {
                tbcTabs.SelectedItem = tabIngredients;
            }
        }

        void AddCachedIngredient(string ingredientName)
        {
            // Keeps suggestion names unique; the comparison is exact and case-sensitive.
            if (!Ingredients.Contains(ingredientName))
            {
                Ingredients.Add(ingredientName);
            }
        }

        void AddSection(object sender, ExecutedRoutedEventArgs e)
        {
            ObservableRecipeSection newSection;

            WinInputDialog dlg = new WinInputDialog(I18nUtils.GetString("Strings", "AddSection"), I18nUtils.GetString("Strings", "SectionName")) { Owner = this };
            dlg.UserInput = I18nUtils.GetString("Strings", "Untitled");
            // The input dialog rejects empty or whitespace-only names before it closes.
            dlg.ValidateInput += delegate
            {
                if (string.IsNullOrWhiteSpace(dlg.UserInput))
                {
                    DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "Error"), I18nUtils.GetString("Errors", "SectionNameRequired"));
                    return false;
                }

                return true;
            };

            if (dlg.ShowDialog() == true)
            {
                // The new section is tied to the recipe's ID and joins only the displayed list;
                // ValidateRecipe copies that list into Recipe.Sections at save.
                newSection = new ObservableRecipeSection(Recipe.ID, dlg.UserInput);

                RecipeSections.Add(newSection);
            }
        }

        void EditSection(object sender, ExecutedRoutedEventArgs e)
        {
            // Renames the section passed by the row's Edit button, and only after the dialog
            // returns true.
            IRecipeSection section = e.Parameter as IRecipeSection;

            WinInputDialog dlg = new WinInputDialog(I18nUtils.GetString("Strings", "EditSection"), I18nUtils.GetString("Strings", "SectionName")) { Owner = this };
            dlg.UserInput = section.Name;
            dlg.ValidateInput += delegate
            {
                if (string.IsNullOrWhiteSpace(dlg.UserInput))
                {
                    DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "Error"), I18nUtils.GetString("Errors", "SectionNameRequired"));
                    return false;
                }

                return true;
            };

            if (dlg.ShowDialog() == true)
            {
                section.Name = dlg.UserInput;
            }
        }

        void DeleteSection(object sender, ExecutedRoutedEventArgs e)
        {
            // Removes the section from the displayed list after confirmation; Recipe.Sections
            // loses it when ValidateRecipe copies the list back.
            ObservableRecipeSection section = e.Parameter as ObservableRecipeSection;
            
            if (DialogBox.Show(this, I18nUtils.GetString("Strings", "DeleteSectionPrompt"), I18nUtils.GetString("Strings", "ConfirmDeletion"), DialogBoxType.YesNo, DialogBoxIcon.Question, DialogBoxButton.No) == DialogBoxButton.Yes)
            {
                RecipeSections.Remove(section);
            }
        }

        /// <summary>
        /// Sets the ingredient binding for the ingredients in the new section parent row.
        /// </summary>        
        private void dg_LoadingRowDetails(object sender, DataGridRowDetailsEventArgs e)
        {
            // Row details load when a section row is selected. The child grid gets a fresh
            // collection copied from the section's ingredients, so it edits that copy. Changes
            // reach the section through BindIngredientsGrid's add handler and through
            // dg_UnoadingRowDetails.
            IRecipeSection selectedSection = e.Row.Item as IRecipeSection;

            ObservableCollection<ObservableIngredient> ingredients =
                new ObservableCollection<ObservableIngredient>(selectedSection.Ingredients.Cast<ObservableIngredient>());

            DataGrid ingredientsGrid = e.Row.GetVisualChild<DataGrid>();

            //wire up actual collection
            BindIngredientsGrid(ingredientsGrid, selectedSection, ingredients);
        }

        /// <summary>
        /// Editable view of the most recently bound child grid; each BindIngredientsGrid call
        /// overwrites it.
        /// </summary>
        private IEditableCollectionView iecv;

        /// <summary>
        /// Binds a child grid to the given copy through a new CollectionViewSource and mirrors
        /// additions to that copy into the section.
        /// </summary>
        private void BindIngredientsGrid(DataGrid ingredientsGrid, IRecipeSection section, ObservableCollection<ObservableIngredient> ingredients)
        {
            CollectionViewSource cvs = new CollectionViewSource();
            ingredients.CollectionChanged += (s, ce) =>
            {
                if (ce.Action == NotifyCollectionChangedAction.Add)
                {
                    // Each new row's ingredient takes its index as its sort order, the section's
                    // ID and a quantity of 1 before it joins the section. For example, the row
                    // added after three existing ingredients gets sort order 3. Removals and moves
                    // are not mirrored here.
                    IIngredient newIng = ce.NewItems[0] as IIngredient;
                    newIng.SortOrder = ce.NewStartingIndex;
                    newIng.SectionID = section.SectionID;
                    newIng.Quantity = 1;
                    section.Ingredients.Add(newIng);
                }
            };
            cvs.Source = ingredients;

            Binding binding = new Binding() { Source = cvs };

            //jump back to binding grid
            ingredientsGrid.SetBinding(ItemsControl.ItemsSourceProperty, binding);

            //set invariant parameters
            ICollectionView view = CollectionViewSource.GetDefaultView(ingredientsGrid.ItemsSource);
            iecv = (IEditableCollectionView)view;
            // Keeps the new-item placeholder as the last row; ResetNewItemTemplate relies on this
            // when it looks up the row at Items.Count - 1.
            iecv.NewItemPlaceholderPosition = NewItemPlaceholderPosition.AtEnd;
        }

        /// <summary>
        /// Saves any changes to the ingredients.
        /// </summary>        
        private void dg_UnoadingRowDetails(object sender, DataGridRowDetailsEventArgs e)
        {
            // When a section's details unload, the grid's copy, in its current order, becomes the
            // section's ingredient list.
            DataGrid childGrid = e.Row.GetVisualChild<DataGrid>();

            // The binding's DataItem is the CollectionViewSource made in BindIngredientsGrid,
            // because that source was set as the binding's Source.
            CollectionViewSource cur = childGrid.GetBindingExpression(DataGrid.ItemsSourceProperty).DataItem as CollectionViewSource;
            if (cur != null)
            {
                IRecipeSection section = e.Row.Item as IRecipeSection;
                section.Ingredients = ((System.Collections.IEnumerable)cur.Source).Cast<IIngredient>().ToList();
            }
        }

        /// <summary>
        /// Allows the DG's scroll position to be controlled by the mouse wheel.
        /// </summary>        
        private void dgSections_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marks every wheel event as handled so the nested ingredient grids do not swallow
            // scrolling. The outer grid scrolls one line per event: up for a positive delta, down
            // otherwise.
            DataGrid senderGrid = sender as DataGrid;
            if (senderGrid != null)
            {
                // DG_ScrollViewer is the name of the scroll viewer part in the DataGrid template.
                ScrollViewer viewer = senderGrid.Template.FindName("DG_ScrollViewer", senderGrid) as ScrollViewer;
                if (viewer != null)
                {
                    if (e.Delta > 0)
                    {
                        ScrollBar.LineUpCommand.Execute(null, viewer);
                    }
                    else
                    {
                        ScrollBar.LineDownCommand.Execute(null, viewer);
                    }
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Allows user to click quickly on grid cells when they are not in edit mode.
        /// </summary>        
        private void DataGridCell_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Read-only cells and cells already being edited are left to the grid's normal
            // handling.
            DataGridCell senderCell = sender as DataGridCell;
            if (senderCell != null && !senderCell.IsEditing && !senderCell.IsReadOnly)
            {
                if (!senderCell.IsFocused)
                {
                    senderCell.Focus();
                }

                DataGrid parentDg = senderCell.FindVisualParent<DataGrid>();
                if (parentDg != null)
                {
                    // In cell selection mode the cell is selected; in full-row mode, which the
                    // ingredient grids use, the row is selected.
                    if (parentDg.SelectionUnit != DataGridSelectionUnit.FullRow)
                    {
                        if (!senderCell.IsSelected)
                            senderCell.IsSelected = true;
                    }
                    else
                    {
                        DataGridRow row = senderCell.FindVisualParent<DataGridRow>();
                        if (row != null && !row.IsSelected)
                        {
                            row.IsSelected = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Focuses on any textbox (edit mode) that is found in a cell.
        /// </summary>        
        private void DataGridCell_GotFocus(object sender, RoutedEventArgs routedEventArgs)
        {
            if (sender is DataGridCell)
            {
                // Moves focus from a cell into its editing text box when there is one, so typing
                // goes to the editor.
                DataGridCell senderCell = sender as DataGridCell;

                //find the editor in this cell
                TextBox txt = senderCell.FindVisualChild<TextBox>();

                //if found, focus on it too
                if (txt != null)
                {
                    txt.Focus();
                }
            }
        }

        #region child grid event handlers

        /// <summary>
        /// Focuses on the editing control when its ready.
        /// </summary>        
        private void dgIngredients_PreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
        {
            // Find the child textbox in this cell and put focus on it.
            UIElement editor = e.EditingElement.FindVisualChild<TextBox>();

            // For the combo-box columns this finds the editable combo's inner text box, so the
            // caret is ready whatever the column type.
            if (editor != null)
            {
                Keyboard.Focus(editor);
            }
        }

        private void dgIngredients_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DataGridCell clickedCell = sender as DataGridCell;
            DataGrid parentGrid = clickedCell.FindVisualParent<DataGrid>();

            // Double-clicking a cell raises ApplicationCommands.Properties on the grid that
            // contains it.
            ApplicationCommands.Properties.Execute(null, parentGrid);
        }

        /// <summary>
        /// Exposes the delete keyboard command in the ingredient grid.
        /// </summary>        
        private void dgIngredients_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                DataGrid senderGrid = sender as DataGrid;

                // Delete is forwarded only while the grid is not editing, so inside an editor the
                // key still deletes characters.
                if (!senderGrid.IsEditing())
                {
                    ApplicationCommands.Delete.Execute(null, senderGrid);
                }
            }
        }


        private void dgIngredients_MouseRightButtonUp(object sender, MouseEventArgs e)
        {
            DependencyObject cur = e.OriginalSource as DependencyObject;
            // Walks up from the clicked element to its cell; a click outside any cell does
            // nothing.
            while (cur != null && !(cur is DataGridCell))
                cur = System.Windows.Media.VisualTreeHelper.GetParent(cur);

            if (cur == null)
                return;

            if (cur is DataGridCell)
            {
                DataGridCell cell = (cur as DataGridCell);
                cell.Focus();

                // Then continues up to the row and selects that row's item in its own grid, so a
                // right-click acts on the clicked ingredient.
                while (cur != null && !(cur is DataGridRow))
                    cur = System.Windows.Media.VisualTreeHelper.GetParent(cur);

                DataGridRow row = (cur as DataGridRow);
                DataGrid parent = row.FindVisualParent<DataGrid>();

                parent.SelectedItem = row.DataContext;
            }
        }

        /// <summary>
        /// The blank template shown for the child grids' placeholder row, and the normal row
        /// template captured from the first row loaded; the new-row handlers switch between them.
        /// </summary>
        private ControlTemplate _newRowControlTemplate;
        private ControlTemplate _defaultRowControlTemplate;

        private void dgIngredients_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            if (_defaultRowControlTemplate == null)
                _defaultRowControlTemplate = e.Row.Template;

            // The placeholder row is drawn as an empty bordered line instead of the usual editable
            // row.
            if (e.Row.Item == CollectionView.NewItemPlaceholder)
            {
                e.Row.Template = _newRowControlTemplate;
                e.Row.UpdateLayout();
            }
        }

        private void dgIngredients_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DataGridRow row = sender as DataGridRow;
            // Clicking the blank placeholder restores the normal template, makes the placeholder
            // the current item, focuses its first cell and begins editing, which starts a new
            // item.
            if (row.Item == CollectionView.NewItemPlaceholder && row.Template == _newRowControlTemplate)
            {
                row.Template = _defaultRowControlTemplate;
                row.UpdateLayout();

                DataGrid dg = row.GetParentOfType(typeof(DataGrid)) as DataGrid;
                dg.CurrentItem = row.Item;

                DataGridCell cell = dg.GetCell(dg.Items.IndexOf(row.Item), 0);
                cell.Focus();

                dg.BeginEdit();
            }
        }

        private void dgIngredients_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            DataGrid dg = sender as DataGrid;
            DataGridCell cell = dg.GetCell(dg.Items.IndexOf(e.Row.Item), e.Column.DisplayIndex);

            TextBox txt = cell.FindVisualChild<TextBox>();
            if (txt != null)
            {
                txt.Focus();
            }
        }

        private void dgIngredients_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            DataGrid dg = sender as DataGrid;
            // A local view is used here because the iecv field may belong to another section's
            // grid.
            IEditableCollectionView iecv = CollectionViewSource.GetDefaultView(dg.ItemsSource) as IEditableCollectionView;

            // Only rows being added are handled: the new ingredient's name joins the suggestions,
            // and once the dispatcher reaches idle priority the placeholder gets its blank
            // template back.
            if (iecv.IsAddingNew)
            {
                //it's a 'new' row
                //add its name to the bound list (for next time)
                IIngredient ing = e.Row.Item as IIngredient;
                this.AddCachedIngredient(ing.Name);

                //switch back to the placeholder
                this.Dispatcher.Invoke(DispatcherPriority.ApplicationIdle, new DispatcherOperationCallback(ResetNewItemTemplate), dg);
            }
        }

        private object ResetNewItemTemplate(object arg)
        {
            DataGrid dg = arg as DataGrid;
            // The placeholder is the last item, so its row sits at Items.Count - 1; its template
            // is reassigned only if it was switched.
            DataGridRow row = dg.GetRow(dg.Items.Count - 1);
            
            if (row.Template != _newRowControlTemplate)
            {
                row.Template = _newRowControlTemplate;
                row.UpdateLayout();
            }

            return null;
        }
        #endregion

        private void DeleteAllIngredients(object sender, ExecutedRoutedEventArgs e)
        {
            // After confirmation every section gets a new empty ingredient collection, and the
            // section view refreshes.
            if (DialogBox.Show(this, I18nUtils.GetString("Strings", "RemoveAllIngredients"), I18nUtils.GetString("Strings", "ConfirmRemoval"), DialogBoxType.YesNo, DialogBoxIcon.Question, DialogBoxButton.No) == DialogBoxButton.Yes)
            {
                //reset ingredient collection
                foreach (ObservableRecipeSection section in RecipeSections)
                {
                    section.Ingredients = new ObservableCollection<IIngredient>();
                }

                ICollectionView view = CollectionViewSource.GetDefaultView(dgSections.ItemsSource);
                view.Refresh();
            }
        }

        private void CanMoveUp(object sender, CanExecuteRoutedEventArgs e)
        {
            // Before load, CanExecute stays false.
            if (!IsLoaded)
                return;

            IIngredient ingredientForMovement = (e.OriginalSource as ImageButton).DataContext as IIngredient;

            // Moving up needs order-based sorting and a sort order above 0, so the first
            // ingredient, whose sort order is 0, cannot move up.
            e.CanExecute = ((ingredientForMovement != null) && Recipe.IngredientSorting == IngredientSortingOptions.SortOrder && ingredientForMovement != null &&
                ingredientForMovement.SortOrder > 0);
        }

        private void CanMoveDown(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!IsLoaded)
                return;

            // The command source's DataContext is the row's ingredient, and the enclosing child
            // grid's DataContext is its section.
            IIngredient ingredientForMovement = (e.OriginalSource as Control).DataContext as IIngredient;

            DataGrid parentGrid = (e.OriginalSource as FrameworkElement).FindVisualParent<DataGrid>();

            if (ingredientForMovement != null && parentGrid != null)
            {
                IRecipeSection selectedSection = parentGrid.DataContext as IRecipeSection;

                // Moving down needs order-based sorting and a sort order below the last index;
                // e.g. with four ingredients, sort order 3 disables Down.
                e.CanExecute = (Recipe.IngredientSorting == IngredientSortingOptions.SortOrder && ingredientForMovement != null && selectedSection != null &&
                    ingredientForMovement.SortOrder < selectedSection.Ingredients.Count - 1);
            }
        }

        /// <summary>
        /// Rebuilds the section's order and rebinds the child grid; the Up button passes 1 and Down
        /// passes -1. For example, with A, B, C and B selected, parameter 1 removes B and reinserts
        /// it at index 0. The sort orders become B 0, A 1, C 2, and the selection moves to index 0.
        /// </summary>
        private void MoveIngredient(object sender, ExecutedRoutedEventArgs e)
        {
            DataGridRow parentRow = dgSections.GetSelectedRow();
            DataGrid childGrid = parentRow.GetVisualChild<DataGrid>();
            IRecipeSection selectedSection = parentRow.Item as IRecipeSection;

            DataGridRow selectedRow = childGrid.GetSelectedRow();
            IIngredient ingredientToMove = selectedRow.Item as IIngredient;

            // Commits any open edit first so the moved ingredient carries its latest values.
            childGrid.CommitEdit(DataGridEditingUnit.Row, true);

            // A missing parameter counts as 0 and leaves the order unchanged.
            int moveValue = Convert.ToInt32(e.Parameter ?? "0");
            if (moveValue == 0)
            {
                return;
            }

            //move the item, taking into account that its sort order might not exactly represent its current index
            List<IIngredient> oldIngredients = new List<IIngredient>(selectedSection.Ingredients);
            int initialOldIndex = oldIngredients.IndexOf(ingredientToMove);
            int initialNewIndex = selectedSection.Ingredients.IndexOf(ingredientToMove);

            //...because it's a new row, this is true
            if (initialNewIndex < 0)
            {
                // If the object itself is not found, the ingredient is located by a
                // case-insensitive name match instead.
                initialNewIndex = selectedSection.Ingredients.ToList().FindIndex(i => i.Name.Equals(ingredientToMove.Name, StringComparison.InvariantCultureIgnoreCase));
            }

            int newIndex = initialNewIndex;

            //blank rows in the bound collection might screw up the list of old ingredients            
            if (initialOldIndex < 0)
            {
                // If the object is not in the copy, the match falls back to equal quantity, name,
                // measurement and comment.
                initialOldIndex = oldIngredients.FindIndex(i => i.Quantity.Equals(ingredientToMove.Quantity) &&
                    i.Name == ingredientToMove.Name && i.Measurement == ingredientToMove.Measurement &&
                    i.Comment == ingredientToMove.Comment);
            }

            oldIngredients.RemoveAt(initialOldIndex);

            //down: move one up
            if (moveValue > 0)
            {
                oldIngredients.Insert(initialNewIndex - 1, ingredientToMove);

                //recalc sort orders this becomes the new ingredient list
                for (int i = 0; i < oldIngredients.Count; i++)
                {
                    oldIngredients[i].SortOrder = i;
                }
                newIndex--;
            }

            //up: move one down
            if (moveValue < 0)
            {
                oldIngredients.Insert(initialNewIndex + 1, ingredientToMove);

                //recalc sort orders this becomes the new ingredient list
                for (int i = 0; i < oldIngredients.Count; i++)
                {
                    oldIngredients[i].SortOrder = i;
                }
                newIndex++;
            }

            //rebind the child grid -- no need to update the rs' ingredient list until this section is collapsed...
            ObservableCollection<ObservableIngredient> newIngredients = new ObservableCollection<ObservableIngredient>(oldIngredients.OrderBy(i => i.SortOrder).Cast<ObservableIngredient>());

            // The section and the grid get the same reordered items, each in its own list, and
            // BindIngredientsGrid attaches a fresh add handler to the new copy.
            selectedSection.Ingredients = newIngredients.Cast<IIngredient>().ToList();            

            BindIngredientsGrid(childGrid, selectedSection, newIngredients);

            //reset the selection and focus on the same item                
            childGrid.SelectedIndex = newIndex;
        }

        private void ChangeRecipeSorting(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter is compared in lower case, so "Name" and "name" both sort
            // alphabetically; any other value leaves the sorting unchanged.
            string sortType = (e.Parameter ?? String.Empty).ToString().ToLowerInvariant();
            switch (sortType)
            {
                //alphabetical
                case "name":
                    // The sorting choice is stored on the recipe; CanMoveUp and CanMoveDown enable
                    // moving only under Order.
                    Recipe.IngredientSorting = IngredientSortingOptions.Name;

                    foreach (ObservableRecipeSection section in RecipeSections)
                    {
                        section.Ingredients = new ObservableCollection<IIngredient>(section.Ingredients.OrderBy(i => i.Name));
                    }
                    break;

                //the order they were entered
                case "order":
                    Recipe.IngredientSorting = IngredientSortingOptions.SortOrder;

                    foreach (ObservableRecipeSection section in RecipeSections)
                    {
                        // Going back to entry order sorts each section by its ingredients' stored
                        // SortOrder.
                        section.Ingredients = new ObservableCollection<IIngredient>(section.Ingredients.OrderBy(i => i.SortOrder));
                    }
                    break;

                default:
                    return;
            }

            DataGridRow openRow = dgSections.GetSelectedRow();
            if (openRow != null)
            {
                DataGrid openGrid = openRow.GetVisualChild<DataGrid>();
                IRecipeSection openSection = openRow.Item as IRecipeSection;
                if (openGrid != null && openSection != null)
                {
                    BindIngredientsGrid(openGrid, openSection, new ObservableCollection<ObservableIngredient>(openSection.Ingredients.Cast<ObservableIngredient>()));
                }
            }
        }

        private void PasteIngredients(object sender, ExecutedRoutedEventArgs e)
        {
            // Only text on the clipboard is parsed; anything else is ignored.
            if (Clipboard.ContainsText())
            {
                string ingredients = Clipboard.GetText();
                ParseIngredients(ingredients);
            }
        }

        private void ParseIngredients(string ingredients)
        {
            // The parser returns sections and error messages together. The errors are shown as one
            // newline-joined message, and the parsed sections are still added.
            IngredientParseResult result = IngredientParser.ParseFromText(ingredients);

            if (result.Errors.Any())
            {
                DialogBox.Show(this, result.Errors.Implode("\n", true), I18nUtils.GetString("Strings", "Information"));
            }

            foreach (IRecipeSection section in result.Sections)
            {
                //needed for foreign keys
                section.RecipeID = this.Recipe.ID;
                ObservableRecipeSection rs = new ObservableRecipeSection(section);

                foreach (IIngredient ing in rs.Ingredients)
                {
                    // Every parsed ingredient also gets the recipe's ID before its section joins
                    // the displayed list.
                    ing.RecipeID = Recipe.ID;
                }

                RecipeSections.Add(rs);
            }
        }

        #endregion

        #region drag 'n drop        

        private void Window_DragEnter(object sender, DragEventArgs e)
        {
            // Files and plain or Unicode text are accepted as copies; anything else shows a
            // no-drop cursor.
            if (e.Data.GetDataPresent(DataFormats.FileDrop) || //snapshots
                e.Data.GetDataPresent(DataFormats.Text) || e.Data.GetDataPresent(DataFormats.UnicodeText)) //ingredients
            {
                e.Effects = DragDropEffects.Copy;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
        }

        private void Window_Drop(object sender, DragEventArgs e)
        {
            try
            {
                // When a drop carries both files and text, the files win.
                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    tbcTabs.SelectedItem = tabSnapshots;
                    string[] dropped = e.Data.GetData(DataFormats.FileDrop) as string[];

                    int i = 0;
                    // Every dropped file but the last is added at once. The last stays in the path
                    // box with the caption box focused, so it can be captioned first; Save adds it
                    // if the user does not. For example, dropping three files adds two snapshots
                    // immediately. An empty or missing list ends in the catch block.
                    for (i = 0; i < (dropped.Length - 1); i++)
                    {
                        txtSnapshotPath.Text = dropped[i];
                        PelteDexCommands.AddSnapshot.Execute(null, this);
                    }

                    //show the info for the last file
                    txtSnapshotPath.Text = dropped[i];
                    txtSnapshotCaption.Focus();
                }
                else if (e.Data.GetDataPresent(DataFormats.Text) || e.Data.GetDataPresent(DataFormats.UnicodeText))
                {
                    tbcTabs.SelectedItem = tabIngredients;

                    // Text is read in the Text format first and as Unicode otherwise, then parsed
                    // into sections like pasted text.
                    string droppedText = (e.Data.GetData(DataFormats.Text) ?? e.Data.GetData(DataFormats.UnicodeText)) as string;
                    ParseIngredients(droppedText);
                }
            }
            catch (Exception ex)
            {
                DialogBox.ShowAlert(this, ex.Message, I18nUtils.GetString("Errors", "Error"));
            }
        }

        private void Window_Pasted(object sender, DataObjectPastingEventArgs e)
        {
            // Only file lists are intercepted; ordinary text pastes go ahead as normal.
            if (e.DataObject.GetDataPresent(DataFormats.FileDrop))
            {
                try
                {
                    tbcTabs.SelectedItem = tabSnapshots;
                    string[] dropped = e.DataObject.GetData(DataFormats.FileDrop) as string[];

                    int i = 0;
                    for (i = 0; i < (dropped.Length - 1); i++)
                    {
                        txtSnapshotPath.Text = dropped[i];
                        PelteDexCommands.AddSnapshot.Execute(null, this);
                    }

                    //show the info for the last file
                    txtSnapshotPath.Text = dropped[i];
                    txtSnapshotCaption.Focus();

                    e.Handled = true;
                    // Cancelling the paste command stops the file list from also being pasted as
                    // text into the focused box.
                    e.CancelCommand();
                }
                catch (Exception ex)
                {
                    DialogBox.ShowAlert(this, ex.Message, I18nUtils.GetString("Errors", "Error"));
                }
            }
        }

        #endregion

        #region clean-up

        /// <summary>
        /// Prepares the recipe for saving and reports whether it may be saved. A missing name is
        /// reported but does not stop the section and prep-time processing, while an invalid
        /// prep-time field returns false at once.
        /// </summary>
        private bool ValidateRecipe()
        {
            bool canSave = true;

            if (string.IsNullOrEmpty(txtName.Text))
            {
                DialogBox.Show(this, I18nUtils.GetString("Errors", "RecipeNameRequired"), I18nUtils.GetString("Errors", "Error"), DialogBoxType.Ok, DialogBoxIcon.Error);
                tabRecipeDetails.IsSelected = true;
                txtName.Focus();

                canSave = false;
            }

            // Commits pending edits in the outer grid before its sections are copied into the
            // recipe.
            dgSections.CommitEdit(DataGridEditingUnit.Row, true);

            //get rid of extra sections
            Recipe.Sections = RecipeSections.ToList().Cast<IRecipeSection>().ToList();
            
            //get rid of extra, blank ingredients in each section
            foreach (IRecipeSection section in Recipe.Sections)
            {
                // Walks backwards so that removals do not shift entries not yet visited. The loop
                // checks every index down to 0, so a blank first ingredient is removed too.
                for (int i = section.Ingredients.Count - 1; i >= 0; i--)
                {
                    IIngredient ingredientToRemove = section.Ingredients[i];

                    if (string.IsNullOrEmpty(ingredientToRemove.Name))
                    {
                        section.Ingredients.RemoveAt(i);
                    }
                }
            }

            int hours = 0;
            int minutes = 0;
            int seconds = 0;

            //validate that the prep times are positive values, minutes and seconds up to 59
            if (txtHours.Text.Length > 0)
            {
                // Each box may be blank, which counts as 0; hours may pass 24 (a prep time of days
                // shows as its total hours) while the seconds fit PrepTime, and minutes and seconds
                // must be 0 to 59.
                if (!int.TryParse(txtHours.Text, out hours) || hours < 0 || hours >= int.MaxValue / 3600)
                {
                    DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "HoursBetweenRequiredFmt", "0", "24"), I18nUtils.GetString("Errors", "Error"));
                    txtHours.Focus();
                    txtHours.SelectAll();
                    return false;
                }
            }

            if (txtMinutes.Text.Length > 0)
            {
                if (!int.TryParse(txtMinutes.Text, out minutes) || minutes < 0 || minutes > 59)
                {
                    DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "MinutesBetweenRequiredFmt", "0", "59"), I18nUtils.GetString("Errors", "Error"));
                    txtMinutes.Focus();
                    txtMinutes.SelectAll();
                    return false;
                }
            }

            if (txtSeconds.Text.Length > 0)
            {
                if (!int.TryParse(txtSeconds.Text, out seconds) || seconds < 0 || seconds > 59)
                {
                    DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "SecondsBetweenRequiredFmt", "0", "59"), I18nUtils.GetString("Errors", "Error"));
                    txtSeconds.Focus();
                    txtSeconds.SelectAll();
                    return false;
                }
            }

            TimeSpan span = new TimeSpan(hours, minutes, seconds);
            // Stored in seconds, e.g. 1 hour, 30 minutes and 0 seconds gives 5400.
            Recipe.PrepTime = Convert.ToInt32(span.TotalSeconds);

            //ask the user if they wish to add the new category that has been entered, if any
            string newCategory = txtNewCategory.Text.Trim();

            //currently canSave == !txtName.Text.Empty
            if (canSave && newCategory.Length > 0)
            {
                // A category left in the new-category box triggers a prompt: Yes adds it, No saves
                // without it and Cancel stops the save.
                DialogBoxButton result = DialogBox.Show(this, I18nUtils.GetString("Strings", "CategoryNotAddPrompt", newCategory), I18nUtils.GetString("Strings", "CategoryNotAdded"), DialogBoxType.YesNoCancel, DialogBoxIcon.Question, DialogBoxButton.Yes);

                if (result == DialogBoxButton.Yes)
                {
                    PelteDexCommands.AddCategory.Execute(null, this);
                }
                else if (result == DialogBoxButton.Cancel)
                {
                    canSave = false;
                }
            }

            return canSave;
        }

        private void CloseWindow(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }

        #endregion

        #region INotifyPropertyChanged members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given name when there are subscribers.
        /// </summary>
        protected virtual void OnPropertyChanged(string strPropertyName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChangedEventArgs args = new PropertyChangedEventArgs(strPropertyName);
                this.PropertyChanged(this, args);
            }
        }

        #endregion

        #region help & tips

        private void ShowHelp(object sender, ExecutedRoutedEventArgs e)
        {
            WPFUtils.OpenHelp("Adding.a.Recipe.html");
        }

        private void ShowOptions(object sender, ExecutedRoutedEventArgs e)
        {
            WinOptions dlg = new WinOptions();
            dlg.Owner = this;
            bool? refresh = dlg.ShowDialog();

            if (refresh == true)
            {
                PelteDex.Properties.Settings.Default.Reload();
                // When the options dialog returns true, the settings are reloaded and Refresh runs
                // the available-pairings filter again.
                NavigationCommands.Refresh.Execute(null, this);
            }
        }

        private void ShowShortcuts(object sender, ExecutedRoutedEventArgs e)
        {
            FlowDocument contents = new FlowDocument();

            //tabs
            string recipeDetails = I18nUtils.GetString("Strings", "RecipeDetails");
            string ingredients = I18nUtils.GetString("Strings", "Ingredients");            
            string directions = I18nUtils.GetString("Strings", "Directions");
            string snapshots = I18nUtils.GetString("Strings", "Snapshots");
            string icon = I18nUtils.GetString("Strings", "Icon");
            string pairings = I18nUtils.GetString("Strings", "Pairings");           
                                    
            // The first pair is the header row of the generated table, and the Ctrl + 1 to Ctrl +
            // 6 entries name the tabs in their display order.
            List<KeyValuePair<string, string>> keys = new List<KeyValuePair<string, string>>() { 
                new KeyValuePair<string, string>(I18nUtils.GetString("Strings", "ShortcutKey"), I18nUtils.GetString("Strings", "Action")),            
                new KeyValuePair<string, string>("Ctrl + S", I18nUtils.GetString("Strings", "SaveAndClose")),
                new KeyValuePair<string, string>("Ctrl + N", I18nUtils.GetString("Strings", "AddNewIngredient")),
                new KeyValuePair<string, string>("Del", I18nUtils.GetString("Strings", "DeleteSelectedIngredient")),
                new KeyValuePair<string, string>("Ctrl + O", I18nUtils.GetString("Strings", "BrowseForSnapshot")),
                new KeyValuePair<string, string>("Ctrl + 1", I18nUtils.GetString("Strings", "JumpToTabFmt", new string[] { recipeDetails })),
                new KeyValuePair<string, string>("Ctrl + 2", I18nUtils.GetString("Strings", "JumpToTabFmt", new string[] { ingredients })),
                new KeyValuePair<string, string>("Ctrl + 3", I18nUtils.GetString("Strings", "JumpToTabFmt", new string[] { directions })),                
                new KeyValuePair<string, string>("Ctrl + 4", I18nUtils.GetString("Strings", "JumpToTabFmt", new string[] { snapshots })),
                new KeyValuePair<string, string>("Ctrl + 5", I18nUtils.GetString("Strings", "JumpToTabFmt", new string[] { icon })),
                new KeyValuePair<string, string>("Ctrl + 6", I18nUtils.GetString("Strings", "JumpToTabFmt", new string[] { pairings })),                
                new KeyValuePair<string, string>("F1", I18nUtils.GetString("Strings", "OpenHelpFile")),
                new KeyValuePair<string, string>("Alt + F4", I18nUtils.GetString("Strings", "CloseWindow"))
            };

            contents.Blocks.Add(Galrador.WPF.WPFUtils.GenerateFlowTable(keys));
            // Disabling the document makes the table display-only inside the dialog.
            contents.IsEnabled = false;

            DialogBox.Show(this, contents, I18nUtils.GetString("Strings", "ShortcutKeys"), false, DialogBoxType.Ok, DialogBoxIcon.Info, DialogBoxButton.Ok);
        }

        #endregion
    }
}
