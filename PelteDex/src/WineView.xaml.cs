/*
 * Shows one wine in a tabbed panel. Whenever the Wine property changes, a background worker loads
 * the wine's pairings and suppliers through the data layer and publishes them through the Pairings
 * and Suppliers properties, which the markup's lists bind to. Boolean dependency properties switch
 * parts of the markup on or off, and LayoutUpdated handlers swap each list for its placeholder
 * panel when the list is empty. Command bindings send GoToPage to opening a URL and Properties to
 * opening the wine's properties on a tab chosen from the current one. Double-clicking a pairing
 * raises RequestNavigate with that pairing's type and id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PelteDex.Core;
using PelteDex.Properties;
using PelteDex.Shared;
using PelteDex.Services;
using PelteDex.DAL;
using Galrador.UI;
using Utils = Galrador.Utils;

namespace PelteDex
{
    /// <summary>
    /// Interaction logic for WineView.xaml
    /// </summary>
    public partial class WineView : System.Windows.Controls.UserControl
    {
        #region Routed events

        #region Request navigate

        /// <summary>
        /// Backing delegate for RequestNavigate. The event is a plain CLR event with explicit
        /// accessors, so handlers are stored and invoked directly rather than routed through the
        /// element tree.
        /// </summary>
        private RequestNavigateEventHandler requestNavigateEvent;

        /// <summary>
        /// Raised when one of the displayed pairings is double-clicked.
        /// </summary>
        public event RequestNavigateEventHandler RequestNavigate
        {
            add { requestNavigateEvent += value; }
            remove { requestNavigateEvent -= value; }
        }

        #endregion

        #endregion

        #region Dependency properties

        #region ShowPairings

        /// <summary>
        /// Bound in the markup to the Pairings tab's Visibility through a
        /// BooleanToVisibilityConverter. With the default of false, that tab is collapsed until a
        /// host sets this to true.
        /// </summary>
        public static readonly DependencyProperty ShowPairingsProperty =
            DependencyProperty.Register("ShowPairings", typeof(bool), typeof(WineView),
            new UIPropertyMetadata(false));

        /// <summary>
        /// Whether or not to show the pairings tab
        /// </summary>
        public bool ShowPairings
        {
            get { return (bool)this.GetValue(ShowPairingsProperty); }
            set { this.SetValue(ShowPairingsProperty, value); }
        }

        #endregion

        #region ShowToolbar

        /// <summary>
        /// Drives the Visibility of the notes toolbar in the markup, so with the default of false
        /// the toolbar is collapsed.
        /// </summary>
        public static readonly DependencyProperty ShowToolbarProperty =
            DependencyProperty.Register("ShowToolbar", typeof(bool), typeof(WineView),
            new UIPropertyMetadata(false));

        /// <summary>
        /// Whether or not to display a toolbar
        /// </summary>
        public bool ShowToolbar
        {
            get { return (bool)this.GetValue(ShowToolbarProperty); }
            set { this.SetValue(ShowToolbarProperty, value); }
        }

        #endregion

        #region ShowDirectionsContextMenu

        public static readonly DependencyProperty ShowDirectionsContextMenuProperty =
            DependencyProperty.Register("ShowDirectionsContextMenu", typeof(bool), typeof(WineView),
            new UIPropertyMetadata(true));

        /// <summary>
        /// Whether or not to display the context menu for the Directions
        /// </summary>
        public bool ShowDirectionsContextMenu
        {
            get { return (bool)this.GetValue(ShowDirectionsContextMenuProperty); }
            set { this.SetValue(ShowDirectionsContextMenuProperty, value); }
        }

        #endregion

        #region Wine

        /// <summary>
        /// Each new value runs Wine_Changed, which reloads the dependent Pairings and Suppliers
        /// collections.
        /// </summary>
        public static readonly DependencyProperty WineProperty =
            DependencyProperty.Register("Wine", typeof(ObservableWine), typeof(WineView),
            new UIPropertyMetadata(null, Wine_Changed));

        /// <summary>
        /// Wine of this view
        /// </summary>
        public ObservableWine Wine
        {
            get { return this.GetValue(WineProperty) as ObservableWine; }
            set { this.SetValue(WineProperty, value); }
        }

        /// <summary>
        /// The query runs on a BackgroundWorker, so the database is not read on the UI thread. The
        /// worker raises RunWorkerCompleted on the context it was started from, which lets the
        /// completion handler set dependency properties. If the new value is null, no query runs
        /// and Pairings and Suppliers keep whatever they last held.
        /// </summary>
        static void Wine_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = d as WineView;
            var newWine = e.NewValue as IWine;
            if (newWine != null)
            {
                var bgWorker = new BackgroundWorker();

                // Captured by both lambdas: DoWork fills them on the worker thread and
                // RunWorkerCompleted reads them once that work has finished.
                List<IDbPairing> basePairings = null;
                List<ISupplier> baseSuppliers = null;

                bgWorker.DoWork += (s, dwe) =>
                {
                    var dal = new SqLiteDal();
                    // Both lookups pass the wine's WineID with PairingTypes.Wine as the item
                    // type.
                    basePairings = dal.GetPairingsForItem(newWine.WineID, PairingTypes.Wine);
                    baseSuppliers = dal.GetSuppliers(newWine.WineID, PairingTypes.Wine);
                };

                bgWorker.RunWorkerCompleted += (s, rwe) =>
                {
                    if (!ReferenceEquals(instance.Wine, newWine)) return;
                    // If either query throws, the exception arrives here as rwe.Error. Neither
                    // collection is replaced, and the message is shown instead.
                    if (rwe.Error == null)
                    {
                        instance.Pairings = new ObservableCollection<IDbPairing>(basePairings);
                        instance.Suppliers = new ObservableCollection<ISupplier>(baseSuppliers);
                    }
                    else
                    {
                        DialogBox.ShowAlert(instance.Parent as Window, rwe.Error.Message,
                            I18nUtils.GetString("Errors", "Error"));
                    }
                };

                bgWorker.RunWorkerAsync();
            }
            // Runs whether or not a wine was supplied, so commands re-query CanExecute against the
            // new value, including null.
            instance.RefreshCanExecute();
        }

        #endregion

        #region Pairings

        /// <summary>
        /// Replacing the whole collection here, rather than changing its items, is what refreshes
        /// the lstPairings binding after each load.
        /// </summary>
        public static readonly DependencyProperty PairingsProperty =
            DependencyProperty.Register("Pairings", typeof(ObservableCollection<IDbPairing>),
            typeof(WineView), new UIPropertyMetadata(new ObservableCollection<IDbPairing>()));

        /// <summary>
        /// Pairings associated with the wine
        /// </summary>
        public ObservableCollection<IDbPairing> Pairings
        {
            get
            {
                return this.GetValue(PairingsProperty) as ObservableCollection<IDbPairing>;
            }

            set
            {
                this.SetValue(PairingsProperty, value);
            }
        }

        #endregion

        #region Suppliers

        public static readonly DependencyProperty SuppliersProperty =
            DependencyProperty.Register("Suppliers", typeof(ObservableCollection<ISupplier>),
            typeof(WineView), new UIPropertyMetadata(new ObservableCollection<ISupplier>()));

        /// <summary>
        /// Suppliers associated with the wine
        /// </summary>
        public ObservableCollection<ISupplier> Suppliers
        {
            get
            {
                return this.GetValue(SuppliersProperty) as ObservableCollection<ISupplier>;
            }

            set
            {
                this.SetValue(SuppliersProperty, value);
            }
        }

        #endregion

        #region ShowSnapshotsContextMenu

        public static readonly DependencyProperty ShowSnapshotsContextMenuProperty =
            DependencyProperty.Register("ShowSnapshotsContextMenu", typeof(bool), typeof(WineView),
            new UIPropertyMetadata(true));

        /// <summary>
        /// Whether or not to display the context menu for the Snapshots
        /// </summary>
        public bool ShowSnapshotsContextMenu
        {
            get { return (bool)this.GetValue(ShowSnapshotsContextMenuProperty); }
            set { this.SetValue(ShowSnapshotsContextMenuProperty, value); }
        }

        #endregion

        #region AvailableShoppingLists

        /// <summary>
        /// The default is an empty list, so readers get an empty sequence rather than null until a
        /// host assigns one.
        /// </summary>
        public static readonly DependencyProperty AvailableShoppingListsProperty =
            DependencyProperty.Register("AvailableShoppingLists", typeof(IEnumerable<IShoppingList>), typeof(WineView),
            new UIPropertyMetadata(new List<IShoppingList>()));

        /// <summary>
        /// Shopping lists available for a wine to be added to
        /// </summary>
        public IEnumerable<IShoppingList> AvailableShoppingLists
        {
            get { return this.GetValue(AvailableShoppingListsProperty) as IEnumerable<IShoppingList>; }
            set { this.SetValue(AvailableShoppingListsProperty, value); }
        }

        #endregion

        #region NoSelectionText

        /// <summary>
        /// The localized default text is read once, when the type's static fields are initialized,
        /// and is shared by every instance that doesn't set its own.
        /// </summary>
        public static readonly DependencyProperty NoSelectionTextProperty =
          DependencyProperty.Register("NoSelectionText", typeof(string), typeof(WineView),
           new UIPropertyMetadata(I18nUtils.GetString("Strings", "NoWineSelected")));

        /// <summary>
        /// Text to display when no wine has been selected
        /// </summary>
        public string NoSelectionText
        {
            get { return (string)this.GetValue(NoSelectionTextProperty); }
            set { this.SetValue(NoSelectionTextProperty, value); }
        }

        #endregion

        #endregion

        /// <summary>
        /// Snapshot selected in this view
        /// </summary>
        public IItemImage SelectedSnapshot
        {
            // Returns null when nothing is selected or the selected item is not an IItemImage.
            get { return lstSnapshots.SelectedItem as IItemImage; }
            set { lstSnapshots.SelectedItem = value; }
        }

        public enum Tabs
        {
            Directions,
            Snapshots,
            Pairings
        }

        /// <summary>
        /// Which tab to show
        /// </summary>
        public Tabs SelectedTab
        {
            get
            {
                // Only the Notes and Snapshots tabs are checked; any other selection, including
                // Details or Suppliers, reads as Pairings.
                return tbcSnapshots.SelectedItem == tabDirections
                    ? Tabs.Directions : tbcSnapshots.SelectedItem == tabSnapshots
                    ? Tabs.Snapshots : Tabs.Pairings;
            }
            set
            {
                // The Details and Suppliers tabs can't be chosen through this setter. A value
                // outside the enum leaves the selection unchanged.
                switch (value)
                {
                    case Tabs.Directions:
                        tbcSnapshots.SelectedItem = tabDirections;
                        break;

                    case Tabs.Snapshots:
                        tbcSnapshots.SelectedItem = tabSnapshots;
                        break;

                    case Tabs.Pairings:
                        tbcSnapshots.SelectedItem = tabPairings;
                        break;
                }
            }
        }

        /// <summary>
        /// Get or set selected text of the txtNotes control
        /// </summary>
        public string SelectedText
        {
            get
            {
                return txtNotes.SelectedText;
            }
            set
            {
                txtNotes.SelectedText = value;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public WineView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handle expanded and collapsed events on the expander
        /// </summary>
        private void expRecipeInfo_Expanded(object sender, RoutedEventArgs e)
        {
            var expander = sender as Expander;
            if (expander.IsExpanded)
            {
                grdRecipeData.ColumnDefinitions[0].MinWidth = 220;
                grdRecipeData.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
                grdRecipeData.ColumnDefinitions[1].Width = new GridLength(3, GridUnitType.Star);
            }
            else
            {
                grdRecipeData.ColumnDefinitions[0].MinWidth = 0;
                grdRecipeData.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Auto);
                grdRecipeData.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);
            }
            // Saves the application settings after every toggle.
            Settings.Default.Save();
        }

        #region Command bindings

        private void OpenUrl(object sender, ExecutedRoutedEventArgs e)
        {
            // Convert.ToString turns a null parameter into an empty string, so the call below
            // never receives null.
            var url = Convert.ToString(e.Parameter);
            Utils.OpenUrl(url);
        }

        #endregion

        #region Layout updated

        /// <summary>
        /// LayoutUpdated fires after every layout pass, not only this list's own. The collapsed
        /// list still gets the call, so it reappears as soon as items arrive. HasItems decides
        /// which of the list and its placeholder is shown.
        /// </summary>
        private void lstPairings_LayoutUpdated(object sender, EventArgs e)
        {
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

        private void lstSuppliers_LayoutUpdated(object sender, EventArgs e)
        {
            if (lstSuppliers.HasItems)
            {
                stkNoSuppliers.Visibility = Visibility.Collapsed;
                lstSuppliers.Visibility = Visibility.Visible;
            }
            else
            {
                stkNoSuppliers.Visibility = Visibility.Visible;
                lstSuppliers.Visibility = Visibility.Collapsed;
            }
        }

        #endregion

        private void RefreshCanExecute()
        {
            // Makes the CommandManager re-evaluate CanExecute for all commands now, rather than
            // waiting for the next input event.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// The current tab is mapped to a number for EditWineEventArgs: the pairings tab gives 5,
        /// the suppliers tab gives 2, and every other tab gives 0. The wine and the value 1 are
        /// passed alongside it, and the Properties command is executed with the view's window as its
        /// target.
        /// </summary>
        private void ShowAvailablePairings(object sender, ExecutedRoutedEventArgs e)
        {
            int selectedTab = 0;
            if (tbcSnapshots.SelectedItem == tabPairings)
                selectedTab = 5;
            else if (tbcSnapshots.SelectedItem == tabSuppliers)
                selectedTab = 2;
            ApplicationCommands.Properties.Execute(new EditWineEventArgs(Wine, selectedTab, 1), Window.GetWindow(this));
        }

        private void lstPairings_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The double-click uses the list's current selection. Nothing is raised when no
            // pairing is selected or no handler has subscribed.
            var item = lstPairings.SelectedItem as IDbPairing;
            if (item != null && requestNavigateEvent != null)
                requestNavigateEvent(this, item.ItemType, item.ItemID);
        }
    }
}
