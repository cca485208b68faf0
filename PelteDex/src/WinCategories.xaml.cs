/*
 * Loads the saved categories into the list box and keeps them in step with the database as the
 * user adds, renames or deletes them. Each change first collects input or a confirmation on the UI
 * thread. It then runs the SqLiteDal call on a BackgroundWorker and waits for it through
 * WPFUtils.WaitForWorker. Finally it executes NavigationCommands.Refresh, which the XAML command
 * binding routes to RefreshCategories. The first load on Loaded takes that same Refresh path.
 * IsItemSelected gates the Edit and Delete commands.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using System.ComponentModel;
using PelteDex.Shared;
using PelteDex.DAL;
using Galrador.UI;
using Galrador.WPF;

namespace PelteDex
{
    /// <summary>
    /// Interaction logic for WinCategories.xaml
    /// </summary>
    public partial class WinCategories : Window
    {
        public WinCategories()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Executing Refresh against this window reaches RefreshCategories through the command
            // binding, so the first load and every later reload share one code path.
            NavigationCommands.Refresh.Execute(null, this);
        }

        private void AddCategory(object sender, ExecutedRoutedEventArgs e)
        {
            WinInputDialog dlg = new WinInputDialog(
                I18nUtils.GetString("Strings", "AddCategory"),
                I18nUtils.GetString("Strings", "Name"))
            {
                Owner = this
            };
            // The null third argument means there is no category ID to set apart, so the new name
            // is checked against the existing categories as a whole.
            dlg.ValidateInput += delegate(){
                return WPFBLL.CheckExistingCategory(this, dlg.UserInput, null);
            };

            if (dlg.ShowDialog() == true)
            {
                BackgroundWorker bgw = new BackgroundWorker();
                // The category is built on the UI thread before the worker starts, and the DoWork
                // closure captures it.
                IRecipeCategory cat = new RecipeCategoryBase { Name = dlg.UserInput };
                bgw.DoWork += delegate(object s, DoWorkEventArgs dwe)
                {
                    SqLiteDal dal = new SqLiteDal();
                    dal.AddCategory(cat);
                };
                bgw.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs rwe)
                {
                    if (rwe.Error != null)
                    {
                        DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
                    }
                };
                bgw.RunWorkerAsync();
                // The reload is requested only after WaitForWorker returns for this worker, and
                // the refresh then starts a worker of its own.
                WPFUtils.WaitForWorker(bgw);
                NavigationCommands.Refresh.Execute(null, this);
            }
        }

        private void EditCategory(object sender, ExecutedRoutedEventArgs e)
        {
            // Through the command binding this handler runs only when IsItemSelected found an
            // IRecipeCategory, so selectedCat is set here.
            IRecipeCategory selectedCat = lstCategories.SelectedItem as IRecipeCategory;
            WinInputDialog dlg = new WinInputDialog(
                I18nUtils.GetString("Strings", "EditCategory"),
                I18nUtils.GetString("Strings", "Name"))
            {
                Owner = this,
                UserInput = selectedCat.Name
            };
            dlg.ValidateInput += delegate()
            {
                // Where the add path passes null, this passes the edited category's ID along with
                // the name, so the check can tell the category being renamed apart from the
                // others.
                return WPFBLL.CheckExistingCategory(this, dlg.UserInput, selectedCat.CategoryID);
            };

            if (dlg.ShowDialog() == true)
            {
                BackgroundWorker bgw = new BackgroundWorker();
                // The name is changed on the very object held in the list's ItemsSource. If the
                // save fails, the list still shows the new name until the refresh below replaces
                // the list.
                selectedCat.Name = dlg.UserInput;
                bgw.DoWork += delegate(object s, DoWorkEventArgs dwe)
                {
                    SqLiteDal dal = new SqLiteDal();
                    dal.EditCategory(selectedCat);
                };
                bgw.RunWorkerCompleted += delegate(object Fs, RunWorkerCompletedEventArgs rwe)
                {
                    if (rwe.Error != null)
                    {
                        DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
                    }
                };
                bgw.RunWorkerAsync();
                WPFUtils.WaitForWorker(bgw);
                NavigationCommands.Refresh.Execute(null, this);
            }
        }

        private void DeleteCategory(object sender, ExecutedRoutedEventArgs e)
        {
            IRecipeCategory selectedCat = lstCategories.SelectedItem as IRecipeCategory;
            // The && short-circuits: with no selection there is no prompt, and any answer but Yes
            // cancels the deletion.
            if (selectedCat != null && DialogBox.Show(this,
                I18nUtils.GetString("Strings", "ConfirmDeleteCategory"),
                I18nUtils.GetString("Strings", "ConfirmDeletion"),
                DialogBoxType.Question, DialogBoxIcon.On, DialogBoxButton.Yes | DialogBoxButton.No) == DialogBoxButton.Yes)
            {
                BackgroundWorker bgw = new BackgroundWorker();
                bgw.DoWork += delegate(object s, DoWorkEventArgs dwe)
                {
                    SqLiteDal dal = new SqLiteDal();
                    dal.DeleteCategory(selectedCat);
                };
                bgw.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs rwe)
                {
                    if (rwe.Error != null)
                    {
                        DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
                    }
                };
                bgw.RunWorkerAsync();
                WPFUtils.WaitForWorker(bgw);
                NavigationCommands.Refresh.Execute(null, this);
            }
        }

        /// <summary>
        /// Each reload uses a fresh worker and a fresh SqLiteDal, and RunWorkerCompleted hands the
        /// result back to the UI thread for the list box.
        /// </summary>
        private void RefreshCategories(object sender, ExecutedRoutedEventArgs e)
        {
            BackgroundWorker bgw = new BackgroundWorker();
            bgw.DoWork += delegate(object s, DoWorkEventArgs dwe)
            {
                SqLiteDal dal = new SqLiteDal();
                List<IRecipeCategory> cats = dal.GetCategories();
                dwe.Result = cats;
            };

            bgw.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs rwe)
            {
                // A List<IRecipeCategory> result replaces the list, and any other outcome shows
                // an error message.
                if (rwe.Error == null && rwe.Result != null && rwe.Result is List<IRecipeCategory>)
                {
                    List<IRecipeCategory> cats = rwe.Result as List<IRecipeCategory>;
                    // New objects replace the old ones, so the previous selection is dropped and
                    // Edit and Delete stay disabled until the user selects again.
                    lstCategories.ItemsSource = cats;
                }
                else
                {
                    DialogBox.ShowAlert(this, rwe.Error != null ? rwe.Error.Message : I18nUtils.GetString("Errors", "Error"), I18nUtils.GetString("Errors", "Error"));
                }
            };
            bgw.RunWorkerAsync();
        }

        private void ShowHelp(object sender, ExecutedRoutedEventArgs e)
        {
            WPFUtils.OpenHelp("Categories.html");
        }

        private void IsItemSelected(object sender, CanExecuteRoutedEventArgs e)
        {
            // The IsLoaded test keeps Edit and Delete off before the window has loaded, and the
            // type test is false for a null selection.
            e.CanExecute = this.IsLoaded && lstCategories.SelectedItem is IRecipeCategory;
        }

        private void CanAlwaysExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Add, Help and Refresh are always enabled.
            e.CanExecute = true;
        }
    }
}
