/*
 * Lets the user pick all recipes or a hand-picked subset. When the control loads, it reads every
 * recipe from SQLite on a worker thread, wraps each in an ObservableRecipe and makes that
 * collection the DataContext the list binds to. SelectedRecipes may be set before that data
 * arrives: the request is stored and reapplied once loading completes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.ComponentModel;
using PelteDex.Shared;
using PelteDex.DAL;
using Galrador.UI;

namespace PelteDex.UserControls
{
    public partial class RecipeChooser : UserControl
    {
        /// <summary>
        /// Never cleared after being applied, so a later reload selects the same recipes again.
        /// </summary>
        IEnumerable<IRecipe> _recipesToSelect;

        public IEnumerable<IRecipe> SelectedRecipes
        {
            get
            {
                if (radAll.IsChecked == true && radAll.IsChecked != null)
                {
                    // Returns null while DataContext is not an IRecipe sequence, for example
                    // before loading completes when nothing is inherited.
                    return DataContext as IEnumerable<IRecipe>;
                }
                else
                {
                    List<IRecipe> selected = new List<PelteDex.Shared.IRecipe>();
                    foreach (object item in lstSelected.SelectedItems)
                    {
                        //This will mean that we've construct observable recipes for all selected recipes
                        selected.Add(item as ObservableRecipe ?? new ObservableRecipe(item as IRecipe)); 
                    }
                    return selected;
                }
            }

            set
            {
                //Was in set because this property needs to be set after the loading process has loaded the data from the database
                if (!IsLoaded || !lstSelected.HasItems)
                {
                    _recipesToSelect = value;
                    return;
                }
                // An empty sequence unticks the Selected option instead of selecting nothing.
                if (value.Any())
                {
                    lstSelected.SelectedItems.Clear();
                    foreach (IRecipe recipe in lstSelected.Items)
                    {
                        // Matching is by ID, so recipes from another query still select the loaded
                        // instances; for example, a value holding ID 7 selects the list item with
                        // ID 7.
                        if (value.Any(r => r.ID == recipe.ID))
                        {
                            lstSelected.SelectedItems.Add(recipe);
                        }
                    }
                    radSelected.IsChecked = true;
                }
                else
                    radSelected.IsChecked = false;
            }
        }

        public RecipeChooser()
        {
            InitializeComponent();
            // Loaded can fire again when the control is re-attached, which reloads the recipes.
            Loaded += new RoutedEventHandler(LoadRecipes);
        }

        private void LoadRecipes(object sender, RoutedEventArgs e)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (s, dwe) =>
            {
                SqLiteDal dal = new SqLiteDal();
                dwe.Result = dal.GetRecipes().Select(r => dal.GetRecipe(r.ID)).ToList();
            };
            worker.RunWorkerCompleted += (s, rwe) =>
            {
                // The completion handler runs on the thread that started the worker, so the UI can
                // be touched here; on error the previous DataContext stays.
                if (rwe.Error != null)
                {
                    DialogBox.ShowAlert(Parent as Window,
                        I18nUtils.GetString("Errors", "ErrorLoadingRecipesFmt", rwe.Error.Message),
                        I18nUtils.GetString("Errors", "Error"));
                    return;
                }
                //No recipes in db or error loading
                IEnumerable<IRecipe> recipes = rwe.Result as IEnumerable<IRecipe>;
                if (recipes == null)
                {
                    DialogBox.ShowAlert(Parent as Window,
                        I18nUtils.GetString("Errors", "NoRecipesWereLoaded"),
                        I18nUtils.GetString("Errors", "Error"));
                    return;
                }

                ObservableCollection<IRecipe> preparedRecipes = new ObservableCollection<IRecipe>();
                foreach (IRecipe recipe in recipes)
                    preparedRecipes.Add(new ObservableRecipe(recipe));

                DataContext = preparedRecipes;

                if (_recipesToSelect != null)
                    SelectedRecipes = _recipesToSelect;
            };
            worker.RunWorkerAsync();
        }
    }
}
