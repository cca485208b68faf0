/*
 * Loads the lookup data, runs every command of the add or edit wine window, and writes the choices
 * back into the bound ObservableWine. On load, one background worker reads categories, regions,
 * countries, pairings and suppliers from SQLite, and its completion handler binds them to the
 * lists and to two filtered CollectionViewSource resources. Commands shared by tabs (New, Delete,
 * Find, Refresh, ShowAvailable) switch on tbcTabs.SelectedIndex: 5 routes to the pairing handlers
 * and 2 to the supplier handlers. Each add or remove changes both the displayed collection and the
 * wine's own list, then refreshes the filter so the item moves between Current and Available. Save
 * validates, flushes any pending snapshot, deletes removed snapshots in the background and closes
 * with DialogResult true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.IO;

using PelteDex.Core;
using PelteDex.DAL;
using PelteDex.Shared;
using Galrador.WPF;
using Galrador.UI;
using Microsoft.Win32;
using PelteDex.Properties;

namespace PelteDex
{
    public partial class WinAddWine
    {
        #region Event Handlers

        private void Window_Loaded(Object sender, RoutedEventArgs e)
        {
            // The five reads run off the UI thread. The completion handler runs back on the UI
            // thread and unpacks them by position, so the order of this array and the indexes 0 to
            // 4 below must match.
            var bw = new BackgroundWorker();
            bw.DoWork +=
                (s, dwe) =>
                {
                    var dal = new
                        SqLiteDal();

                    dwe.Result = new Object[]
                    {
                        dal.GetCategories(),
                        dal.GetRegions(),
                        dal.GetCountries(),
                        dal.GetPairings(),
                        dal.GetSuppliers()
                    };
                };
            bw.RunWorkerCompleted +=
                (s, rwe) =>
                {
                    // A failed read stops here, so none of the lists get bound; the icon list
                    // below is still filled because it does not depend on this worker.
                    if (rwe.Error != null)
                    {
                        DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
                        return;
                    }

                    var result = rwe.Result as Object[];

                    // Any other shape of result skips binding completely and leaves the lists
                    // empty.
                    if (result != null && result.Length == 5)
                    {
                        // categories...
                        var categories = result[0] as List<IRecipeCategory>;

                        // Category names become the dictionary keys, so they must be unique. Each
                        // wrapper starts selected when the wine already has a category with the
                        // same CategoryID.
                        this.availableCategories =
                            new ObservableDictionary<String, ObservableAssignedRecipeCategory>(
                                (from c in categories
                                 select c)
                                   .ToDictionary(c => c.Name,
                                       c =>
                                       {
                                           var assignedCat =
                                               new ObservableAssignedRecipeCategory(
                                                   c);

                                           assignedCat.IsSelected =
                        this
                                                   .Wine
                                                   .Categories
                                                   .Any(
                                                       wineCat =>
                                                           wineCat
                                                               .CategoryID
                                                               .Equals(
                                                                   assignedCat.CategoryID));

                                           return assignedCat;
                                       }));

                        // A OneWay binding to the dictionary's Values lets AddCategory rebuild the
                        // same binding later to make new entries show.
                        var binding = new Binding();
                        binding.Source =
                            this.availableCategories.Values;
                        binding.Mode =
                            BindingMode.OneWay;
                        binding.UpdateSourceTrigger =
                            UpdateSourceTrigger.PropertyChanged;
                        this.lstCategories.SetBinding(ItemsControl.ItemsSourceProperty, binding);

                        // Marks selections again by name, on top of the ID match above.
                        this.UpdateCategoriesFromRecipe();

                        // regions...
                        var regions =
                            (result[1] as List<IWineRegion>);

                        var rgnWrappers =
                            from r in regions
                            select new ObservableWineRegion(r);

                        // The region and country autocomplete boxes bind through these
                        // ObjectDataProvider resources, so setting ObjectInstance fills their
                        // drop-down lists.
                        var regionProvider =
                            this.FindResource("regionProvider") as ObjectDataProvider;

                        regionProvider.ObjectInstance =
                            new System.Collections.ObjectModel.ObservableCollection<IWineRegion>(rgnWrappers);

                        // countries...
                        var countries =
                            new ObservableDictionary<String, String>((result[2] as IDictionary<String, String>));

                        var countryProvider =
                            this.FindResource("countryProvider") as ObjectDataProvider;

                        countryProvider.ObjectInstance = countries;

                        // pairings...
                        var pairings =
                            new System.Collections.ObjectModel.ObservableCollection<IDbPairing>(result[3] as List<IDbPairing>);

                        var itemsSrc =
                            this.FindResource("AvailablePairingItems") as CollectionViewSource;

                        // The filter is attached after Source is set. It hides pairings already on
                        // the wine, the wine itself and items that fail the quick search.
                        itemsSrc.Source = pairings;
                        itemsSrc.Filter += this.AvailablePairingItems_Filter;

                        // suppliers...
                        var suppliers =
                            new System.Collections.ObjectModel.ObservableCollection<ISupplier>(result[4] as List<ISupplier>);

                        // Same pattern for suppliers: the view shows only suppliers not yet
                        // assigned that match the quick search text.
                        this.AvailableSuppliersSource.Source =
                            suppliers;

                        this.AvailableSuppliersSource.Filter +=
                            this.AvailableSuppliersSource_Filter;
                    }
                };
            bw.RunWorkerAsync();

            // icon...
            var iconNames = new List<String>(Constants.Icons);

            try
            {
                // custom icons...
                var customIcons =
                    PelteDexBLL
                        .GetCustomIconNames(32);

                iconNames.AddRange(customIcons);
            }
            catch (Exception ex)
            {
                DialogBox.ShowAlert(this, ex.Message, I18nUtils.GetString("Errors", "Error"));
            }

            this.lstIcon.ItemsSource = iconNames;
        }

        private void EnsureRegionSelected(IWineRegion region)
        {
            var currentRegion = this.Wine.Region;

            // The region box shows the wine's region and hands it back to ValidateWine on save.
            this.txtRegionAuto.Text = currentRegion.ToString();
            this.txtRegionAuto.SelectedItem = currentRegion;
        }

        private void txt_GotFocus(Object sender, EventArgs e)
        {
            // Selects all text so typing replaces the whole value.
            var tb = sender as TextBox;

            if (tb != null)
            {
                tb.Focus();
                tb.SelectAll();
            }
        }

        // --- --- ---

        private void CanAlwaysExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void JumpToTab(Object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter comes from the KeyBinding as a string, so Ctrl+1 passes "0" and
            // selects the General tab. Text that does not parse leaves the tab unchanged.
            var idx = 0;

            if (e.Parameter != null &&
                Int32
                    .TryParse(
                        e.Parameter.ToString(),
                        out idx))
            {
                this.tbcTabs.SelectedIndex = idx;

                TextBoxBase defaultElement = null;

                // Only the General tab has a default field, which is txtName.
                if (idx == this.tbcTabs.Items.IndexOf(this.tabWineDetails))
                {
                    defaultElement = this.txtName;
                }

                // Focus only works on a visible element. Right after a tab switch the field may
                // not be shown yet, so a one-shot IsVisibleChanged handler focuses it later and
                // then removes itself.
                if (defaultElement != null)
                {
                    if (defaultElement.IsVisible)
                    {
                        defaultElement.Focus();
                    }
                    else
                    {
                        DependencyPropertyChangedEventHandler deferredFocus = null;
                        deferredFocus =
                            (p1, p2) =>
                            {
                                defaultElement.Focus();
                                defaultElement.IsVisibleChanged -= deferredFocus;
                            };

                        defaultElement.IsVisibleChanged +=
                            deferredFocus;
                    }
                }
            }
        }

        private void ShowFullEditor(Object sender, ExecutedRoutedEventArgs e)
        {
            // Works only when the command came from a TextBox. The text is edited in a modal
            // dialog and copied back only when that dialog returns true.
            var txt = e.OriginalSource as TextBox;

            if (txt == null)
            {
                return;
            }

            var fullEditor =
                new WinFullEditor(I18nUtils.GetString("Strings", "Editor"), txt.Text);

            fullEditor.Owner = this;
            fullEditor.ShowDialog();

            if (fullEditor.DialogResult == true)
            {
                txt.Text = fullEditor.Text;
            }
        }

        // --- --- ---

        private void CanAddInContext(Object sender, CanExecuteRoutedEventArgs e)
        {
            // The cases are the tab positions IdxPairings and IdxSuppliers. On other tabs
            // CanExecute is never set, so New stays disabled there.
            switch (this.tbcTabs.SelectedIndex)
            {
                case WinAddWine.IdxPairings: // pairing...
                    e
                        .CanExecute =
                            this.IsLoaded &&
                            this.lstPairingsAvailableItems.SelectedItem is IDbPairing;
                    break;

                case WinAddWine.IdxSuppliers: // suppliers...
                    e
                        .CanExecute =
                            this.IsLoaded &&
                            this.lstSuppliersAvailable.SelectedItem is ISupplier;
                    break;
            }
        }

        private void AddInContext(Object sender, ExecutedRoutedEventArgs e)
        {
            // this is called externally...
            switch (this.tbcTabs.SelectedIndex)
            {
                // Both adders read the selection of the Available list directly, not e.Parameter.
                case WinAddWine.IdxPairings: // pairing...
                    this.AddPairing(sender, e);
                    break;

                case WinAddWine.IdxSuppliers: // suppliers...
                    this.AddSupplier(sender, e);
                    break;
            }
        }

        // --- --- ---

        private void CanExecuteDeleteInContext(Object sender, CanExecuteRoutedEventArgs e)
        {
            // The removers take the item from e.Parameter, which is bound to the Current list's
            // SelectedItem, so CanExecute checks that same selection.
            switch (this.tbcTabs.SelectedIndex)
            {
                case WinAddWine.IdxPairings: // pairing...
                    e
                        .CanExecute =
                            this.IsLoaded &&
                            this.lstPairings.SelectedItem is IDbPairing;
                    break;

                case WinAddWine.IdxSuppliers: // suppliers...
                    e
                        .CanExecute =
                            this.IsLoaded &&
                            this.lstSuppliers.SelectedItem is ISupplier;
                    break;
            }
        }

        private void DeleteInContext(Object sender, ExecutedRoutedEventArgs e)
        {
            // this is called externally...
            switch (this.tbcTabs.SelectedIndex)
            {
                case WinAddWine.IdxPairings: // pairing...
                    this.RemovePairing(sender, e);
                    break;

                case WinAddWine.IdxSuppliers: // suppliers...
                    this.RemoveSupplier(sender, e);
                    break;
            }
        }

        // --- --- ---

        private void IsParameterNull(Object sender, CanExecuteRoutedEventArgs e)
        {
            // Enables EditCaption and DeleteSnapshot once the window is loaded and a snapshot is
            // selected, because their parameter is the snapshot list's SelectedItem.
            e.CanExecute = this.IsLoaded && e.Parameter != null;
        }

        private void IsWorkerBusy(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.IsLoaded && e.Parameter != null;
        }

        // --- --- ---

        private void txtRegionAuto_SearchCompleted()
        {
            // Copies the selected region's country onto the wine.
            var selReg =
                this.txtRegionAuto.SelectedItem as IWineRegion;

            if (selReg != null)
            {
                this.Wine.Country = selReg.Country;
            }
        }

        private void RefreshAvailableInContext(Object sender, ExecutedRoutedEventArgs e)
        {
            // This is also reached through NavigationCommands.Refresh after the options dialog
            // saves. It re-runs the filter of the current tab only.
            switch (this.tbcTabs.SelectedIndex)
            {
                case WinAddWine.IdxPairings: // pairings...
                    this.RefreshAvailablePairings(sender, e);
                    break;

                case WinAddWine.IdxSuppliers: // suppliers...
                    RefreshAvailableSuppliers(sender, e);
                    break;
            }
        }

        private void ShowAvailableInContext(Object sender, ExecutedRoutedEventArgs e)
        {
            switch (this.tbcTabs.SelectedIndex)
            {
                case WinAddWine.IdxPairings: // pairing...
                    this.ShowAvailablePairings(sender, e);
                    break;

                case WinAddWine.IdxSuppliers: // suppliers...
                    this.ShowAvailableSuppliers(sender, e);
                    break;
            }
        }

        private void FindInContext(Object sender, ExecutedRoutedEventArgs e)
        {
            switch (this.tbcTabs.SelectedIndex)
            {
                case WinAddWine.IdxPairings: // pairing...
                    this.FindPairings(sender, e);
                    break;

                case WinAddWine.IdxSuppliers: // suppliers...
                    this.FindSuppliers(sender, e);
                    break;
            }
        }

        private void ShowAvailableSuppliers(Object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter is the index of the inner tab, so the "Show available suppliers"
            // button passes "1" and opens the Available tab.
            Int32 tab = 0;
            if (e.Parameter != null &&
                Int32
                    .TryParse(
                        e.Parameter.ToString(),
                        out tab))
            {
                this.tbcSuppliers.SelectedIndex = tab;
            }
        }

        public void AddSupplier(Object sender, ExecutedRoutedEventArgs e)
        {
            // CanAddInContext has already made sure this selection is an ISupplier when the call
            // comes through the command.
            var sup = this.lstSuppliersAvailable.SelectedItem as ISupplier;

            // The supplier goes into both the wine's list and the displayed collection. The
            // refresh then re-runs the filter, which drops it from Available because its
            // SupplierID is now on the wine.
            this.Wine.Suppliers.Add(sup);
            this.Suppliers.Add(sup);

            // refresh quick search...
            this.RefreshAvailableSuppliers(this, null);
        }

        public void RemoveSupplier(Object sender, ExecutedRoutedEventArgs e)
        {
            // When the parameter is not a supplier nothing happens; the user is asked before
            // anything is removed.
            var sup = e.Parameter as ISupplier;
            if (sup == null)
            {
                return;
            }

            var result =
                DialogBox
                    .Show(
                        this,
                        I18nUtils.GetString("Strings", "DeleteSupplierPrompt"),
                        I18nUtils.GetString("Strings", "ConfirmDeletion"),
                        DialogBoxType.YesNo,
                        DialogBoxIcon.Question,
                        DialogBoxButton.No);

            if (result == DialogBoxButton.Yes)
            {
                // The displayed collection is changed by reference. Wine.Suppliers holds the
                // wine's own copies (from GetWine), so it is searched by SupplierID and only the
                // first match is removed.
                this
                    .Suppliers
                    .Remove(sup);

                for (var i = 0; i < this.Wine.Suppliers.Count; ++i)
                {
                    if (this.Wine.Suppliers[i].SupplierID == sup.SupplierID)
                    {
                        this.Wine.Suppliers.RemoveAt(i);
                        break;
                    }
                }

                // refresh quick search...
                this.RefreshAvailableSuppliers(this, null);
            }
        }

        private void ReloadSuppliers()
        {
            // Runs after the manage suppliers dialog, so edits made there show up in the Available
            // list.
            var bgLoad =
                new BackgroundWorker();

            IEnumerable<ISupplier> suppliers = null;

            bgLoad.DoWork +=
                (s, dwe) =>
                {
                    var dal =
                        new SqLiteDal();

                    suppliers =
                        dal
                            .GetSuppliers();
                };
            bgLoad.RunWorkerCompleted +=
                (s, rwe) =>
                {
                    if (rwe.Error != null)
                    {
                        DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
                        return;
                    }

                    // Asks WPF to query CanExecute again so the Add and Remove buttons match the
                    // new lists.
                    CommandManager.InvalidateRequerySuggested();

                    var wineSups =
                        new System.Collections.ObjectModel.ObservableCollection<ISupplier>(suppliers);

                    // Replacing Source rebuilds the view. The filter is attached again so the
                    // rebuilt view is still filtered.
                    this.AvailableSuppliersSource.Source =
                        wineSups;

                    this.AvailableSuppliersSource.Filter +=
                        this.AvailableSuppliersSource_Filter;
                };
            bgLoad.RunWorkerAsync();
        }

        private void RefreshAvailableSuppliers(Object sender, ExecutedRoutedEventArgs e)
        {
            // View.Refresh runs the filter again for every supplier, which picks up both the
            // current quick search text and the current assignments.
            this
                .OnPropertyChanged("AvailableSuppliersSource");

            this
                .AvailableSuppliersSource
                .View
                .Refresh();
        }

        private void txtQuickSearchSuppliers_KeyDown(Object sender, KeyEventArgs e)
        {
            // Enter runs the quick search; the key is marked handled so it goes no further.
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                e.Handled = true;

                // kick-off the qickseach...
                this.RefreshAvailableSuppliers(sender, null);
            }
        }

        private void FindSuppliers(Object sender, ExecutedRoutedEventArgs e)
        {
            this.RefreshAvailableSuppliers(sender, null);
        }

        /// <summary>
        /// The filter callback of the AvailableSuppliers view; it only wraps
        /// ShouldShowAvailableSupplier.
        /// </summary>
        private void AvailableSuppliersSource_Filter(Object sender, FilterEventArgs e)
        {
            e.Accepted = this.ShouldShowAvailableSupplier(e.Item);
        }

        private Boolean ShouldShowAvailableSupplier(Object item)
        {
            // Three checks run in order: the item must be a supplier, must not already be on the
            // wine (compared by SupplierID), and must match the quick search. An empty search box
            // lets every remaining supplier through.
            var sup = item as ISupplier;

            if (sup == null)
            {
                return false;
            }

            if (this.Wine.Suppliers.Any(p => (p.SupplierID == sup.SupplierID)))
            {
                return false;
            }

            // The match is a case-insensitive substring test on Company, so typing "vin" matches a
            // company named "Old Vines".
            if (String
                    .IsNullOrEmpty(
                        this.txtQuickSearchAvailableSuppliers.Text) ||
                sup
                    .Company
                    .ToLowerInvariant()
                    .Contains(
                        this
                            .txtQuickSearchAvailableSuppliers
                            .Text
                            .ToLowerInvariant()))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs on every layout pass and shows either the list or the "no suppliers" panel,
        /// depending on whether the list has items.
        /// </summary>
        private void lstSuppliers_LayoutUpdated(Object sender, EventArgs e)
        {
            if (this.lstSuppliers.HasItems)
            {
                this.stkNoSuppliers.Visibility = Visibility.Collapsed;
                this.lstSuppliers.Visibility = Visibility.Visible;
            }
            else
            {
                this.stkNoSuppliers.Visibility = Visibility.Visible;
                this.lstSuppliers.Visibility = Visibility.Collapsed;
            }
        }

        private void lstSuppliersAvalaible_DoubleClick(Object sender, MouseButtonEventArgs e)
        {
            // A double-click on an available supplier runs New, which adds it; AddInContext
            // chooses the supplier branch because this is tab 2.
            ApplicationCommands
                .New
                .Execute(
                    this.lstSuppliersAvailable.SelectedItem,
                    this);
        }

        private void lstSuppliers_DoubleClick(Object sender, MouseButtonEventArgs e)
        {
            // A double-click on a current supplier runs Delete with that supplier, which still
            // asks for confirmation.
            ApplicationCommands
                .Delete
                .Execute(
                    this.lstSuppliers.SelectedItem,
                    this);
        }
        
        // --- --- ---

        private void ShowAvailablePairings(Object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter is the inner tab index, so "1" selects Available.
            Int32 tab = 0;
            if (e.Parameter != null &&
                Int32
                    .TryParse(
                        e.Parameter.ToString(),
                        out tab))
            {
                this.tbcPairings.SelectedIndex = tab;
            }
        }

        public void AddPairing(Object sender, ExecutedRoutedEventArgs e)
        {
            // Works the same way as AddSupplier: the pairing is added to both lists and the
            // refresh hides it from Available.
            var pairing = this.lstPairingsAvailableItems.SelectedItem as IDbPairing;

            this.Wine.Pairings.Add(pairing);
            this.Pairings.Add(pairing);

            // refresh quick search...
            this.RefreshAvailablePairings(this, null);
        }

        public void RemovePairing(Object sender, ExecutedRoutedEventArgs e)
        {
            var pairing = e.Parameter as IDbPairing;
            if (pairing == null)
            {
                return;
            }

            var result =
                DialogBox
                    .Show(
                        this,
                        I18nUtils.GetString("Strings", "DeletePairingPrompt"),
                        I18nUtils.GetString("Strings", "ConfirmDeletion"),
                        DialogBoxType.YesNo,
                        DialogBoxIcon.Question,
                        DialogBoxButton.No);

            if (result == DialogBoxButton.Yes)
            {
                // Pairings shows the loaded originals while Wine.Pairings holds the wine's own
                // copies, so the wine's list is searched by ItemID, not by reference.
                this
                    .Pairings
                    .Remove(pairing);

                for (var i = 0; i < this.Wine.Pairings.Count; ++i)
                {
                    if (this.Wine.Pairings[i].ItemID == pairing.ItemID)
                    {
                        this.Wine.Pairings.RemoveAt(i);
                        break;
                    }
                }

                // refresh quick search...
                this.RefreshAvailablePairings(this, null);
            }
        }

        private void RefreshAvailablePairings(Object sender, ExecutedRoutedEventArgs e)
        {
            // View.Refresh re-evaluates ShouldShowAvailablePairing for every pairing.
            this
                .OnPropertyChanged("AvailablePairingItems");

            this
                .AvailablePairingsSource
                .View
                .Refresh();
        }

        private void txtQuickSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                e.Handled = true;

                // kick-off the qickseach...
                this.RefreshAvailablePairings(sender, null);
            }
        }

        private void FindPairings(Object sender, ExecutedRoutedEventArgs e)
        {
            this.RefreshAvailablePairings(sender, null);
        }

        /// <summary>
        /// The filter callback of the AvailablePairingItems view.
        /// </summary>
        private void AvailablePairingItems_Filter(object sender, FilterEventArgs e)
        {
            e.Accepted = this.ShouldShowAvailablePairing(e.Item);
        }

        private Boolean ShouldShowAvailablePairing(Object item)
        {
            // A pairing is hidden when it is already on the wine (by ItemID) or when its ItemID
            // equals this wine's WineID.
            var pairing = item as IDbPairing;

            if (pairing == null)
            {
                return false;
            }

            if (this.Wine.Pairings.Any(p => (p.ItemID == pairing.ItemID)))
            {
                return false;
            }

            if (pairing.ItemID == this.Wine.WineID)
            {
                return false;
            }

            // Only items that pass the case-insensitive name search reach the mode switch. An
            // empty search box lets all of them through.
            if (String
                    .IsNullOrEmpty(
                        this
                            .txtQuickSearchAvailablePairings
                            .Text) ||
                pairing
                    .Name
                    .ToLowerInvariant()
                    .Contains(
                        this
                            .txtQuickSearchAvailablePairings
                            .Text
                            .ToLowerInvariant()))
            {
                // AllPairings keeps everything, SameTypeAsWine keeps only Wine items and
                // UseTypeFilter keeps only Food items; any other value is treated as showing all.
                switch (this.AvailablePairingDisplayMode)
                {
                    case AvailablePairingsDisplayMode.All:
                        return true;

                    case AvailablePairingsDisplayMode.Beverage:
                        return (pairing.ItemType == PairingTypes.Wine);

                    case AvailablePairingsDisplayMode.Food:
                        return (pairing.ItemType == PairingTypes.Food);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Switches between the Current pairings list and the "no pairings" panel on every layout
        /// pass.
        /// </summary>
        private void lstPairings_LayoutUpdated(Object sender, EventArgs e)
        {
            if (this.lstPairings.HasItems)
            {
                this.stkNoPairings.Visibility = Visibility.Collapsed;
                this.lstPairings.Visibility = Visibility.Visible;
            }
            else
            {
                this.stkNoPairings.Visibility = Visibility.Visible;
                this.lstPairings.Visibility = Visibility.Collapsed;
            }
        }

        private void lstPairingsAvalaible_DoubleClick(Object sender, MouseButtonEventArgs e)
        {
            // Double-click adds through the New command; double-click on the Current list removes
            // through Delete.
            ApplicationCommands
                .New
                .Execute(
                    this.lstPairingsAvailableItems.SelectedItem,
                    this);
        }

        private void lstPairingsCurrent_DoubleClick(Object sender, MouseButtonEventArgs e)
        {
            ApplicationCommands
                .Delete
                .Execute(
                    this.lstPairings.SelectedItem,
                    this);
        }

        // --- --- ---

        private void UpdateCategoriesFromRecipe()
        {
            // Looks each of the wine's categories up by Name and ticks the matching wrapper. Names
            // with no entry in the dictionary are skipped.
            foreach (var cat in this.Wine.Categories)
            {
                ObservableAssignedRecipeCategory localCat;
                if (this.availableCategories.TryGetValue(cat.Name, out localCat))
                {
                    localCat.IsSelected = true;
                }
            }
        }

        private void txtNewCategory_KeyDown(Object sender, KeyEventArgs e)
        {
            // Enter or a comma commits the typed category, so "red, dry" can be entered as two
            // categories one after the other.
            if (e.Key == Key.Return || e.Key == Key.Return || e.Key == Key.OemComma)
            {
                PelteDexCommands.AddCategory.Execute(this, null);
                e.Handled = true;
            }
        }

        private void AddCategory(Object sender, ExecutedRoutedEventArgs e)
        {
            // Blank or whitespace-only input does nothing.
            var categoryName = txtNewCategory.Text.Trim();
            if (String.IsNullOrEmpty(categoryName))
            {
                return;
            }

            ObservableAssignedRecipeCategory assignedCat = null;

            // An unknown name is written to the database at once, tied to this wine's WineID, and
            // added to the dictionary. A name already present is reused and only ticked.
            if (!availableCategories.TryGetValue(categoryName, out assignedCat))
            {
                assignedCat = new ObservableAssignedRecipeCategory
                {
                    Name = categoryName,
                    IsSelected = true,
                    RecipeID = this.Wine.WineID
                };

                var dal = new SqLiteDal();
                dal.AddCategory(assignedCat);

                availableCategories.Add(assignedCat.Name, assignedCat);
                this.lstCategories.GetBindingExpression(ItemsControl.ItemsSourceProperty).UpdateSource();
            }

            assignedCat.IsSelected = true;

            // even if the category exists we may need to re-add it since we clear all
            // categories on the wine when the selected item is changed...
            if (!this
                    .Wine
                    .Categories
                    .Any(c => c.Name.Equals(
                        categoryName,
                        StringComparison.InvariantCultureIgnoreCase)))
            {
                this.Wine.Categories.Add(assignedCat);
            }
            
            // update the selected item...
            var binding =
                new Binding();

            binding.Source =
                this.availableCategories.Values;

            binding.Mode =
                BindingMode.OneWay;

            binding.UpdateSourceTrigger =
                UpdateSourceTrigger.PropertyChanged;

            // Clearing ItemsSource and binding again forces the ListBox to pick up the new
            // dictionary entry. This loses the item containers, so the selections are marked again
            // right after.
            this
                .lstCategories
                .ItemsSource = null;

            this
                .lstCategories
                .SetBinding(ItemsControl.ItemsSourceProperty, binding);
            
            // restore the selected items...
            this.UpdateCategoriesFromRecipe();

            // clear...
            this.txtNewCategory.Text = string.Empty;
        }

        private void lstCategories_SelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            // The wine's categories are rebuilt from every ticked wrapper, not changed by
            // difference, so the list always mirrors the ListBox checkboxes.
            this.Wine.Categories.Clear();

            foreach (var cat in this.availableCategories.Values)
            {
                if (cat.IsSelected == true)
                {
                    this.Wine.Categories.Add(cat);
                }
            }
        }

        private void BrowseForSnapshot(Object sender, ExecutedRoutedEventArgs e)
        {
            var dlg = new OpenFileDialog();
            dlg.DefaultExt = ".jpg";
            dlg.CheckPathExists = true;
            // FilterIndex is 1-based, so 2 preselects the image entry; the first entry shows all
            // files.
            dlg.Filter = String.Format("{0}|*.*|{1}|*.jpg;*.png;*.bmp;*.gif;*.jpeg", I18nUtils.GetString("Strings", "AllFiles"), I18nUtils.GetString("Strings", "Images"));
            dlg.FilterIndex = 2;

            // Starts from the last image chosen if that file still exists, otherwise from
            // snapshot.jpg in the user's Pictures folder.
            var lastFile = Settings.Default.LastImageFile;

            if (File.Exists(lastFile))
            {
                dlg.FileName = lastFile;
            }
            else
            {
                dlg.FileName = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.MyPictures),
                    "snapshot.jpg");
            }

            dlg.Title = I18nUtils.GetString("Strings", "ChooseFile");
            dlg.Multiselect = false;

            // Only the path box is filled here. The snapshot is stored when AddSnapshot runs, by
            // the Add button, by Enter or by Save.
            if (dlg.ShowDialog() == true)
            {
                // set selections...
                this.txtSnapshotPath.Text = dlg.FileName;

                // remember location...
                try
                {
                    var img = new FileInfo(dlg.FileName);
                    if (img.Exists)
                    {
                        // Failures while saving the remembered location are ignored, so they never
                        // stop the snapshot from being chosen.
                        Settings.Default.LastImageFile = img.FullName;
                        Settings.Default.Save();
                    }
                }
                catch (Exception) { }

            }
        }
        
        private void txtSnapshotPath_KeyDown(Object sender, KeyEventArgs e)
        {
            // Enter in the path or caption box adds the snapshot.
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                PelteDexCommands.AddSnapshot.Execute(this, null);
                e.Handled = true;
            }
        }

        private void CanExecuteAddSnapshot(Object sender, CanExecuteRoutedEventArgs e)
        {
            // Adding needs a non-blank path and a loaded window. This CanExecute check is also why
            // the snapshot constructor waits for Loaded.
            e.CanExecute =
                this.IsLoaded &&
                this.txtSnapshotPath.Text.Trim().Length > 0;
        }

        private void AddSnapshot(Object sender, RoutedEventArgs e)
        {
            try
            {
                var imgPath = this.txtSnapshotPath.Text.Trim();
                var caption = this.txtSnapshotCaption.Text.Trim();

                // The image is stored at once through SnapshotBLL, not at Save, and the returned
                // ID ties the new ObservableWineImage to that stored record.
                var id =
                    SnapshotBLL
                        .AddSnapshot(
                            this.Wine.WineID,
                            imgPath,
                            caption)
                        .ID;

                this
                    .Wine
                    .Images
                    .Add(
                        new ObservableWineImage(
                            this.Wine.WineID,
                            id,
                            caption,
                            this.chkIsBottleLabel.IsChecked == true));

                // Clearing both boxes after a success lets the next dropped, pasted or typed file
                // use a fresh caption. On failure they keep their text so the user can correct it.
                this.txtSnapshotPath.Text = string.Empty;
                this.txtSnapshotCaption.Text = string.Empty;
            }
            catch (Exception ex)
            {
                DialogBox.ShowAlert(this, ex.Message, I18nUtils.GetString("Errors", "Error"));
            }
        }

        private void EditCaption(Object sender, ExecutedRoutedEventArgs e)
        {
            // The caption is changed on the object first so the list shows it. The database write
            // runs on a background worker.
            var selectedSnapshot = this.lstSnapshots.SelectedItem as ISnapshot;

            if (selectedSnapshot == null)
            {
                return;
            }

            var dlg =
                new WinInputDialog(
                    I18nUtils.GetString("Strings", "Caption"),
                    string.Empty)
                {
                    Owner = this
                };

            dlg.UserInput = selectedSnapshot.Caption;

            if (dlg.ShowDialog() == true)
            {
                selectedSnapshot.Caption = dlg.UserInput;

                var bg = new BackgroundWorker();

                bg.DoWork += (s, dwe) => 
                {
                    var dal = new SqLiteDal();
                    dal.EditSnapshot(selectedSnapshot);
                };

                bg.RunWorkerCompleted += (s, rwe) => 
                {
                    if (rwe.Error != null)
                    {
                        DialogBox.ShowAlert(this, rwe.Error.Message,
                            I18nUtils.GetString("Errors", "ErrorSaving"));
                    }

                    // Runs again after the write: requeries commands and pushes the ItemsSource
                    // binding to the list again.
                    CommandManager.InvalidateRequerySuggested();
                    lstSnapshots.GetBindingExpression(ItemsControl.ItemsSourceProperty).UpdateTarget();
                    lstSnapshots.GetBindingExpression(ItemsControl.ItemsSourceProperty).UpdateTarget();

                    // NOTE: this is a hack to fix poor ListBox refresh behavior if a MouseCapture occurred while updating... 
                    lstSnapshots.Items.Refresh();
                };

                bg.RunWorkerAsync();
            }
        }

        private void DeleteSnapshot(Object sender, ExecutedRoutedEventArgs e)
        {
            var img = e.Parameter as IWineImage;

            if (img == null)
            {
                return;
            }

            var result =
                DialogBox
                    .Show(
                        this,
                        I18nUtils.GetString("Strings", "DeleteSnapshotPrompt"),
                        I18nUtils.GetString("Strings", "ConfirmDeletion"),
                        DialogBoxType.YesNo,
                        DialogBoxIcon.Question,
                        DialogBoxButton.No);

            if (result == DialogBoxButton.Yes)
            {
                // Only the bound list changes now. The stored image stays until Save runs the
                // pending deletions, so closing without saving keeps it in the database.
                this
                    .Wine
                    .Images
                    .Remove(img);

                // there's a bug that causes the delete to fail at random...
                // we'll delete them after the binding is over...
                this
                    .snapshotsPendingDeletion
                    .Add(img);
            }
        }

        private void Save(Object sender, ExecutedRoutedEventArgs e)
        {
            // Nothing is saved and the window stays open if validation fails or the user cancels
            // the category prompt.
            if (!this.ValidateWine())
            {
                return;
            }

            // Adds any path still typed in the snapshot box before closing, so it is not lost.
            PelteDexCommands.AddSnapshot.Execute(null, this);

            var bg = new BackgroundWorker();
            bg.DoWork +=
                (s, dwe) =>
                {
                    // give WinAddWine time to close (this may break if dragging occurs)...
                    System.Threading.Thread.Sleep(2000);

                    // delete any snapshots now...
                    this
                        .snapshotsPendingDeletion
                        .ForEach(
                            snapshot =>
                            {
                                try
                                {
                                    SnapshotBLL
                                        .DeleteSnapshot(
                                            snapshot.ItemID,
                                            snapshot.ID);
                                }
                                catch (Exception ex)
                                {
                                    this.Dispatcher.BeginInvoke(
                                        new Action(
                                            () =>
                                                DialogBox
                                                    .Show(
                                                        Application.Current.MainWindow,
                                                        ex.Message,
                                                        I18nUtils.GetString("Errors", "Error"),
                                                        DialogBoxType.OK,
                                                        DialogBoxIcon.Error)));
                                }
                            });
                };
            bg.RunWorkerAsync();

            // Setting DialogResult closes the window and returns true to the caller of ShowDialog.
            // The window must have been opened with ShowDialog for this to work.
            this.DialogResult = true;
        }

        // --- --- ---

        private void Window_DragEnter(Object sender, DragEventArgs e)
        {
            // File drops and text both show the copy cursor, but Window_Drop acts only on file
            // drops.
            if (e.Data.GetDataPresent(DataFormats.FileDrop) ||
                e.Data.GetDataPresent(DataFormats.Text) ||
                e.Data.GetDataPresent(DataFormats.UnicodeText))
            {
                e.Effects = DragDropEffects.Copy;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
        }

        private void Window_Drop(Object sender, DragEventArgs e)
        {
            try
            {
                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    this.tbcTabs.SelectedItem = this.tabSnapshots;

                    var files = (String[])e.Data.GetData(DataFormats.FileDrop);

                    Int32 i = 0;
                    // Every file except the last is added at once with the current caption. The
                    // last one stays in the path box and the caption box gets focus, so the user
                    // can name it. With three files, the first two are stored and the third waits.
                    for (i = 0; i < files.Length - 1; ++i)
                    {
                        // add the snapshot...
                        this.txtSnapshotPath.Text = files[i];
                        PelteDexCommands.AddSnapshot.Execute(null, this);
                    }

                    this.txtSnapshotPath.Text = files[i];
                    this.txtSnapshotCaption.Focus();
                }
            }
            catch (Exception ex)
            {
                DialogBox.ShowAlert(this, ex.Message, I18nUtils.GetString("Errors", "Error"));
            }
        }

        private void Window_Pasted(Object sender, DataObjectPastingEventArgs e)
        {
            try
            {
                if (e.DataObject.GetDataPresent(DataFormats.FileDrop))
                {
                    this.tbcTabs.SelectedItem = this.tabSnapshots;

                    // Pasted files go through the same path as dropped ones.
                    var files = (String[])e.DataObject.GetData(DataFormats.FileDrop);

                    Int32 i = 0;
                    for (i = 0; i < files.Length - 1; ++i)
                    {
                        // add the snapshot...
                        this.txtSnapshotPath.Text = files[i];
                        PelteDexCommands.AddSnapshot.Execute(null, this);
                    }

                    this.txtSnapshotPath.Text = files[i];
                    this.txtSnapshotCaption.Focus();

                    // Cancelling the paste stops the file list from being inserted as text into
                    // the focused box.
                    e.Handled = true;
                    e.CancelCommand();
                }
            }
            catch (Exception ex)
            {
                DialogBox.ShowAlert(this, ex.Message, I18nUtils.GetString("Errors", "Error"));
            }
        }

        // --- --- ---

        private Boolean ValidateWine()
        {
            var isValid = true;

            // name...
            if (String.IsNullOrEmpty(this.txtName.Text))
            {
                DialogBox
                    .Show(
                        this,
                        I18nUtils.GetString("Errors", "NameIsRequired"),
                        I18nUtils.GetString("Errors", "Error"),
                        DialogBoxType.OK,
                        DialogBoxIcon.Warning);

                this.tabWineDetails.IsSelected = true;
                this.txtName.Focus();
                isValid = false;
            }

            // catgories...
            var category = this.txtNewCategory.Text.Trim();
            // Text left in the new-category box triggers a prompt: Yes adds the category, No
            // continues without it, and Cancel stops the save.
            if (isValid && category.Length > 0)
            {
                var result =
                    DialogBox
                        .Show(
                            this,
                            I18nUtils.GetString("Strings", "CategoryNotAddPrompt", new[] { category }),
                            I18nUtils.GetString("Strings", "CategoryNotAdded"),
                            DialogBoxType.YesNoCancel,
                            DialogBoxIcon.Question,
                            DialogBoxButton.Yes);

                switch (result)
                {
                    case DialogBoxButton.Yes:
                        // add the category...
                        PelteDexCommands.AddCategory.Execute(null, this);
                        break;

                    case DialogBoxButton.Cancel:
                        // stop...
                        isValid = false;
                        break;

                    default:
                        // continue...
                        break;
                }
            }

            // region...
            this.Wine.Region =
                this.txtRegionAuto.SelectedItem as IWineRegion;

            // URL...
            if (!String.IsNullOrEmpty(this.Wine.Url) &&
                !this.Wine.Url.ToLowerInvariant().StartsWith("http://") &&
                !this.Wine.Url.ToLowerInvariant().StartsWith("https://"))
            {
                this.Wine.Url = "http://" + this.Wine.Url;
            }

            return isValid;
        }

        // --- --- ---

        private void DropDownToggle_Click(Object sender, RoutedEventArgs e)
        {
            // The toggle sits inside the AutoCompleteBox template, so the loop walks up the visual
            // tree until it reaches the box that owns it.
            var fe = sender as FrameworkElement;

            AutoCompleteBox autoBox = null;
            while (fe != null && autoBox == null)
            {
                fe = VisualTreeHelper.GetParent(fe) as FrameworkElement;
                autoBox = fe as AutoCompleteBox;
            }

            if (autoBox != null)
            {
                // When nothing has been typed, Text is set to empty before the drop-down is opened
                // or closed.
                if (String.IsNullOrEmpty(autoBox.SearchText))
                {
                    autoBox.Text = String.Empty;
                }
                autoBox.IsDropDownOpen = !autoBox.IsDropDownOpen;
            }
        }

        private void CloseWindow(Object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }

        private void ShowHelp(Object sender, ExecutedRoutedEventArgs e)
        {
            WPFUtils.OpenHelp("Adding.a.Wine.html");
        }

        private void ShowOptions(Object sender, ExecutedRoutedEventArgs e)
        {
            var dlg = new WinOptions();
            dlg.Owner = this;
            bool? result = dlg.ShowDialog();
            if (result == true)
            {
                // After the options dialog returns true, the settings are reloaded and the current
                // tab's available list is refreshed through the Refresh command.
                Settings.Default.Reload();
                NavigationCommands.Refresh.Execute(null, this);
            }
        }

        private void ShowSuppliers(Object sender, ExecutedRoutedEventArgs e)
        {
            var newWin = new WinManageSuppliers();
            newWin.Owner = this;
            newWin.ShowDialog();

            // The supplier list is read again after the dialog closes, since suppliers may have
            // changed there.
            this.ReloadSuppliers();
        }

        private void ShowShortcuts(Object sender, ExecutedRoutedEventArgs e)
        {
            var doc =
                new FlowDocument();

            // resources...
            var generalString = I18nUtils.GetString("Strings", "General");
            var suppliedItemString = I18nUtils.GetString("Strings", "SuppliedItems");
            var snapshotsString = I18nUtils.GetString("Strings", "Snapshots");
            var iconString = I18nUtils.GetString("Strings", "Icon");
            var pairingsString = I18nUtils.GetString("Strings", "Pairings");

            // The first pair is the header row. The rest are listed in the order the table shows
            // them.
            var shortCuts =
                new List<KeyValuePair<String, String>>()
                {
                    new KeyValuePair<String, String>(I18nUtils.GetString("Strings", "ShortcutKey"), I18nUtils.GetString("Strings", "Action")),
                    new KeyValuePair<String, String>("Ctrl + S", I18nUtils.GetString("Strings", "SaveAndClose")),
                    new KeyValuePair<String, String>("Ctrl + O", I18nUtils.GetString("Strings", "BrowseForSnapshot")),
                    new KeyValuePair<String, String>("Ctrl + 1", I18nUtils.GetString("Strings", "JumpToTabFmt", new[] { generalString })),
                    new KeyValuePair<String, String>("Ctrl + 2", I18nUtils.GetString("Strings", "JumpToTabFmt", new[] { suppliedItemString })),
                    new KeyValuePair<String, String>("Ctrl + 3", I18nUtils.GetString("Strings", "JumpToTabFmt", new[] { snapshotsString })),
                    new KeyValuePair<String, String>("Ctrl + 4", I18nUtils.GetString("Strings", "JumpToTabFmt", new[] { iconString })),
                    new KeyValuePair<String, String>("Ctrl + 5", I18nUtils.GetString("Strings", "JumpToTabFmt", new[] { pairingsString })),
                    new KeyValuePair<String, String>("F1", I18nUtils.GetString("Strings", "OpenHelpFile")),
                    new KeyValuePair<String, String>("Alt + F4", I18nUtils.GetString("Strings", "CloseWindow"))
                };

            doc.Blocks.Add(shortCuts.GenerateFlowTable());
            // Disabling the document makes the table read-only inside the dialog.
            doc.IsEnabled = false;

            DialogBox.Show(this, doc, I18nUtils.GetString("Strings", "ShortcutKeys"), false, DialogBoxType.OK, DialogBoxIcon.Information, DialogBoxButton.OK);
        }
        #endregion
        
        #region Properties
        /// <summary>
        /// Backed by AvailablePairingsDisplayModeProperty; ShouldShowAvailablePairing reads it on
        /// each filter pass, so a change appears after the next refresh.
        /// </summary>
        public AvailablePairingsDisplayMode AvailablePairingDisplayMode
        {
            get { return (AvailablePairingsDisplayMode)this.GetValue(AvailablePairingsDisplayModeProperty); }
            set { this.SetValue(AvailablePairingsDisplayModeProperty, value); }
        }

        public ObservableWine Wine
        {
            // The wine is the window's DataContext, and the XAML bindings for Name, Url, Country
            // and Images read from it.
            get { return this.DataContext as ObservableWine; }
            set
            {
                this.DataContext = value;

                if (value != null)
                {
                    var bw =
                        new BackgroundWorker();

                    List<IDbPairing> basePairings = null;
                    List<ISupplier> baseSuppliers = null;

                    bw.DoWork += (s, dwe) =>
                    {
                        var dal =
                            new SqLiteDal();

                        // Reads the pairings and suppliers already linked to this wine. On
                        // success, the displayed collections get them; the wine's own lists
                        // already hold their copies (from GetWine), which is why the remove
                        // handlers compare IDs.
                        basePairings =
                            dal.GetPairingsForItem(value.WineID, PairingTypes.Wine);

                        baseSuppliers =
                            dal
                                .GetSuppliers(
                                    value.WineID,
                                    PairingTypes.Wine);
                    };
                    bw.RunWorkerCompleted += (s, rwe) =>
                    {
                        if (rwe.Error == null)
                        {
                            this.Pairings = new System.Collections.ObjectModel.ObservableCollection<IDbPairing>(basePairings);

                            this.Suppliers = new System.Collections.ObjectModel.ObservableCollection<ISupplier>(baseSuppliers);

                            if (value.Region != null)
                            {
                                this.EnsureRegionSelected(value.Region);
                            }
                        }
                        else
                        {
                            DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
                        }
                    };

                    bw.RunWorkerAsync();
                }
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<IDbPairing> Pairings
        {
            get { return this.GetValue(PairingsProperty) as System.Collections.ObjectModel.ObservableCollection<IDbPairing>; }
            set { this.SetValue(PairingsProperty, value); }
        }

        /// <summary>
        /// Looked up from Resources on every call, so it always returns the same instance that the
        /// XAML list is bound to.
        /// </summary>
        protected CollectionViewSource AvailablePairingsSource
        {
            get
            {
                var itemsSrc =
                    this.Resources["AvailablePairingItems"] as CollectionViewSource;

                return itemsSrc;
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<ISupplier> Suppliers
        {
            get { return this.GetValue(SuppliersProperty) as System.Collections.ObjectModel.ObservableCollection<ISupplier>; }
            set { this.SetValue(SuppliersProperty, value); }
        }

        protected CollectionViewSource AvailableSuppliersSource
        {
            get
            {
                var itemsSrc =
                    this.Resources["AvailableSuppliers"] as CollectionViewSource;

                return itemsSrc;
            }
        }

        #endregion

        #region GetLocalRegion
        private void lstRegion_SelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            // When a region is chosen, the wine takes both the region and that region's country.
            var region =
                this.txtRegionAuto.SelectedItem as IWineRegion;

            if (region != null)
            {
                this.Wine.Country = region.Country;
                this.Wine.Region = region;
            }
        }
        #endregion
    }
}
