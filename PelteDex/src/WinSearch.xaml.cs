/*
 * Gathers the window's filter controls into a RecipeSearchEventArgs and raises Search with it.
 * Every search goes through ApplicationCommands.Find, whose handler is StartSearch: the Search
 * button, adding or removing an ingredient, and, only when live search is checked, any other
 * filter change. Window_Loaded reads categories in the background, and whether lstCategories ends
 * up enabled decides if a category filter is sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.ComponentModel;
using PelteDex.DAL;
using PelteDex.Shared;
using Galrador.Exceptions;
using Galrador.UI;

namespace PelteDex
{
    /// <summary>
    /// Interaction logic for WinSearch.xaml
    /// </summary>
    public partial class WinSearch : Window
    {
        public event SearchDelegate Search;

        public WinSearch()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // DoWork runs on a pool thread, so it builds its own SqLiteDal and touches no
            // controls; RunWorkerCompleted returns to the UI thread that started the worker.
            BackgroundWorker worker = new BackgroundWorker();

            worker.DoWork += delegate(object s, DoWorkEventArgs dwe)
            {
                SqLiteDal dal = new SqLiteDal();

                dwe.Result = dal.GetCategories();
            };

            worker.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs rwe)
            {
                // On failure the list stays empty but enabled, so later searches send an empty
                // category list.
                if (rwe.Error != null)
                {
                    if (rwe.Error is MultipleException)
                    {
                        DialogBox.ShowAlert(this, rwe.Error, I18nUtils.GetString("Errors", "Error"));
                    }
                    else
                    {
                        DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ErrorLoadingCategoriesFmt", new string[] { rwe.Error.Message }), I18nUtils.GetString("Errors", "Error"));
                    }

                    return;
                }

                // A result of any other type gives null and leaves the list unfilled.
                List<IRecipeCategory> categories = rwe.Result as List<IRecipeCategory>;

                if (categories != null)
                {
                    // With no categories a placeholder with ID -1 is shown and the list disabled,
                    // so StartSearch sends no category filter; otherwise an entry with an empty ID
                    // labelled Uncategorized is appended.
                    if (categories.Count == 0)
                    {
                        categories.Add(new RecipeCategoryBase("-1", "All", null));
                        lstCategories.IsEnabled = false;
                    }
                    else
                    {
                        categories.Add(new RecipeCategoryBase(string.Empty, "Uncategorized", null));
                        lstCategories.IsEnabled = true;
                    }

                    lstCategories.ItemsSource = categories;
                    // Selecting everything makes the default search include every category,
                    // Uncategorized too.
                    lstCategories.SelectAll();
                }
            };

            worker.RunWorkerAsync();
        }

        private void CanExecuteAddIngredient(object sender, CanExecuteRoutedEventArgs e)
        {
            // Trimming stops whitespace-only text from enabling Add.
            e.CanExecute = (this.IsLoaded && txtAddIngredientFilter.Text.Trim().Length > 0);
        }

        private void AddIngredientFilter(object sender, ExecutedRoutedEventArgs e)
        {
            string ingredient = txtAddIngredientFilter.Text.Trim();

            // Items.Contains compares strings exactly, so "Egg" and "egg" are both kept; on a
            // duplicate the text stays in the box, yet the search below still runs.
            if (!lstIngredientsFilters.Items.Contains(ingredient))
            {
                lstIngredientsFilters.Items.Add(ingredient);

                txtAddIngredientFilter.Text = string.Empty;
            }

            // Calling Find directly, not through UpdateFilters, searches at once even with live
            // search off.
            ApplicationCommands.Find.Execute(null, this);

            e.Handled = true;
        }

        private void txtIngredientFilter_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                PelteDexCommands.AddIngredient.Execute(this, null);

                e.Handled = true;
            }
        }

        private void CanExecuteRemoveIngredient(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (this.IsLoaded && lstIngredientsFilters.SelectedItems.Count > 0);
        }

        private void RemoveIngredientFilter(object sender, ExecutedRoutedEventArgs e)
        {
            // Selected items are copied first because removing an item also drops it from
            // SelectedItems, which would change that collection mid-enumeration and throw.
            List<string> toremove = new List<string>();

            foreach (string ingredient in lstIngredientsFilters.SelectedItems)
            {
                toremove.Add(ingredient);
            }

            foreach (string ingredient in toremove)
            {
                lstIngredientsFilters.Items.Remove(ingredient);
            }

            // Like adding, removal searches regardless of the live search setting.
            ApplicationCommands.Find.Execute(null, this);
        }

        private void UpdateFilters(object sender, EventArgs e)
        {
            // Only a true IsChecked passes; IsLoaded blocks the SelectionChanged events that the
            // combo boxes' SelectedIndex setting fires during InitializeComponent.
            if (!this.IsLoaded || chkLiveSearch.IsChecked != true)
            {
                return;
            }

            ApplicationCommands.Find.Execute(this, null);
        }

        private void nud_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> routedPropertyChangedEventArgs)
        {
            if (!this.IsLoaded || chkLiveSearch.IsChecked != true)
            {
                return;  
            }

            ApplicationCommands.Find.Execute(this, null); 
        }

        private void StartSearch(object sender, ExecutedRoutedEventArgs e)
        {
            RecipeSearchEventArgs args = new RecipeSearchEventArgs();

            args.Name = txtNameFilter.Text.Trim();

            // Indexes follow the ComboBoxItem order in the XAML; with no selection (-1)
            // NameFilterType is left as created.
            switch (cboNameFilter.SelectedIndex)
            {
                case 0:
                    args.NameFilterType = SearchEventArgs.FilterType.StartsWith;
                    break;

                case 1:
                    args.NameFilterType = SearchEventArgs.FilterType.ContainsWord;
                    break;

                case 2:
                    args.NameFilterType = SearchEventArgs.FilterType.Contains;
                    break;
            }

            args.Author = txtAuthorFilter.Text.Trim();

            switch (cboAuthorFilter.SelectedIndex)
            {
                case 0:
                    args.AuthorFilterType = SearchEventArgs.FilterType.StartsWith;
                    break;

                case 1:
                    args.AuthorFilterType = SearchEventArgs.FilterType.ContainsWord;
                    break;

                case 2:
                    args.AuthorFilterType = SearchEventArgs.FilterType.Contains;
                    break;
            }

            args.Rating = ratFilter.RatingValue;

            foreach (string ingrd in lstIngredientsFilters.Items)
            {
                args.Ingredients.Add(ingrd);
            }

            // An emptied up-down box has a null Value: at least 1 and at most all of the listed
            // ingredients, as the fridge search asks.
            args.MinIngredients = nudMinIngredients.Value ?? 1;
            args.MaxIngredients = nudMaxIngredients.Value ?? args.Ingredients.Count;


            // Each checked diet ORs in one flag, so Dairy free plus Nut free gives Dairy | Nuts;
            // Vegan maps to MeatByProducts and Vegetarian to Meat.
            if (chkSpecialDairyFree.IsChecked ?? false)
                args.SpecialDiets |= Allergens.Dairy;
            if (chkSpecialGlutenFree.IsChecked ?? false)
                args.SpecialDiets |= Allergens.Gluten;
            if (chkSpecialLowSalt.IsChecked ?? false)
                args.SpecialDiets |= Allergens.Salt;
            if (chkSpecialNutFree.IsChecked ?? false)
                args.SpecialDiets |= Allergens.Nuts;
            if (chkSpecialVegan.IsChecked ?? false)
                args.SpecialDiets |= Allergens.MeatByProducts;
            if (chkSpecialVegeterian.IsChecked ?? false)
                args.SpecialDiets |= Allergens.Meat;

            // An enabled list sends the selected IDs, including the empty ID of Uncategorized.
            if (lstCategories.IsEnabled)
            {
                args.Categories = new List<string>();

                foreach (IRecipeCategory cat in lstCategories.SelectedItems)
                {
                    args.Categories.Add(cat.CategoryID);
                }
            }

            // With no subscriber the collected filters are dropped.
            if (Search != null)
                Search(this, args);
        }

        private void SavePreferences(object sender, RoutedEventArgs e)
        {
            // LiveSearch is bound two-way to these settings, so saving on every toggle keeps the
            // choice for later sessions.
            Properties.Settings.Default.Save();
        }
    }
}
