/*
 * Lets the user browse substitutions read from a SQLite database, narrow them with the ingredient,
 * quantity and measurement controls, and add, edit or delete entries through dialogs and routed
 * commands. All database work runs on one shared BackgroundWorker field: each operation passes the
 * current worker to WPFUtils.WaitForWorker, creates a new worker and starts it, and its completion
 * handler runs back on the UI thread. On load, measurements are fetched first to fill the
 * measurement combo box, and only then are substitutions loaded. Every successful load rebuilds
 * the grid's DataGridCollectionView and reapplies the filters, and adds and edits end by
 * reloading.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using PelteDex.DAL;
using PelteDex.Shared;
using Galrador;
using Galrador.UI;
using Galrador.WPF;
using Xceed.Wpf.DataGrid;

namespace PelteDex
{
    /// <summary>
    /// Interaction logic for WinSubstitutions.xaml
    /// </summary>
    public partial class WinSubstitutions : Window
    {
        /// <summary>
        /// Shared by every background operation, so it is always replaced rather than reused, and
        /// only after WaitForWorker has been given the previous one.
        /// </summary>
        private BackgroundWorker worker;

        public WinSubstitutions()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Instantiates a new instance.
        /// </summary>
        /// <param name="ingredient">An ingredient to filter the list of
        /// substitutions to.</param>
        public WinSubstitutions(IIngredient ingredient)
        {
            InitializeComponent();
            // These values only pre-fill the filter controls; they take effect when a later load
            // finishes, because UpdateFilters returns early until the window is loaded and the
            // grid has items.
            txtIngredientFilter.Text = ingredient.Name;
            txtQuantity.Text = ingredient.Quantity.ToString();
            cboMeasurement.SelectedValue = ingredient.Measurement;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Fetches the measurement list first, and the completion handler then starts the
            // substitution load, so the two jobs never run at once.
            worker = new BackgroundWorker();
            worker.DoWork += (s, dwe) =>
            {
                SqLiteDal db = new SqLiteDal();
                dwe.Result = db.GetMeasurements();
            };

            worker.RunWorkerCompleted += (s, rwe) =>
            {
                if (rwe.Error != null)
                {
                    DialogBox.ShowAlert(this, rwe.Error.Message,
                        I18nUtils.GetString("Errors", "Error"));
                    // Returning here skips LoadSubstitutions, so the grid stays empty after a
                    // measurement error.
                    return;
                }

                IList<String> measurements = rwe.Result as IList<String>;
                if (measurements != null)
                {
                    ObservableCollection<String> mList = 
                        new ObservableCollection<string>(measurements);
                    // A blank entry at the top lets the user pick no measurement.
                    mList.Insert(0, "");
                    ObjectDataProvider mProvider = 
                        FindResource("measurementProvider") as ObjectDataProvider;
                    CollectionBinder mBinder = mProvider.ObjectInstance as CollectionBinder;
                    // The combo box binds to Collection on this CollectionBinder through the
                    // ObjectDataProvider, so assigning the collection here is what fills the list.
                    mBinder.Collection = mList;
                }

                LoadSubstitutions();
            };

            worker.RunWorkerAsync();
        }

        private void dgSubs_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Double-clicking a row opens the same edit dialog as the Edit button, and it still
            // goes through IsItemSelected.
            ApplicationCommands.Properties.Execute(null, this);
        }

        /// <summary>
        /// Reads every substitution, wraps each one as an ObservableSubstitution, and replaces the
        /// grid's items source with a fresh view sorted by Ingredient ascending.
        /// </summary>
        private void LoadSubstitutions()
        {
            WPFUtils.WaitForWorker(worker);
            worker = new BackgroundWorker();

            worker.DoWork += (s, dwe) =>
            {
                List<ObservableSubstitution> subs = new List<ObservableSubstitution>();
                SqLiteDal db = new SqLiteDal();
                List<ISubstitution> dbSubs = db.GetSubstitutions();
                foreach (ISubstitution dbSub in dbSubs)
                {
                    subs.Add(new ObservableSubstitution(dbSub));
                }

                dwe.Result = subs;
            };

            worker.RunWorkerCompleted += (s, rwe) =>
            {
                if (rwe.Error != null)
                {
                    DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ErrorLoadingRecipesFmt", rwe.Error.Message),
                        I18nUtils.GetString("Errors", "Error"));
                }
                else if (rwe.Result is List<ObservableSubstitution>)
                {
                    ObservableCollection<ObservableSubstitution> subs =
                        new ObservableCollection<ObservableSubstitution>(rwe.Result as List<ObservableSubstitution>);
                    DataGridCollectionView view = new DataGridCollectionView(subs);
                    // Rows removed through the grid's own delete gesture are deleted from the
                    // database by view_ItemRemoved after ConfirmDelete lets them through.
                    view.RemovingItem += new EventHandler<DataGridRemovingItemEventArgs>(view_ItemRemoved);
                    view.SortDescriptions.Add(
                        new System.ComponentModel.SortDescription("Ingredient", 
                        System.ComponentModel.ListSortDirection.Ascending));
                    dgSubs.ItemsSource = view;
                    dgSubs.IsEnabled = true;

                    if (subs.Count > 0)
                    {
                        dgSubs.SelectedIndex = 0;
                    }
                }

                // Runs after both errors and successes, so filter text typed during the load, or
                // set by the ingredient constructor, is applied as soon as items are present.
                UpdateFilters(this, EventArgs.Empty);
            };

            // The grid stays disabled until a load succeeds, so the user cannot act on rows that
            // are about to be replaced.
            dgSubs.IsEnabled = false;
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Used to mark commands as executable in all situations.
        /// </summary>
        private void CanAlwaysExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void AddSubstitution(object sender, RoutedEventArgs e)
        {
            WinAddSubstitute winAdd = new WinAddSubstitute();
            winAdd.Owner = this;
            if (winAdd.ShowDialog() != true)
            {
                return;
            }

            // Read before the worker starts, so the background lambda captures the saved object
            // and never touches the dialog.
            ObservableSubstitution sub = winAdd.Substitution;

            WPFUtils.WaitForWorker(worker);
            worker = new BackgroundWorker();
            worker.DoWork += (s, dwe) =>
            {
                SqLiteDal db = new SqLiteDal();
                dwe.Result = db.AddSubstitutions(new SubstitutionBase[] { sub }, null);
            };

            worker.RunWorkerCompleted += (s, rwe) =>
            {
                if (rwe.Error != null)
                {
                    DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ErrorSaving", rwe.Error.Message),
                        I18nUtils.GetString("Errors", "Error"));
                }
                else if (rwe.Result != null)
                {
                    DialogBox.Show(this, rwe.Result.ToString(), I18nUtils.GetString("Errors", "Error"),
                        DialogBoxType.General, DialogBoxIcon.Warning);
                }

                // Reloads even after a save error, so the grid always matches what is in the
                // database.
                LoadSubstitutions();
            };

            worker.RunWorkerAsync();
        }

        private void EditSubstitution(object sender, RoutedEventArgs e)
        {
            ObservableSubstitution sub = dgSubs.SelectedItem as ObservableSubstitution;
            if (sub == null)
            {
                return;
            }

            WinAddSubstitute winAdd = new WinAddSubstitute(sub);
            winAdd.Owner = this;
            if (winAdd.ShowDialog() != true)
            {
                return;
            }

            // The dialog is given the selected row, and whatever Substitution it returns is
            // written with EditSubstitution.
            ObservableSubstitution newSub = winAdd.Substitution;

            WPFUtils.WaitForWorker(worker);
            worker = new BackgroundWorker();
            worker.DoWork += (s, dwe) =>
            {
                SqLiteDal db = new SqLiteDal();
                db.EditSubstitution(newSub);
            };

            worker.RunWorkerCompleted += (s, rwe) =>
            {
                if (rwe.Error != null)
                {
                    DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ErrorSaving", rwe.Error.Message),
                        I18nUtils.GetString("Errors", "Error"));
                }

                LoadSubstitutions();
            };

            worker.RunWorkerAsync();
        }

        private void IsItemSelected(object sender, CanExecuteRoutedEventArgs e)
        {
            // IsLoaded is checked first because WPF can query CanExecute before the grid is ready.
            e.CanExecute = this.IsLoaded && dgSubs.SelectedItem != null;
        }

        private void ConfirmDelete(object sender, CancelRoutedEventArgs e)
        {
            if (dgSubs.SelectedItems.Count == 0)
            {
                return;
            }

            // No is the default button, and any answer other than Yes cancels the grid's removal,
            // so the row stays and no database delete runs.
            if (DialogBox.Show(this, I18nUtils.GetString("Strings", "DeleteSelectedSubstitutionPrompt"),
                I18nUtils.GetString("Strings", "ConfirmRemoval"), DialogBoxType.YesNo, DialogBoxIcon.Message,
                DialogBoxButton.No) != DialogBoxButton.Yes)
            {
                e.Cancel = true;
            }
        }

        private void view_ItemRemoved(object sender, DataGridRemovingItemEventArgs e)
        {
            // The item is read from the event, before the view removes it.
            ObservableSubstitution sub = e.Item as ObservableSubstitution;
            DeleteSubstitution(sub);
        }

        private void DeleteSubstitution(object sender, RoutedEventArgs e)
        {
            ObservableSubstitution sub = dgSubs.SelectedItem as ObservableSubstitution;
            // The delete runs on the worker, and LoadSubstitutions then waits on that same worker
            // before it reloads, so the reload comes after the delete.
            DeleteSubstitution(sub);
            LoadSubstitutions();
        }

        /// <summary>
        /// Does nothing for null; it deletes in the background and shows an error on failure, but
        /// never refreshes the grid itself, which its callers handle.
        /// </summary>
        private void DeleteSubstitution(ObservableSubstitution sub)
        {
            if (sub != null)
            {
                WPFUtils.WaitForWorker(worker);
                worker = new BackgroundWorker();
                worker.DoWork += (s, dwe) =>
                {
                    SqLiteDal db = new SqLiteDal();
                    db.DeleteSubstitution(sub);
                };

                worker.RunWorkerCompleted += (s, rwe) =>
                {
                    if (rwe.Error != null)
                    {
                        DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ErrorDeletingFmt", rwe.Error.Message),
                            I18nUtils.GetString("Errors", "Error"));
                    }
                };

                worker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Forwards selection changes from both combo boxes to the main filter routine.
        /// </summary>
        private void UpdateFilters(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            UpdateFilters(null, EventArgs.Empty);
        }

        /// <summary>
        /// Builds a new filter from the current control values and assigns it to the view, which
        /// reevaluates every row; the selected index is kept when it is still in range.
        /// </summary>
        private void UpdateFilters(object sender, EventArgs e)
        {
            if (!this.IsLoaded || dgSubs.ItemsSource == null)
            {
                return;
            }

            DataGridCollectionView view = dgSubs.ItemsSource as DataGridCollectionView;
            int selIndex = dgSubs.SelectedIndex;
            string quantityText = txtQuantity.Text.Trim();

            double temp = -1;
            // Text that is not a number, such as an empty box showing the Any watermark, gives
            // null, and the quantity test is then skipped entirely.
            double? quantity = double.TryParse(quantityText, out temp) ? temp : (double?)null;
            string ingredient = txtIngredientFilter.Text.Trim();
            // Captured once per call, while the match mode is read from cboIngredientFilter inside
            // the filter each time it runs.
            string measurement = Convert.ToString(cboMeasurement.SelectedValue).ToLowerInvariant();

            view.Filter = (obj) =>
            {
                ISubstitution sub = obj as ISubstitution;

                // Starts with and Ends with compare ignoring case; Contains lowercases both sides.
                // With "egg" typed, "Eggs" passes Starts with but fails Ends with.
                if (ingredient.Length > 0 )
                {
                    switch (cboIngredientFilter.SelectedIndex)
                    {
                        case 0: // Starts
                            if (!sub.Ingredient.StartsWith(ingredient, StringComparison.InvariantCultureIgnoreCase))
                            {
                                return false;
                            }
                            break;

                        case 1: // Ends;
                            if (!sub.Ingredient.EndsWith(ingredient, StringComparison.InvariantCultureIgnoreCase))
                            {
                                return false;
                            }
                            break;

                        case 2: // Contains
                            if (!sub.Ingredient.ToLowerInvariant().Contains(ingredient.ToLowerInvariant()))
                            {
                                return false;
                            }
                            break;
                    }
                }

                // Applies only when both the row and the filter have a quantity. Example: with
                // quantity "2" and measurement "cup", a row of 2 cups passes, 3 cups fails on
                // quantity, and 2 tbsp fails on measurement.
                if (sub.Quantity != null && quantity != null)
                {
                    // The row's measurement is lowercased and must contain the lowercased
                    // selected measurement text.
                    if (sub.Measurement.ToLowerInvariant().Contains(measurement))
                    {
                        if (sub.Quantity.Value != quantity.Value)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }

                return true;
            };

            // Keeps the previous row index when the filtered list is still long enough. Example:
            // with index 5 selected and only 3 rows left after filtering, the selection moves to
            // 0.
            if (dgSubs.Items.Count > selIndex)
            {
                dgSubs.SelectedIndex = selIndex;
            }
            else
            {
                dgSubs.SelectedIndex = 0;
            }
        }

        private void OpenContributors(object sender, RoutedEventArgs e)
        {
            // Opens the contributors page in the system's default handler for the address.
            System.Diagnostics.Process.Start("http://www.recipeapp.example/contributors");
        }
    }
}
