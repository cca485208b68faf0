/*
 * Backs the cellar manager window. Dependency properties hold the loaded layouts, the locations,
 * the selected location and the selected cell, and the XAML binds its combo boxes, text fields and
 * rack view to them. Each database call runs on a BackgroundWorker that creates its own SqLiteDal,
 * and its result or error is handled in the completion callback. Refresh reloads everything and
 * tries to restore the previous selection. Add, save, delete, clear, cell edits and the two
 * manager dialogs all finish by issuing Refresh, while choosing a location starts a separate load
 * whose result later replaces that location's layout.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.ComponentModel;
using PelteDex.DAL;
using PelteDex.Shared;
using Galrador.UI;
using Galrador.WPF;
using Microsoft.Win32;

namespace PelteDex
{
    public partial class WinCellarManager : Window
    {
        #region Instance Fields

        /// <summary>
        /// Backing field for the legend list; it stays null until WineTypes is first read and is
        /// then reused.
        /// </summary>
        private IEnumerable<WineTypes> _wineTypes;

        #endregion // Instance Fields

        #region Static Constructors

        /// <summary>
        /// Layout list shown in the layout combo box; RefreshLocations swaps in a whole new
        /// collection rather than editing this one.
        /// </summary>
        public static readonly DependencyProperty LayoutsProperty =
            DependencyProperty.Register("Layouts", typeof(ObservableCollection<ICellarLayout>), typeof(WinCellarManager), new UIPropertyMetadata(new ObservableCollection<ICellarLayout>()));

        /// <summary>
        /// Location list shown in the location combo box; like Layouts, RefreshLocations replaces
        /// it as a whole.
        /// </summary>
        public static readonly DependencyProperty LocationsProperty =
            DependencyProperty.Register("Locations", typeof(ObservableCollection<ICellarLocation>), typeof(WinCellarManager), new UIPropertyMetadata(new ObservableCollection<ICellarLocation>()));

        /// <summary>
        /// Current location; every change runs Location_Changed, which loads that location's cell
        /// contents.
        /// </summary>
        public static readonly DependencyProperty SelectedLocationProperty =
            DependencyProperty.Register("SelectedLocation", typeof(ICellarLocation), typeof(WinCellarManager), new UIPropertyMetadata(null, Location_Changed));

        /// <summary>
        /// Current cell, two-way bound to the rack view's SelectedCell; every change runs
        /// SelectedCell_Changed to update the bottle panel.
        /// </summary>
        public static readonly DependencyProperty SelectedCellProperty =
            DependencyProperty.Register("SelectedCell", typeof(ICellarCell), typeof(WinCellarManager), new UIPropertyMetadata(null, SelectedCell_Changed));

        #endregion // Static Constructors

        #region Instance Properties

        public ObservableCollection<ICellarLayout> Layouts
        {
            get { return GetValue(LayoutsProperty) as ObservableCollection<ICellarLayout>; }
            set { SetValue(LayoutsProperty, value); }
        }

        public ObservableCollection<ICellarLocation> Locations
        {
            get { return GetValue(LocationsProperty) as ObservableCollection<ICellarLocation>; }
            set { SetValue(LocationsProperty, value); }
        }

        public ICellarLocation SelectedLocation
        {
            get { return GetValue(SelectedLocationProperty) as ICellarLocation; }
            set { SetValue(SelectedLocationProperty, value); }
        }

        public ICellarCell SelectedCell
        {
            get { return GetValue(SelectedCellProperty) as ICellarCell; }
            set { SetValue(SelectedCellProperty, value); }
        }

        /// <summary>
        /// Built on first access and cached in _wineTypes, so the legend's ItemsControl always gets
        /// the same collection with this fixed order of types.
        /// </summary>
        public IEnumerable<WineTypes> WineTypes
        {
            get { return _wineTypes ?? (_wineTypes = new ObservableCollection<WineTypes>() { PelteDex.Shared.WineTypes.Red, PelteDex.Shared.WineTypes.Rose, PelteDex.Shared.WineTypes.White, PelteDex.Shared.WineTypes.Sparkling, PelteDex.Shared.WineTypes.Dessert, PelteDex.Shared.WineTypes.Fortified, PelteDex.Shared.WineTypes.Mead, PelteDex.Shared.WineTypes.Unspecified, PelteDex.Shared.WineTypes.Port, PelteDex.Shared.WineTypes.Sherry, PelteDex.Shared.WineTypes.Fruit }); }
        }

        #endregion // Instance Properties

        #region Constructors

        public WinCellarManager()
        {
            InitializeComponent();
        }

        #endregion // Constructors

        #region Instance Methods

        /// <summary>
        /// Issues the routed Refresh command, which runs RefreshLocations, to fill the lists and
        /// pick an initial location once the window has loaded.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            NavigationCommands.Refresh.Execute(null, this);
        }

        private static void Location_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WinCellarManager ctl = (WinCellarManager)d;
            ICellarLocation newLocation = e.NewValue as ICellarLocation;

            // Setting the selection to null starts no load, so the previous layout stays on the
            // location object.
            if (newLocation != null)
            {
                BackgroundWorker bw = new BackgroundWorker();
                ICellarLayout layout = null;

                bw.DoWork += (s, dwe) =>
                {
                    SqLiteDal dal = new SqLiteDal();
                    // Runs off the UI thread and writes to the captured local, which the
                    // completion handler reads after the work has finished.
                    layout = dal.GetCellarLayoutContents(newLocation.LocationID);
                };
                bw.RunWorkerCompleted += (s, rwe) =>
                {
                    if (rwe.Error == null)
                    {
                        if (layout != null)
                        {
                            // The loaded layout is wrapped and put on newLocation, and also on the
                            // window's current SelectedLocation when that still has the same ID.
                            var olayout = new ObservableCellarLayout(layout);
                            newLocation.Layout = olayout;

                            if (ctl.SelectedLocation != null && ctl.SelectedLocation.LocationID == newLocation.LocationID)
                                ctl.SelectedLocation.Layout = olayout;

                            // Makes the rack view and the location combo box read their bound
                            // sources again, so they show the newly assigned layout.
                            ctl.wineLocationView.GetBindingExpression(WineLocationView.SelectedLayoutProperty).UpdateTarget();
                            ctl.cboLocation.GetBindingExpression(Selector.SelectedItemProperty).UpdateTarget();
                        }
                    }
                    else
                        DialogBox.ShowAlert(ctl, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
                };

                bw.RunWorkerAsync();
            }
        }

        private static void SelectedCell_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WinCellarManager sender = (WinCellarManager)d;
            ICellarCell newCell = e.NewValue as ICellarCell;

            // A missing cell and an empty cell both give a null Wine and clear the bottle panel;
            // otherwise the cell's contents are wrapped in a new ObservableWine on each change.
            sender.wineView.Wine = newCell == null || newCell.Contents == null ? null : new ObservableWine(newCell.Contents);
        }

        private void wineLocationView_LayoutUpdated(object sender, EventArgs e)
        {
            // With no location selected, the rack view and the name and description fields are
            // hidden and only the placeholder text shows; the else branch reverses exactly these
            // six visibilities.
            if (SelectedLocation == null)
            {
                wineLocationView.Visibility = Visibility.Collapsed;
                lblName.Visibility = Visibility.Collapsed;
                lblDescription.Visibility = Visibility.Collapsed;
                txtName.Visibility = Visibility.Collapsed;
                txtDescription.Visibility = Visibility.Collapsed;
                txtNoLocation.Visibility = Visibility.Visible;
            }
            else
            {
                wineLocationView.Visibility = Visibility.Visible;
                lblName.Visibility = Visibility.Visible;
                lblDescription.Visibility = Visibility.Visible;
                txtName.Visibility = Visibility.Visible;
                txtDescription.Visibility = Visibility.Visible;
                txtNoLocation.Visibility = Visibility.Collapsed;
            }
        }

        private void IsLocationSelected(object sender, CanExecuteRoutedEventArgs e)
        {
            // IsLoaded keeps Delete and Save disabled until the window has finished loading.
            e.CanExecute = IsLoaded && SelectedLocation != null;
        }

        private void IsCellSelected(object sender, CanExecuteRoutedEventArgs e)
        {
            // Reads the rack view's own SelectedCell; it mirrors the window's SelectedCell through
            // the two-way binding.
            e.CanExecute = IsLoaded && wineLocationView.SelectedCell != null;
        }

        private void CanAlwaysExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void cboLocation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void AddLocation(object sender, ExecutedRoutedEventArgs e)
        {
            // A new location needs a layout to copy, so with no layouts there is nothing to build
            // and the user is told so instead.
            if (Layouts == null || !Layouts.Any())
            {
                DialogBox.ShowAlert(this, I18nUtils.GetString("Strings", "NoLayoutsAddPrompt"), I18nUtils.GetString("Errors", "Error"));
                return;
            }

            // The empty LocationID marks the location as new, so SaveLocation inserts it and
            // assigns an ID instead of editing an existing row.
            ObservableCellarLocation loc = new ObservableCellarLocation()
            {
                LocationID = "",
                Name = I18nUtils.GetString("Strings", "Untitled"),
                Layout = new ObservableCellarLayout(Layouts.First())
            };

            // Selecting the unsaved location first lets the Save command, whose CanExecute needs a
            // selection, run on it right away.
            SelectedLocation = loc;
            ApplicationCommands.Save.Execute(null, this);
        }

        private void DeleteLocation(object sender, ExecutedRoutedEventArgs e)
        {
            ICellarLocation loc = SelectedLocation;

            if (loc == null)
                return;

            // Only an explicit Yes deletes; No is the default button.
            if (DialogBox.Show(this, I18nUtils.GetString("Strings", "DeleteLocationPrompt"), I18nUtils.GetString("Strings", "ConfirmDeletion"), DialogBoxType.YesNo, DialogBoxIcon.Question, DialogBoxButton.No) == DialogBoxButton.Yes)
            {
                BackgroundWorker bw = new BackgroundWorker();

                bw.DoWork += (s, dwe) =>
                {
                    SqLiteDal dal = new SqLiteDal();
                    dal.DeleteCellarLocation(loc);
                };

                bw.RunWorkerCompleted += (s, rwe) =>
                {
                    if (rwe.Error != null)
                        DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ErrorDeletingFmt", rwe.Error.Message), I18nUtils.GetString("Errors", "Error"));
                };

                bw.RunWorkerAsync();
                // Refresh is issued only after WPFUtils.WaitForWorker returns, so the reload
                // follows the delete.
                WPFUtils.WaitForWorker(bw);

                NavigationCommands.Refresh.Execute(null, this);
            }
        }

        private void RefreshLocations(object sender, ExecutedRoutedEventArgs e)
        {
            List<ICellarLocation> baseLocations = null;
            List<ICellarLayout> baseLayouts = null;
            // The selection is captured before the reload because the lists are rebuilt from new
            // objects, and the old ones can only be matched again by ID.
            ICellarLocation selectedlocation = SelectedLocation;
            ICellarCell selectedCell = SelectedCell;
            BackgroundWorker bw = new BackgroundWorker();

            bw.DoWork += (s, dwe) =>
                {
                    var dal = new SqLiteDal();
                    baseLocations = dal.GetCellarLocations();
                    baseLayouts = dal.GetCellarLayouts();
                };

            bw.RunWorkerCompleted += (s, rwe) =>
                {
                    if (rwe.Error == null)
                    {
                        // Every loaded layout and location is wrapped in its observable type
                        // before it goes into the new collections.
                        Layouts = new ObservableCollection<ICellarLayout>(baseLayouts.Select(l => new ObservableCellarLayout(l)));
                        Locations = new ObservableCollection<ICellarLocation>(baseLocations.Select(l => new ObservableCellarLocation(l)));

                        // Try to return to the selected location
                        if (selectedlocation != null && Locations.Any(l => l.LocationID == selectedlocation.LocationID))
                            SelectedLocation = Locations.First(l => l.LocationID == selectedlocation.LocationID);
                        // Otherwise, set an initial location if one exists
                        else if (baseLocations.Any())
                            SelectedLocation = Locations.First();
                        else
                            SelectedLocation = null;

                        // Select the current cell
                        if (selectedCell != null && SelectedLocation != null && SelectedLocation.Layout != null)
                        {
                            // Update the layout of the selected location, then retry selecting the current cell
                            SelectedLocation.Layout = Layouts.First(l => l.LayoutID == SelectedLocation.Layout.LayoutID);

                            // The cell is only selected again when the refreshed layout's Cells
                            // contains it by that collection's equality test; otherwise the
                            // selection is left as the reload set it.
                            if (SelectedLocation.Layout.Cells.Contains(selectedCell))
                                SelectedCell = selectedCell;
                        }

                        // The layout combo box binds SelectedValue one way, so it is made to read
                        // the new layout ID here. A selection change caused by this update also
                        // runs cboLayout_SelectionChanged.
                        cboLayout.GetBindingExpression(Selector.SelectedValueProperty).UpdateTarget();
                    }
                    else
                        DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
                };

            bw.RunWorkerAsync();
        }

        /// <summary>
        /// Shows an alert and returns false when no location is selected or its name is empty or
        /// only whitespace; for example, a name of three spaces fails.
        /// </summary>
        private bool ValidateLocation()
        {
            bool valid = true;

            if (SelectedLocation == null)
            {
                DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "LocationRequired"), I18nUtils.GetString("Errors", "Error"));
                valid = false;
            }
            else if (string.IsNullOrWhiteSpace(SelectedLocation.Name))
            {
                DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "NameIsRequired"), I18nUtils.GetString("Errors", "Error"));
                valid = false;
            }

            return valid;
        }

        private void SaveLocation(object sender, ExecutedRoutedEventArgs e)
        {
            if (ValidateLocation())
            {
                ICellarLocation loc = SelectedLocation;

                // ValidateLocation has already rejected a null selection, so this return is a
                // second guard.
                if (loc == null)
                    return;

                BackgroundWorker bw = new BackgroundWorker();

                bw.DoWork += (s, dwe) =>
                {
                    SqLiteDal dal = new SqLiteDal();

                    // An empty or null ID means the location has never been stored. A new ID is
                    // assigned to the shared location object before the insert, and existing
                    // locations are updated instead.
                    if (string.IsNullOrEmpty(loc.LocationID))
                    {
                        loc.LocationID = Galrador.Utils.GenID(true);
                        dal.AddCellarLocations(new ICellarLocation[] { loc }, null);
                    }
                    else
                    {
                        dal.EditCellarLocation(loc);
                    }
                };

                bw.RunWorkerCompleted += (s, rwe) =>
                {
                    // Refresh runs only after a successful write; on failure the edited values
                    // stay in the form and the error is shown.
                    if (rwe.Error == null)
                        NavigationCommands.Refresh.Execute(null, this);
                    else
                        DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
                };

                bw.RunWorkerAsync();
            }
        }

        private void EditCellContents(object sender, ExecutedRoutedEventArgs e)
        {
            ICellarCell cell = wineLocationView.SelectedCell;

            if (cell == null || SelectedLocation == null)
                return;

            // The dialog gets the result of Clone rather than the displayed cell, along with the
            // ID of the current location.
            WinCellContents dlg = new WinCellContents()
            {
                Cell = cell.Clone(),
                Owner = this,
                Location = SelectedLocation.LocationID
            };

            // Data is reloaded only when the dialog returns true.
            if (dlg.ShowDialog() == true)
                NavigationCommands.Refresh.Execute(null, this);
        }

        private void ClearCell(object sender, ExecutedRoutedEventArgs e)
        {
            ICellarCell cell = wineLocationView.SelectedCell;

            if (cell == null)
                return;

            // The in-memory cell is emptied first, and then that same object is written for the
            // current location on the worker thread.
            cell.Contents = null;

            var location = SelectedLocation;
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += (s, dwe) =>
            {
                SqLiteDal dal = new SqLiteDal();
                dal.EditLocatedCellarCell(cell, location.LocationID);
            };

            bw.RunWorkerCompleted += (s, rwe) =>
            {
                if (rwe.Error != null)
                    DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ErrorSavingFmt", rwe.Error.Message), I18nUtils.GetString("Errors", "Error"));
            };

            bw.RunWorkerAsync();
            // Refresh is issued after WPFUtils.WaitForWorker returns, so the reload follows the
            // write; a failed write shows its own alert.
            WPFUtils.WaitForWorker(bw);
            NavigationCommands.Refresh.Execute(null, this);
        }

        private void ShowManageLayouts(object sender, ExecutedRoutedEventArgs e)
        {
            WinCellarLayouts dlg = new WinCellarLayouts()
            {
                Owner = this
            };

            // ShowDialog blocks until the dialog closes, and its result is ignored, so Refresh
            // always runs afterwards.
            dlg.ShowDialog();
            // Refresh to ensure layouts are up to date
            NavigationCommands.Refresh.Execute(null, this);
        }

        private void ShowWineBottles(object sender, ExecutedRoutedEventArgs e)
        {
            WinBottleManager dlg = new WinBottleManager()
            {
                Owner = this
            };

            // As with layouts, the refresh after this modal dialog runs whatever result it
            // returns.
            dlg.ShowDialog();
            // Refresh to ensure wine bottles are up to date
            NavigationCommands.Refresh.Execute(null, this);
        }

        private void CloseWindow(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        private void cboLayout_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A selection that is not an ICellarLayout becomes null. The change only lives on the
            // location object until Save writes it.
            ICellarLayout layout = cboLayout.SelectedItem as ICellarLayout;
            if (SelectedLocation != null)
                SelectedLocation.Layout = layout;
        }

        #endregion // Instance Methods
    }
}
