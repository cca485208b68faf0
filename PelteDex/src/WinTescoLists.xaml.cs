/*
 * Lists saved shopping baskets from the local SQLite store so one can be opened or deleted.
 * Loading and deleting each run on a BackgroundWorker kept in the worker field. Before a new job
 * replaces that field, the current worker is passed to WaitForWorker. The Refresh command runs on
 * load, and an empty result shows an alert and closes the window. Open only sets the dialog
 * result, so the choice is left in SelectedBasket, which the combo box keeps in step with its
 * selection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using PelteDex.Core;
using PelteDex.DAL;
using PelteDex.Shared;
using Galrador.WPF;

namespace PelteDex
{
    /// <summary>
    /// Interaction logic for WinTescoLists.xaml
    /// </summary>
    public partial class WinTescoLists : Window
    {
        /// <summary>
        /// Loading and deleting share this field so IsWorkerBusy can disable Refresh while either
        /// job runs; it is null until the first job starts.
        /// </summary>
        BackgroundWorker worker;
        public WinTescoLists()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Holds the baskets shown in the combo box; LoadBaskets replaces the whole collection
        /// rather than adding to it.
        /// </summary>
        public static readonly DependencyProperty BasketsProperty =
            DependencyProperty.Register("Baskets",
                typeof(ObservableCollection<TescoBasketBase>),
                typeof(WinTescoLists),
                new UIPropertyMetadata(new ObservableCollection<TescoBasketBase>()));

        public ObservableCollection<TescoBasketBase> Baskets
        {
            get { return GetValue(BasketsProperty) as ObservableCollection<TescoBasketBase>; }
            set { SetValue(BasketsProperty, value); }
        }

        public static readonly DependencyProperty SelectedBasketProperty =
            DependencyProperty.Register("SelectedBasket",
                typeof(TescoBasketBase),
                typeof(WinTescoLists),
                new UIPropertyMetadata(null));

        /// <summary>
        /// Bound to the combo box's SelectedItem, which binds two-way by default, so it follows the
        /// user's choice and stays set when Open closes the dialog.
        /// </summary>
        public TescoBasketBase SelectedBasket
        {
            get { return GetValue(SelectedBasketProperty) as TescoBasketBase; }
            set { SetValue(SelectedBasketProperty, value); }
        }

        #region Events

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            NavigationCommands.Refresh.Execute(null, this);
        }

        private void SetStatus(string message)
        {
            if (message == null)
            {
                prgStatus.Visibility = Visibility.Collapsed;
                lblStatus.Visibility = Visibility.Collapsed;
            }
            else
            {
                prgStatus.Visibility = Visibility.Visible;
                lblStatus.Visibility = Visibility.Visible;
                lblStatus.Text = message;
            }
        }

        private void IsItemSelected(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsLoaded && cboBasket.SelectedItem != null;
        }

        /// <summary>
        /// Refresh is allowed only when no job is running, which keeps a second load from starting
        /// over an active one.
        /// </summary>
        private void IsWorkerBusy(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsLoaded && (worker == null || !worker.IsBusy);
        }

        private void WaitForWorker()
        {
            WPFUtils.WaitForWorker(worker);
        }

        private void CloseWindow(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        private void ShowHelp(object sender, ExecutedRoutedEventArgs e)
        {
            WPFUtils.OpenHelp("Tesco.html");
        }

        private void Refresh(object sender, ExecutedRoutedEventArgs e)
        {
            LoadBaskets();
        }

        private void LoadBaskets()
        {
            WaitForWorker();
            // Set on the worker thread and read in RunWorkerCompleted after DoWork ends. It stays
            // null if loading fails, which is why the error branch returns before it is used.
            List<TescoBasketBase> baseBaskets = null;

            SetStatus(I18nUtils.GetString("Strings", "Loading"));
            worker = new BackgroundWorker();
            worker.DoWork += (s, dwe) =>
            {
                // The data access object is created inside DoWork, so all database work for this
                // job runs on the worker thread.
                var dal = new SqLiteDal();
                baseBaskets = dal.GetSavedBaskets();
            };

            worker.RunWorkerCompleted += (s, rwe) =>
            {
                SetStatus(null);
                if (rwe.Error != null)
                {
                    Galrador.UI.DialogBox.ShowAlert(this, rwe.Error.Message,
                        I18nUtils.GetString("Errors", "ErrorLoading"));
                    return;
                }

                Baskets = new ObservableCollection<TescoBasketBase>(baseBaskets);
                // With no saved baskets there is nothing to open or delete, so the user is told
                // and the window closes.
                if (Baskets.Count == 0)
                {
                    Galrador.UI.DialogBox.ShowAlert(this, I18nUtils.GetString("Strings", "NoBaskets"),
                                                  I18nUtils.GetString("Errors", "Error"));

                    Close();
                }
            };
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Pressing Delete in the combo box calls DeleteBasket directly with null event args. This
        /// skips the command's CanExecute check, so DeleteBasket falls back to the current
        /// selection.
        /// </summary>
        private void lst_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                e.Handled = true;
                DeleteBasket(this, null);
            }
        }
        
        private void DeleteBasket(object sender, ExecutedRoutedEventArgs e)
        {
            // A basket passed as the command parameter wins; otherwise the combo box selection is
            // used, and with neither nothing happens. When the key handler calls in, e is null, so
            // only the selection counts.
            var item = (e != null ? e.Parameter as TescoBasketBase : null) ?? cboBasket.SelectedItem as TescoBasketBase;
            if (item == null) return;
            // Deletion asks for confirmation with Yes as the default button; any other answer
            // leaves the basket in place.
            var db = Galrador.UI.DialogBox.Show(this, I18nUtils.GetString("Strings", "DeleteItemPrompt"),
                                              I18nUtils.GetString("Strings", "ConfirmDeletion"),
                                              Galrador.UI.DialogBoxType.YesNo,
                                              Galrador.UI.DialogBoxIcon.Question,
                                              Galrador.UI.DialogBoxButton.Yes);
            if (db == Galrador.UI.DialogBoxButton.Yes)
            {
                WaitForWorker();

                worker = new BackgroundWorker();
                worker.DoWork += (s, dwe) =>
                                     {
                                         var dal = new SqLiteDal();
                                         dal.DeleteSavedBasket(item);
                                     };

                // Only a failure gets a message, built from the ErrorDeletingFmt string and the
                // exception text; a success hides the status and removes the basket from the list.
                worker.RunWorkerCompleted += (s, rwe) =>
                                                 {
                                                     SetStatus(null);
                                                     if (rwe.Error != null)
                                                     {
                                                         Galrador.UI.DialogBox.ShowAlert(this,
                                                                                       I18nUtils.GetString(
                                                                                           "Errors", "ErrorDeletingFmt",
                                                                                           rwe.Error.Message),
                                                                                       I18nUtils.GetString("Errors",
                                                                                                           "Error"));
                                                     }
                                                     else
                                                     {
                                                         Baskets.Remove(item);
                                                     }
                                                 };
                SetStatus(I18nUtils.GetString("Errors", "Loading"));
                worker.RunWorkerAsync();
            }

        }

        /// <summary>
        /// Setting DialogResult closes the window and returns true to the ShowDialog caller. No
        /// selection check is made here, since Open has no CanExecute handler.
        /// </summary>
        private void OpenBasket(object sender, ExecutedRoutedEventArgs e)
        {
            DialogResult = true;
        }
        #endregion

    }
}
