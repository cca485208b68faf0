/*
 * Keeps the list of wine regions in an editable grid, with every change stored in the database on
 * a background thread. Window_Loaded and the Refresh command call RefreshRegions, which reads
 * regions and countries and then rebuilds every resource the grid and the country combo box bind
 * to. A row edit that ends checks whether the region's ID already exists, then either updates the
 * region or inserts it. Removing an item from the regions collection raises a delete prompt. All
 * database work goes through the one shared worker field, and WaitForWorker is called before it is
 * replaced so that these operations run one after another.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Galrador.WPF;
using PelteDex.Shared;
using Galrador.UI;
using PelteDex.DAL;

namespace PelteDex {
    public partial class WinWineRegions : Window {
        #region Fields & Properties
        /// <summary>
        /// Returns the same collection instance that the grid shows, so inserting here adds a grid
        /// row; it is null until the first refresh has finished.
        /// </summary>
        private ObservableCollection<IWineRegion> Regions {
            get { return RegionSource.Source as ObservableCollection<IWineRegion>; }
        }
        private CollectionViewSource RegionSource {
            get { return FindResource("regionsNameSource") as CollectionViewSource; }
        }
        /// <summary>
        /// Reads or replaces the list inside countriesProvider's CollectionBinder, which is the
        /// list the Country column's editable combo box uses for its items.
        /// </summary>
        public ObservableCollection<string> Countries {
            get {
                ObjectDataProvider odp = FindResource("countriesProvider") as ObjectDataProvider;
                return (odp.ObjectInstance as CollectionBinder).Collection;
            }
            set {
                ObjectDataProvider odp = FindResource("countriesProvider") as ObjectDataProvider;
                (odp.ObjectInstance as CollectionBinder).Collection = value;
            }
        }       
        private BetterInsertionRow insertionRow = null;
        /// <summary>
        /// Shared by every background database operation; IsWorkerBusy reads it to enable the
        /// Refresh command.
        /// </summary>
        private BackgroundWorker worker = null;
        ControlTemplate _newRowControlTemplate = null;
        /// <summary>
        /// Filled from the first row that loads, so that a placeholder row can be given its normal
        /// look again later.
        /// </summary>
        ControlTemplate _defaultRowControlTemplate = null;        
        private IEditableCollectionView iecv;
        #endregion
        public WinWineRegions() {
            InitializeComponent();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            RefreshRegions(sender, e);
        }
        private void RefreshRegions(object sender, RoutedEventArgs e) {
            // Blocks until the previous operation is done, so a reload never overlaps a pending
            // save or delete.
            WaitForWorker();
            worker = new BackgroundWorker();
            worker.DoWork += delegate(object s, DoWorkEventArgs dwe) {
                SqLiteDal dal = new SqLiteDal();
                dwe.Result = new object[] { dal.GetRegions(),
                    dal.GetCountries()
                };
            };
            worker.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs rwe) {
                // A failed load leaves data null and goes to the error branch; on success the
                // result holds two items, the region list first and the country dictionary second.
                object[] data = rwe.Error == null ? rwe.Result as object[] : null;
                if (data != null && data.Length == 2) {
                    ObjectDataProvider odp = FindResource("countriesProvider") as ObjectDataProvider;
                    IDictionary<string, string> countries = data[1] as IDictionary<string, string>;
                    CollectionBinder collection = new CollectionBinder {
                        Collection = new ObservableCollection<string>()
                    };
                    // Only the dictionary keys go into the combo box list; the whole dictionary
                    // goes to countriesSource below.
                    foreach (KeyValuePair<string, string> kvp in countries) {
                        collection.Collection.Add(kvp.Key);
                    }
                    odp.ObjectInstance = collection;
                    ObservableDictionary<string, string> dict = new ObservableDictionary<string, string>(countries);
                    CollectionViewSource countriesSource = FindResource("countriesSource") as CollectionViewSource;
                    countriesSource.Source = dict;
                    List<IWineRegion> list = data[0] as List<IWineRegion>;
                    ObservableCollection<IWineRegion> regions = new ObservableCollection<IWineRegion>(list);
                    CollectionViewSource regionSource = FindResource("regionsNameSource") as CollectionViewSource;
                    regionSource.Source = regions;
                    ObjectDataProvider odpName = FindResource("regionNameProvider") as ObjectDataProvider;
                    collection = new CollectionBinder {
                        Collection = new ObservableCollection<string>()
                    };
                    // Builds a separate list of name strings for regionNameProvider; it is a copy
                    // and does not follow later renames or inserts.
                    foreach (IWineRegion wr in list) {
                        collection.Collection.Add(wr.RegionName);
                    }
                    odpName.ObjectInstance = collection;

                    // New Row Template
                    _newRowControlTemplate = (ControlTemplate)FindResource("NewWineRegionRow");
                    if (_newRowControlTemplate == null) {
                        throw new NullReferenceException("Unable to find NewWineRegionRow from the resources.");
                    }

                    // The grid gets its own view over the same regions instance, so rows added
                    // through Regions or removed in the grid change the one shared collection.
                    CollectionViewSource viewSource = new CollectionViewSource();
                    viewSource.Source = regions;
                    Binding binding = new Binding {
                        Source = viewSource
                    };
                    dgRegions.SetBinding(ItemsControl.ItemsSourceProperty, binding);

                    ICollectionView view = CollectionViewSource.GetDefaultView(dgRegions.ItemsSource);
                    iecv = view as IEditableCollectionView;
                    // Hides the grid's new-item placeholder; new regions are added through the Add
                    // Region command instead.
                    iecv.NewItemPlaceholderPosition = NewItemPlaceholderPosition.None;

                    // Each refresh creates a new collection, so the handler is attached again
                    // here; a Remove on this collection is what starts a database delete.
                    regions.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(regions_CollectionChanged);
                } else {
                    DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
                }
            };
            worker.RunWorkerAsync();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            // Commits a row still being edited, which raises RowEditEnding, so the last edit is
            // saved before the window closes.
            dgRegions.CommitEdit(DataGridEditingUnit.Row, true);
        }
        private void AddRegion(object sender, RoutedEventArgs e) {
            ObservableWineRegion item = new ObservableWineRegion();
            item.RegionName = "Untitled";

            // Inserted at the top and made current in the Region column, so BeginEdit opens that
            // cell and the BeginningEdit handler focuses its text box.
            Regions.Insert(0, item);
            dgRegions.SelectedItem = item;
            dgRegions.ScrollIntoView(item);
            dgRegions.CurrentCell = new DataGridCellInfo(item, dgRegions.Columns[0]);
            dgRegions.BeginEdit();
        }
        private void dgRegions_BeginningEdit(object sender, DataGridBeginningEditEventArgs e) {
            DataGrid grid = sender as DataGrid;
            // The cell is found by the row's index in the items and the column's display position,
            // so it follows any sorting or column reordering.
            DataGridCell cell = Helper.GetCell(grid, grid.Items.IndexOf(e.Row.Item), e.Column.DisplayIndex);
            TextBox tb = WPFUtils.FindVisualChild<TextBox>(cell);
            if (tb != null) {
                tb.Focus();
            }
        }
        private void dgRegions_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e) {
            // A cancelled edit saves nothing.
            if (e.EditAction != DataGridEditAction.Commit) {
                return;
            }

            // Works on the selected item, not the row that raised the event, and does nothing when
            // no row is selected.
            IWineRegion item = dgRegions.SelectedItem as IWineRegion;
            if (item == null) {
                return;
            }

            bool exists = false;
            WaitForWorker();
            worker = new BackgroundWorker();
            worker.DoWork += delegate(object s, DoWorkEventArgs dwe) {
                SqLiteDal dal = new SqLiteDal();
                // Set on the worker thread and read only in the completed handler, which
                // BackgroundWorker runs after DoWork has finished.
                exists = (dal.GetWineRegionByID(item.RegionID) != null);
            };
            worker.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs rwe) {
                if (rwe.Error != null) {
                    DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ErrorSavingFmt", rwe.Error.Message), I18nUtils.GetString("Errors", "Error"));
                    return;
                }

                // A region whose ID is already stored is updated; otherwise it is inserted and its
                // country is added to the combo box list.
                if (exists) {
                    EditWineRegion(item);
                } else {
                    AddCachedRegion(item);
                    AddCachedCountry(item.Country);
                }
            };
            worker.RunWorkerAsync();
        }
        private void EditWineRegion(IWineRegion region) {
            WaitForWorker();
            worker = new BackgroundWorker();
            worker.DoWork += delegate(object s, DoWorkEventArgs dwe) {
                SqLiteDal dal = new SqLiteDal();
                dal.EditWineRegion(region);
            };
            worker.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs rwe) {
                if (rwe.Error != null) {
                    DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ErrorSavingFmt", rwe.Error.Message), I18nUtils.GetString("Errors", "Error"));
                }
            };
            worker.RunWorkerAsync();
        }
        private void AddCachedRegion(IWineRegion region) {
            WaitForWorker();
            worker = new BackgroundWorker();
            worker.DoWork += delegate(object s, DoWorkEventArgs dwe) {
                SqLiteDal dal = new SqLiteDal();
                // Sends a one-item array, so a single region is inserted per call.
                dwe.Result = dal.AddWineRegions(new IWineRegion[] { region }, null);
            };
            worker.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs rwe) {
                if (rwe.Error != null) {
                    DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ErrorSavingFmt", rwe.Error.Message), I18nUtils.GetString("Errors", "Error"));
                }
            };
            worker.RunWorkerAsync();
        }
        private void AddCachedCountry(string countryName) {
            // The check uses the collection's default string equality, which is case-sensitive, so
            // "France" and "france" would both be added.
            if (!Countries.Contains(countryName)) {
                Countries.Add(countryName);
            }
        }
        private bool ValidateItem(IWineRegion item) {
            bool isValid = true;

            // A null or empty name shows the NameIsRequired alert and returns false; any other
            // name is accepted.
            if (string.IsNullOrEmpty(item.RegionName)) {
                DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "NameIsRequired"), I18nUtils.GetString("Errors", "Error"));
                isValid = false;
            }

            return isValid;
        }
#region Commands

#region Add/Delete

        private void CanExecuteDelete(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = IsLoaded && dgRegions.SelectedItem != null;
        }

        private void regions_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
            // Only Remove actions are handled, and only the first removed item is deleted.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove && e.OldItems.Count > 0) {
                IWineRegion region = e.OldItems[0] as IWineRegion;
                DeleteRegion(region);
            }
        }

        private void DeleteRegion(IWineRegion region) {
            // Nothing is asked or deleted while the window is not loaded.
            if (!IsLoaded) {
                return;
            }
            // The dialog defaults to No, so the region is deleted only if the user chooses Yes.
            if (DialogBox.Show(this, I18nUtils.GetString("Strings", "DeleteRegionPrompt"),
                I18nUtils.GetString("Strings", "ConfirmDeletion"), DialogBoxType.YesNo, DialogBoxIcon.Question, DialogBoxButton.No)
                == DialogBoxButton.Yes) {
                    WaitForWorker();
                    worker = new System.ComponentModel.BackgroundWorker();
                    worker.DoWork += delegate(object s, DoWorkEventArgs dwe) {
                        SqLiteDal dal = new SqLiteDal();
                        dal.DeleteWineRegion(region);
                    };
                    worker.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs rwe) {
                        if (rwe.Error != null) {
                            DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ErrorDeletingFmt", rwe.Error.Message), I18nUtils.GetString("Errors", "Error"));
                        }
                    };
                    worker.RunWorkerAsync();
            } else {
                // On No the grid row is already gone, so the list is reloaded from the database
                // and the region shows again.
                NavigationCommands.Refresh.Execute(null, this);
            }
        }
#endregion
#region Data Modification Commands

        private void CanAlwaysExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }

        private void IsRegionSelected(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = IsLoaded && dgRegions.SelectedItem != null;
        }

#endregion
#endregion
#region Hacks
        #region DataGridCell Focus via Tab / Shift-Tab (See https://connect.microsoft.com/VisualStudio/feedback/details/342135/wpf-datagrid-cell-controltemplate-enable-editing-when-pressing-tab)

        // Select a row when any cells within the row receives focus
        private void DataGridCell_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            // Find the existing DataGridRow
            DataGridCell dgc = sender as DataGridCell;
            // Editing and read-only cells are skipped, so a click inside an open editor acts as
            // usual.
            if (dgc != null && !dgc.IsEditing && !dgc.IsReadOnly) {
                if (!dgc.IsFocused) {
                    dgc.Focus();
                }
                DataGrid dg = Galrador.WPF.WPFUtils.FindVisualParent<DataGrid>(dgc);
                if (dg != null) {
                    // In cell or mixed selection modes the cell itself is selected; in full-row
                    // mode its parent row is selected.
                    if (dg.SelectionUnit != DataGridSelectionUnit.FullRow) {
                        if (!dgc.IsSelected) {
                            dgc.IsSelected = true;
                        }
                    } else {
                        DataGridRow dgr = Galrador.WPF.WPFUtils.FindVisualParent<DataGridRow>(dgc);
                        if (dgr != null && !dgr.IsSelected) {
                            dgr.IsSelected = true;
                        }
                    }
                }
            }
        }

        // Set focus to the TextBox in a cell when it receives focus
        private void DataGridCell_GotFocus(object sender, RoutedEventArgs routedEventArgs) {
            DataGridCell cell = sender as DataGridCell;
            // Sends focus on to the text box, if there is one, so a cell reached by Tab can be
            // typed into.
            TextBox tb = Galrador.WPF.WPFUtils.FindVisualChild<TextBox>(cell);
            if (tb != null) {
                tb.Focus();
            }
        }        
        #endregion
        #region Select text when TextBox in a DataGridCell receives focus
        protected void txt_GotFocus(object sender, EventArgs e) {
            TextBox tb = sender as TextBox;
            if (tb != null) {
                tb.Focus();
                // Attached to both GotFocus and GotKeyboardFocus, so the text is selected however
                // the box gets focus.
                tb.SelectAll();
            }
        }
        protected void txt_LostFocus(object sender, EventArgs e) {
            TextBox tb = sender as TextBox;
            DataGrid dg = Helper.FindVisualParent<DataGrid>(tb);
            if (dg != null) {
                // Committing the whole row raises RowEditEnding, so each time the text box loses
                // focus a save starts.
                dg.CommitEdit(DataGridEditingUnit.Row, true);
            }

        }
        #endregion
        #region Put focus on textbox when cell becomes editable
        private void dgRegions_PreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e) {
            // Only editing elements that contain a TextBox get keyboard focus; other editors keep
            // WPF's default focus.
            UIElement textBox = WPFUtils.FindVisualChild<TextBox>(e.EditingElement);
            if (textBox != null) {
                Keyboard.Focus(textBox);
            }
        }
        #endregion
        #region Begin editing a DataGridCell on double click and F2 hack
        // Begin editing the current cell on double-click
        private void dgRegions_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            DataGridCell cell = sender as DataGridCell;
            // Finds the grid that holds the clicked cell and raises the Properties command on it.
            DataGrid grid = Galrador.WPF.WPFUtils.FindVisualParent<DataGrid>(cell);
            ApplicationCommands.Properties.Execute(null, grid);
        }
        private void dgRegions_PreviewKeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Delete) {
                DataGrid dg = sender as DataGrid;
                // The Delete key removes the row only when no cell is in edit mode, so inside a
                // text box it still deletes characters; removing the row then leads to the
                // DeleteRegion prompt.
                if (!Helper.IsEditing(dg)) {
                    ApplicationCommands.Delete.Execute(null, dg);
                }
            }
        }
        #endregion
        #region Updating DataGrid.CurrentCell via right mouse up

        void dgRegions_MouseRightButtonUp(object sender, MouseEventArgs e) {
            DependencyObject dep = (DependencyObject) e.OriginalSource;

            // Climbs the visual tree from the element that was clicked until it reaches a cell; a
            // click outside any cell stops at null and returns.
            while ((dep != null) && !(dep is DataGridCell)) {
                dep = VisualTreeHelper.GetParent(dep);
            }

            if (dep == null)
                return;

            if (dep is DataGridCell) {
                DataGridCell cell = (dep as DataGridCell);
                cell.Focus();

                // Keeps climbing from the cell to its row, so the row's data item can become the
                // selection and the right-clicked row is the one commands act on.
                while ((dep != null) && !(dep is DataGridRow)) {
                    dep = VisualTreeHelper.GetParent(dep);
                }

                DataGridRow row = (dep as DataGridRow);
                DataGrid grid = WPFUtils.FindVisualParent<DataGrid>(row);
                grid.SelectedItem = row.DataContext;
            }
        }
        #endregion
        #region Show/Hide additional NewItemPlaceholder fields        
        private void dgRegions_LoadingRow(object sender, DataGridRowEventArgs e) {
            if (_defaultRowControlTemplate == null) {
                _defaultRowControlTemplate = e.Row.Template;
            }

            // Placeholder rows get the NewWineRegionRow template, which shows only a gray prompt;
            // UpdateLayout applies it at once.
            if (e.Row.Item == CollectionView.NewItemPlaceholder) {
                e.Row.Template = _newRowControlTemplate;
                e.Row.UpdateLayout();
            }
        }

        private void dgRegions_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            DataGridRow dgr = sender as DataGridRow;
            // Acts only on a placeholder row that still shows the prompt template: it puts the
            // normal template back, then makes the row current and edits its first cell.
            if (dgr.Item == CollectionView.NewItemPlaceholder &&
                dgr.Template == _newRowControlTemplate) {
                dgr.Template = _defaultRowControlTemplate;
                dgr.UpdateLayout();

                DataGrid dg = WPFUtils.GetParentOfType(dgr, typeof(DataGrid)) as DataGrid;
                dg.CurrentItem = dgr.Item;

                DataGridCell dgc = Helper.GetCell(dg, dg.Items.IndexOf(dgr.Item), 0);
                dgc.Focus();
                dg.BeginEdit();
            }
        }
#endregion

#endregion
#region Shared Functions
        private void IsWorkerBusy(object sender, CanExecuteRoutedEventArgs e) {
            // Refresh is allowed only after loading and while no background operation is running.
            e.CanExecute = IsLoaded && (worker == null || !worker.IsBusy);
        }
        private void WaitForWorker() {
            WPFUtils.WaitForWorker(worker);
        }
        private void CloseWindow(object sender, ExecutedRoutedEventArgs e) {
            this.Close();
        }
        private void ShowHelp(object sender, ExecutedRoutedEventArgs e) {
            Galrador.WPF.WPFUtils.OpenHelp("Wine.Regions.html");
        }
#endregion
    }
}
