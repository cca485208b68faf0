/*
 * Shows one recipe in a WPF control: an ingredient list scaled to a requested number of servings,
 * a pairings panel, and directions and snapshots tabs, plus export of a snapshot image. When the
 * Recipe property changes, Recipe_Changed starts a background SQLite load of that recipe's
 * pairings, asks WPF to re-query command availability and rebuilds the ingredient list. A change
 * to RequiredServings also rebuilds the ingredient list, so both properties feed ShowIngredients.
 * Double-clicking a pairing raises RequestNavigate so the host can open the linked item, and the
 * selection properties let the host read or set list and tab state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Shapes;
using System.ComponentModel;
using PelteDex.Shared;
using PelteDex.DAL;
using PelteDex.Core;
using Galrador.WPF;
using System.Collections.ObjectModel;
using Galrador.UI;
using System.IO;

namespace PelteDex
{
    /// <summary>
    /// Interaction logic for RecipeView.xaml
    /// </summary>
    public partial class RecipeView : UserControl
    {
        #region Dependency Properties
        public static readonly DependencyProperty ShowPairingsProperty = DependencyProperty.Register(
            "ShowPairings", typeof(bool), typeof(RecipeView), new UIPropertyMetadata(false));
        public static readonly DependencyProperty ShowToolbarProperty = DependencyProperty.Register(
            "ShowToolbar", typeof(bool), typeof(RecipeView), new UIPropertyMetadata(false));

        /// <summary>
        /// The default ObservableRecipe is created once inside the metadata, so every RecipeView
        /// that never sets Recipe shares that one instance. WPF does not run Recipe_Changed for a
        /// default value, so ingredients and pairings only load once a different recipe is
        /// assigned.
        /// </summary>
        public static readonly DependencyProperty RecipeProperty = DependencyProperty.Register(
            "Recipe", typeof(ObservableRecipe), typeof(RecipeView),
            new UIPropertyMetadata(new ObservableRecipe(), Recipe_Changed));
        /// <summary>
        /// Like the Recipe default, this empty collection lives in the metadata and is shared by
        /// all instances until Pairings is assigned. Recipe_Changed replaces the whole collection
        /// rather than editing it.
        /// </summary>
        public static readonly DependencyProperty PairingsProperty = DependencyProperty.Register(
            "Pairings", typeof(ObservableCollection<IDbPairing>), typeof(RecipeView),
            new UIPropertyMetadata(new ObservableCollection<IDbPairing>()));
        public static readonly DependencyProperty ShowSnapshotsContextMenuProperty = DependencyProperty.Register(
            "ShowSnapshotsContextMenu", typeof(bool), typeof(RecipeView), new UIPropertyMetadata(true));
        public static readonly DependencyProperty ShowDirectionsContextMenuProperty = DependencyProperty.Register(
            "ShowDirectionsContextMenu", typeof(bool), typeof(RecipeView), new UIPropertyMetadata(true));
        /// <summary>
        /// Every change of servings rebuilds the ingredient list through ShowIngredients, so the
        /// list always reflects the current ratio.
        /// </summary>
        public static readonly DependencyProperty RequiredServingsProperty = DependencyProperty.Register(
            "RequiredServings", typeof(double), typeof(RecipeView), new UIPropertyMetadata(1.0, (d, e) => ((RecipeView)d).ShowIngredients()));
        public static readonly DependencyProperty AvailableShoppingListsProperty = DependencyProperty.Register(
            "AvailableShoppingLists", typeof(IEnumerable<IShoppingList>), typeof(RecipeView),
            new UIPropertyMetadata(new List<IShoppingList>()));
        #endregion

        #region Events
        /// <summary>
        /// Raised from lstPairings_MouseDoubleClick with the pairing's item type and ID. With no
        /// subscriber, a double-click does nothing.
        /// </summary>
        public event RequestNavigateEventHandler RequestNavigate;
        #endregion

        #region Fields
        /// <summary>
        /// SelectedTab maps these values onto the tabDirections and tabSnapshots tab items.
        /// </summary>
        public enum Tabs { Directions, Snapshots };
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets a value indicating whether the Pairings panel is displayed.
        /// </summary>
        public bool ShowPairings
        {
            get { return (bool)GetValue(ShowPairingsProperty); }
            set { SetValue(ShowPairingsProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the Add to Shopping List toolbar is displayed.
        /// </summary>
        public bool ShowToolbar
        {
            get { return (bool)GetValue(ShowToolbarProperty); }
            set { SetValue(ShowToolbarProperty, value); }
        }

        #region Recipe
        private static void Recipe_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = d as RecipeView;
            var newRecipe = e.NewValue as IRecipe;

            // refresh
            if (newRecipe != null)
            {
                // load pairings
                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += (s, dwe) =>
                {
                    // A new DAL object is created on the worker thread for each load, so it is not
                    // shared with the UI thread.
                    SqLiteDal dal = new SqLiteDal();
                    dwe.Result = dal.GetPairingsForItem(newRecipe.ID, PairingTypes.Recipe);
                };
                // BackgroundWorker raises this on the context that started it, the UI thread here,
                // so it can set Pairings and show dialogs directly.
                bw.RunWorkerCompleted += (s, rwe) =>
                {
                    // Drops stale results. For example, if recipe A is set and then recipe B, and
                    // A's load finishes last, A's pairings are discarded because Recipe is now B.
                    if (!ReferenceEquals(ctl.Recipe, newRecipe))
                        return;
                    if (rwe.Error == null)
                        ctl.Pairings = new ObservableCollection<IDbPairing>(rwe.Result as List<IDbPairing>);
                    else
                        DialogBox.ShowAlert(ctl.Parent as Window, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
                };
                // Control returns at once, so the refresh and ingredient rebuild below run before
                // the pairings arrive.
                bw.RunWorkerAsync();
            }

            // update command CanExecutes
            ctl.RefreshCanExecute();
            // Runs even when the new value is null. ShowIngredients then leaves the list
            // untouched.
            ctl.ShowIngredients();
        }

        /// <summary>
        /// Lists the recipe's ingredients scaled from its own servings to RequiredServings.
        /// </summary>
        private void ShowIngredients()
        {
            // With no recipe, ItemsSource keeps whatever list was shown before. Example: a
            // 4-serving recipe with RequiredServings 2 is scaled by the ratio of 2 to 4, so it
            // halves.
            if (this.Recipe != null)
                lstIngredients.ItemsSource = IngredientBase.ScaleIngredients(this.Recipe.Ingredients, this.Recipe.Servings, this.RequiredServings);
        }

        private void RefreshCanExecute()
        {
            // Makes every command re-evaluate CanExecute, so buttons bound to recipe commands
            // reflect the new recipe without waiting for user input.
            CommandManager.InvalidateRequerySuggested();
        }

        public ObservableRecipe Recipe
        {
            get { return GetValue(RecipeProperty) as ObservableRecipe; }
            set { SetValue(RecipeProperty, value); }
        }
        #endregion
        public ObservableCollection<IDbPairing> Pairings
        {
            get { return GetValue(PairingsProperty) as ObservableCollection<IDbPairing>; }
            set { SetValue(PairingsProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the snapshots tab context 
        /// menu is displayed.
        /// </summary>
        public bool ShowSnapshotsContextMenu
        {
            get { return (bool)GetValue(ShowSnapshotsContextMenuProperty); }
            set { SetValue(ShowSnapshotsContextMenuProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the directions tab context 
        /// menu is displayed.
        /// </summary>
        public bool ShowDirectionsContextMenu
        {
            get { return (bool)GetValue(ShowDirectionsContextMenuProperty); }
            set { SetValue(ShowDirectionsContextMenuProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating the number of servings that the recipe
        /// is to yield.
        /// </summary>
        public double RequiredServings
        {
            get { return (double)GetValue(RequiredServingsProperty); }
            set { SetValue(RequiredServingsProperty, value); }
        }

        public IEnumerable<IShoppingList> AvailableShoppingLists
        {
            get { return GetValue(AvailableShoppingListsProperty) as IEnumerable<IShoppingList>; }
            set { SetValue(AvailableShoppingListsProperty, value); }
        }

        /// <summary>
        /// Returns null when nothing is selected or the selected item is not an IIngredient.
        /// </summary>
        public IIngredient SelectedIngredient
        {
            get { return lstIngredients.SelectedItem as IIngredient; }
            set { lstIngredients.SelectedItem = value; }
        }

        public ISnapshot SelectedSnapshot
        {
            get { return lstSnapshots.SelectedItem as ISnapshot; }
            set { lstSnapshots.SelectedItem = value; }
        }

        public Tabs SelectedTab
        {
            get
            {
                // Anything other than the directions tab, including no selection, reports
                // Snapshots.
                if (tbcSnapshots.SelectedItem == tabDirections)
                    return Tabs.Directions;
                else
                    return Tabs.Snapshots;
            }
            set
            {
                switch (value)
                {
                    case Tabs.Directions:
                        tbcSnapshots.SelectedItem = tabDirections;
                        break;
                    // Covers Snapshots and any other enum value cast from an integer.
                    default:
                        tbcSnapshots.SelectedItem = tabSnapshots;
                        break;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the currently selected text in a directions tab.
        /// </summary>
        public string SelectedText
        {
            // Reads and writes through the txtDirections control's own text selection.
            get { return txtDirections.SelectedText; }
            set { txtDirections.SelectedText = value; }
        }
        #endregion

        public RecipeView()
        {
            InitializeComponent();
        }

        #region Methods
        #region Event Handlers
        /// <summary>
        /// Changes the layout when the Recipe Info expander
        /// is expanded/collapsed.
        /// </summary>
        private void expRecipeInfo_Expanded(object sender, RoutedEventArgs e)
        {
            Expander exp = sender as Expander;

            // The same handler serves both states by checking IsExpanded. When expanded, the two
            // columns split 1:3 with a 220-pixel minimum on the info column: in a 1000-pixel grid
            // that is 250 and 750. When collapsed, the info column sizes to its content and the
            // rest goes to column 1.
            if (exp.IsExpanded)
            {
                grdRecipeData.ColumnDefinitions[0].MinWidth = 220;
                grdRecipeData.ColumnDefinitions[0].Width = 
                    new GridLength(1, GridUnitType.Star);
                grdRecipeData.ColumnDefinitions[1].Width =
                    new GridLength(3, GridUnitType.Star);
            }
            else
            {
                grdRecipeData.ColumnDefinitions[0].MinWidth = 0;
                grdRecipeData.ColumnDefinitions[0].Width =
                    new GridLength(0, GridUnitType.Auto);
                grdRecipeData.ColumnDefinitions[1].Width =
                    new GridLength(1, GridUnitType.Star);
            }

            // The settings are saved on every toggle.
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Opens the source URL.
        /// </summary>
        private void OpenUrl(object sender, ExecutedRoutedEventArgs e)
        {
            // A null or empty URL is ignored, so the command does nothing.
            if (!string.IsNullOrEmpty(this.Recipe.Url))
                Core.Utils.OpenUrl(this.Recipe.Url);
        }
        private void lstPairings_LayoutUpdated(object sender, EventArgs e)
        {
            // LayoutUpdated fires after each layout pass, so the "no pairings" placeholder swaps
            // in or out whenever items appear or vanish, including after the background load
            // completes.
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
        private void ShowAvailablePairings(object sender, ExecutedRoutedEventArgs e)
        {
            // The command is sent with the containing window as its target, so that window's
            // command binding opens the recipe editor for this recipe.
            ApplicationCommands.Properties.Execute(new EditRecipeEventArgs(this.Recipe, 5, 1), Window.GetWindow(this));
        }

        private void lstPairings_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var dbp = lstPairings.SelectedItem as IDbPairing;

            if (dbp != null && this.RequestNavigate != null)
                this.RequestNavigate(this, dbp.ItemType, dbp.ItemID);
        }
        private void lst_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marking the preview handled stops the list's own ScrollViewer from consuming the
            // wheel.
            e.Handled = true;

            // Re-raises a fresh bubbling MouseWheel from the list itself. It starts above the
            // list's inner ScrollViewer, so an enclosing scroll container scrolls instead.
            MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta) { RoutedEvent = UIElement.MouseWheelEvent };
            var s = sender as ListBox;
            if (s != null)
                s.RaiseEvent(eventArg);
        }
        #endregion

        #region Command Handlers
        private void SaveSnapshot(object sender, ExecutedRoutedEventArgs e)
        {
            // Found before the try so the error alert in the catch block can still be parented to
            // the window.
            var win = this.FindVisualParent<Window>();

            try
            {
                // Only a SnapshotBase parameter is handled. Any other parameter makes the command
                // a no-op.
                var snapshot = e.Parameter as SnapshotBase;
                if (snapshot != null)
                {
                    SqLiteDal dal = new SqLiteDal();
                    // The recipe is reloaded by the snapshot's RecipeID only to build a default
                    // file name from its sanitized name.
                    IRecipe recipe = dal.GetRecipe(snapshot.RecipeID);

                    string prevFilename = WPFUtils.SanitizeFilename(recipe.Name);
                    // FilterIndex is 1-based, so index 1 preselects the "all files" filter, which
                    // comes first in the Filter string.
                    var sfd = new Microsoft.Win32.SaveFileDialog
                    {
                        InitialDirectory = Properties.Settings.Default.LastExportPath,
                        FileName = prevFilename + ".jpg",
                        Title = I18nUtils.GetString("Strings", "ChooseFile"),
                        OverwritePrompt = true,
                        DefaultExt = ".jpg",
                        Filter = string.Format("{0}|*.*|{1}|*.jpg", I18nUtils.GetString("Strings", "AllFiles"),
                            I18nUtils.GetString("Strings", "Images")),
                        FilterIndex = 1
                    };

                    // ShowDialog returns a nullable bool, and null or false means the user
                    // cancelled, so nothing is written.
                    if (sfd.ShowDialog() == true)
                    {
                        // save the last file path
                        string file = sfd.FileName;
                        // The folder is saved before the copy, so it is remembered even if the
                        // copy then fails.
                        Properties.Settings.Default.LastExportPath = System.IO.Path.GetDirectoryName(file);
                        Properties.Settings.Default.Save();

                        var source = snapshot.FullSizePath();
                        // Overwrite is allowed because the dialog already asked the user to
                        // confirm replacing an existing file.
                        File.Copy(source, file, true);
                        DialogBox.ShowAlert(win, I18nUtils.GetString("Strings", "Success"), 
                            I18nUtils.GetString("Strings", "ImageSaved"));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure shows the exception message in an alert instead of propagating out
                // of the command handler. This covers the database lookup, the dialog and the file
                // copy.
                DialogBox.ShowAlert(win, I18nUtils.GetString("Errors", "Error"), 
                    I18nUtils.GetString("Errors", "ErrorSavingFmt", ex.Message));
            }
        }
        #endregion
        #endregion
    }
}
