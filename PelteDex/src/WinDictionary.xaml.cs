/*
 * The glossary window loads every definition from the SQLite store into a grid sorted by term,
 * filters the rows by term and definition text, and adds, edits and deletes entries. Every
 * database call runs on a BackgroundWorker kept in the single worker field. Each operation first
 * waits for the previous worker and then replaces it, so store calls run one after another. Add
 * and edit reload the whole list when they finish, which rebuilds the grid's view. Each reload
 * then reapplies the filters.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls.Primitives;
using PelteDex.DAL;
using PelteDex.Shared;
using Galrador.UI;
using Galrador.WPF;
using Xceed.Wpf.DataGrid;

namespace PelteDex
{
    /// <summary>
    /// Interaction logic for WinDictionary.xaml
    /// </summary>
    public partial class WinDictionary : Window
    {
        /// <summary>
        /// The one worker shared by every background operation. Each operation waits on it before
        /// assigning a new one.
        /// </summary>
        private BackgroundWorker worker;

        public WinDictionary()
        {
            InitializeComponent();
        }

        public WinDictionary(String term)
            : this()
        {
            // Setting the filter text here fires UpdateFilters, which returns early because the
            // window is not loaded yet. The filter takes effect when the first load completes.
            txtTermFilter.Text = term;
        }

        #region Load and Unload

        private void LoadDefinitions(object sender, EventArgs e)
        {
            LoadDefinitions();
        }


        /// <summary>
        /// A double-click anywhere on the grid raises Properties, which runs EditTerm on the
        /// selected row when one is selected.
        /// </summary>
        private void dgSubs_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            ApplicationCommands.Properties.Execute(null, this);
        }

        /// <summary>
        /// Builds the full collection off the UI thread. On completion it wraps the collection in a
        /// new DataGridCollectionView sorted by Term, hooks removal to deletion, enables the grid
        /// and selects the first row if there is one.
        /// </summary>
        private void LoadDefinitions()
        {
            //Wait until previous work is finished
            WPFUtils.WaitForWorker(worker);

            worker = new BackgroundWorker();
            worker.DoWork += (s, dwe) =>
            {
                ObservableCollection<ObservableDefinition> defs = new ObservableCollection<ObservableDefinition>();
                SqLiteDal dal = new SqLiteDal();
                List<IDefinition> terms = dal.GetDefinitions();
                foreach (IDefinition term in terms)
                {
                    defs.Add(new ObservableDefinition(term));
                }
                dwe.Result = defs;
            };
            worker.RunWorkerCompleted += (s, rwe) =>
            {
                // On error the grid stays disabled and keeps its previous view.
                if (rwe.Error != null)
                {
                    DialogBox.ShowAlert(this, rwe.Error.Message,  I18nUtils.GetString("Errors", "ErrorLoading"));
                }
                else if (rwe.Result is ObservableCollection<ObservableDefinition>)
                {
                    ObservableCollection<ObservableDefinition> defs = rwe.Result as ObservableCollection<ObservableDefinition>;
                    DataGridCollectionView view = new DataGridCollectionView(defs);
                    // When a row is removed through this view, view_ItemRemoved also deletes that
                    // definition from the store.
                    view.RemovingItem += new EventHandler<DataGridRemovingItemEventArgs>(view_ItemRemoved);
                    view.SortDescriptions.Add(new SortDescription("Term", ListSortDirection.Ascending));
                    dgItems.ItemsSource = view;
                    dgItems.IsEnabled = true;
                    if (defs.Count > 0)
                        dgItems.SelectedIndex = 0;
                }
                // Runs after every load, successful or not, so the current filter text applies to
                // the fresh view.
                UpdateFilters(this, EventArgs.Empty);
            };

            // The grid is disabled while loading and enabled again only when a collection arrives.
            dgItems.IsEnabled = false;
            worker.RunWorkerAsync();
        }

        #endregion

        #region Commands

        private void CanAlwaysExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void AddTerm(object sender, RoutedEventArgs e)
        {
            WinAddDefinition win = new WinAddDefinition();
            win.Owner = this;
            // A dialog that is closed or cancelled returns null or false, and nothing is saved.
            if (! win.ShowDialog().GetValueOrDefault(false))
                return;

            ObservableDefinition def = win.Definition;

            //Wait until previous work is finished
            WPFUtils.WaitForWorker(worker);

            worker = new BackgroundWorker();
            worker.DoWork += (s, dwe) =>
            {
                SqLiteDal dal = new SqLiteDal();
                dal.AddDefinitions(new IDefinition[] { def }, null);
            };
            worker.RunWorkerCompleted += (s, rwe) =>
            {
                if (rwe.Error != null)
                {
                    DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ErrorSaving", rwe.Error.Message),  I18nUtils.GetString("Errors", "Error")); 
                }
                else if (rwe.Result != null)
                {
                    DialogBox.Show(this, rwe.Result.ToString(),  I18nUtils.GetString("Errors", "Error"), DialogBoxType.BlackAndWhite, DialogBoxIcon.Info);
                }
                // The list reloads even after an error, so the grid shows what the store actually
                // holds.
                LoadDefinitions();
            };

            worker.RunWorkerAsync();
        }

        private void EditTerm(object sender, RoutedEventArgs e)
        {
            ObservableDefinition def = dgItems.SelectedItem as ObservableDefinition;

            // Nothing happens without a selection, although IsItemSelected normally keeps the
            // command disabled in that case.
            if (def == null)
                return;

            WinAddDefinition win = new WinAddDefinition(def);
            win.Owner = this;
            if (! win.ShowDialog().GetValueOrDefault(false))
                return;

            // The definition returned by the dialog is the one written to the store.
            ObservableDefinition newDef = win.Definition;

            //Wait until previous work is finished
            WPFUtils.WaitForWorker(worker);

            worker = new BackgroundWorker();
            worker.DoWork += (s, dwe) =>
            {
                SqLiteDal dal = new SqLiteDal();
                dal.EditDefinition(newDef);
            };
            worker.RunWorkerCompleted += (s, rwe) =>
            {
                if (rwe.Error != null)
                {
                    DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ErrorSaving", rwe.Error.Message),  I18nUtils.GetString("Errors", "Error")); 
                }
                // The list reloads whether the save succeeded or failed.
                LoadDefinitions();
            };

            worker.RunWorkerAsync();
        }


        private void IsItemSelected(object sender, CanExecuteRoutedEventArgs e)
        {
            // This check also gates Refresh, so Refresh stays disabled whenever no row is
            // selected.
            e.CanExecute = this.IsLoaded && (dgItems.SelectedItem != null);
        }

        private void ConfirmDelete(object sender, CancelRoutedEventArgs e)
        {
            ObservableDefinition term = dgItems.SelectedItem as ObservableDefinition;

            if (term == null)
                return;

            // The question defaults to No. Any answer other than Yes cancels the grid's deletion,
            // so the row stays.
            if (DialogBox.Show(this, I18nUtils.GetString("Strings", "DeleteTermPromptFmt", term.Term),  I18nUtils.GetString("Strings", "ConfirmRemoval"), DialogBoxType.YesNo, DialogBoxIcon.Question, DialogBoxButton.No) != DialogBoxButton.Yes)
            {
                e.Cancel = true;
            }
        }

        private void view_ItemRemoved(object sender, DataGridRemovingItemEventArgs e)
        {
            // The item the view reports as removed is handed to the
            // background delete.
            ObservableDefinition term = e.Item as ObservableDefinition;
            DeleteTerm(term);
        }

        private void DeleteTerm(object sender, RoutedEventArgs e)
        {
            ObservableDefinition term = dgItems.SelectedItem as ObservableDefinition;

            DeleteTerm(term);
            // LoadDefinitions first waits on the delete worker started just above, so the reload
            // reflects the deletion.
            LoadDefinitions();
        }

        /// <summary>
        /// A null definition is ignored. On failure this only shows an alert; it does not reload,
        /// and callers decide whether to reload.
        /// </summary>
        private void DeleteTerm(ObservableDefinition def)
        {
            if (def != null)
            {
                //Wait until previous work is finished
                WPFUtils.WaitForWorker(worker);

                worker = new BackgroundWorker();
                worker.DoWork += (s, dwe) =>
                {
                    SqLiteDal dal = new SqLiteDal();
                    dal.DeleteDefinition(def);
                };
                worker.RunWorkerCompleted += (s, rwe) =>
                {
                    if (rwe.Error != null)
                    {
                        DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ErrorDeletingFmt", rwe.Error.Message),  I18nUtils.GetString("Errors", "Error")); 
                    }
                };
                worker.RunWorkerAsync();
            }
        }

        #endregion

        #region Term Filters

        private void UpdateFilters(object sender, SelectionChangedEventArgs e)
        {
            UpdateFilters(null, EventArgs.Empty);
        }

        /// <summary>
        /// Rebuilds the view's Filter from the current texts, then tries to keep the previously
        /// selected index.
        /// </summary>
        private void UpdateFilters(object sender, EventArgs e)
        {
            if (!this.IsLoaded || dgItems.ItemsSource == null)
                return;

            DataGridCollectionView view = dgItems.ItemsSource as DataGridCollectionView;
            int currentIndex = dgItems.SelectedIndex;
            // Both texts are trimmed. An empty text skips that field's test entirely.
            String term = txtTermFilter.Text.Trim();
            String definition = txtDefinitionFilter.Text.Trim();

            // The trimmed texts are captured when this runs, so every text change rebuilds the
            // filter. The combo choices are read each time a row is tested.
            view.Filter = (obj) =>
            {
                IDefinition def = obj as IDefinition;

                // Example: with "Starts with" and the text "sau", "Sauce" passes and "Hollandaise
                // sauce" fails. With "Contains", both pass. An index outside 0 to 2 applies no
                // term test.
                if (term.Length > 0)
                {
                    switch (cboTermFilter.SelectedIndex)
                    {
                        case 0: //"Starts with"
                            if (!def.Term.StartsWith(term, StringComparison.InvariantCultureIgnoreCase))
                                return false;
                            break;
                        case 1: //"EndsWith":
                            if (!def.Term.EndsWith(term, StringComparison.InvariantCultureIgnoreCase))
                                return false;
                            break;
                        case 2: //"Contains":
                            // Both sides are lowercased because string.Contains compares ordinally
                            // and has no comparison argument.
                            if (!def.Term.ToLowerInvariant().Contains(term.ToLowerInvariant()))
                                return false;
                            break;
                    }
                }


                // The definition test runs only for rows that passed the term test, so both
                // conditions must hold. This combo starts on Contains.
                if (definition.Length > 0)
                {
                    switch (cboDefinitionFilter.SelectedIndex)
                    {
                        case 0: //"Starts with"
                            if (!def.Definition.StartsWith(definition, StringComparison.InvariantCultureIgnoreCase))
                                return false;
                            break;
                        case 1: //"EndsWith":
                            if (!def.Definition.EndsWith(definition, StringComparison.InvariantCultureIgnoreCase))
                                return false;
                            break;
                        case 2: //"Contains":
                            if (!def.Definition.ToLowerInvariant().Contains(definition.ToLowerInvariant()))
                                return false;
                            break;
                    }
                }
                return true;
            };

            // If the filtered list has no row at the old index, for example index 5 with only 3
            // rows left, selection falls back to the first row. An old index of -1 stays -1.
            if (dgItems.Items.Count > currentIndex)
                dgItems.SelectedIndex = currentIndex;
            else
                dgItems.SelectedIndex = 0;
        }

        #endregion

        #region Other Methods

        private void OpenContributors(object sender, RoutedEventArgs e)
        {
            // Opens the contributors page through the shell, normally in the default browser.
            System.Diagnostics.Process.Start("http://www.recipes.example/contributors");

        }

        #endregion
    }
}
