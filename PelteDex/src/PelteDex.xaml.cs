/*
 * Drives the wine filter window. On load it reads categories and countries from the SQLite data
 * layer on a background worker, fills the list boxes and selects every entry. A search turns the
 * current filter controls into a WineSearchEventArgs and raises it through Search. Live search
 * reruns the Find command when a filter changes, but only once the window is loaded and the
 * live-search box is ticked. The file also defines EditItemEventArgs, a pair of optional tab
 * indices.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Galrador;
using Galrador.Exceptions;
using Galrador.UI;
using PelteDex.Core;

namespace PelteDex
{
    /// <summary>
    /// Interaction logic for WinSearchWine.xaml
    /// </summary>
    public partial class WinSearchWine : Window
    {
        #region local variables
        /// <summary>
        /// Raised with the built WineSearchEventArgs; with no subscriber the arguments are built
        /// and then discarded.
        /// </summary>
        public event SearchDelegate Search;

        #endregion


        public WinSearchWine()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
                // The locals below are written in DoWork and read in RunWorkerCompleted, which
                // runs back on the thread that started the worker, so the list boxes are only
                // touched from the UI thread.
                BackgroundWorker bwStarter = new BackgroundWorker();
                List<Shared.IRecipeCategory> categories = null;
                Dictionary<string, string> countries = null;
                // load the filter data off the ui thread
                bwStarter.DoWork += (s, dwe) =>
                {
                    DAL.SqLiteDal dal = new DAL.SqLiteDal();
                    categories = dal.GetCategories();
                    countries = dal.GetCountries();
                };

                bwStarter.RunWorkerCompleted += (s, rwe) =>
                {
                    // On failure both lists stay unfilled; a MultipleException is shown as is, and
                    // any other error is shown through the formatted category-loading message.
                    if (rwe.Error != null)
                    {
                        if (rwe.Error is MultipleException)
                        {
                            DialogBox.ShowAlert(this, rwe.Error, Shared.I18nUtils.GetString("Errors", "Error"));
                            return;
                        }
                        DialogBox.ShowAlert(this, Shared.I18nUtils.GetString("Errors", "ErrorLoadingCategoriesFmt", rwe.Error.Message), Shared.I18nUtils.GetString("Errors", "Error"));
                        return;
                    }

                    // An empty category table still gets one "All" entry so the list shows
                    // something, and disabling the list makes StartSearch skip the category
                    // filter.
                    if (categories.Count == 0)
                    {
                        categories.Add(new Shared.RecipeCategoryBase("-1", "All", null));
                        lstCategories.IsEnabled = false;
                    }
                    else
                    {
                        lstCategories.IsEnabled = true;
                    }
                    lstCategories.ItemsSource = categories;
                    lstCategories.SelectAll();

                    // Countries follow the same rule: the key "All" is added and the list
                    // disabled, so no country filter is sent.
                    if (countries.Count == 0)
                    {
                        countries.Add("All", "unknown");
                        lstCountries.IsEnabled = false;
                    }
                    else
                    {
                        lstCountries.IsEnabled = true;
                    }
                    lstCountries.ItemsSource = countries;
                    lstCountries.SelectAll();
                    // Whatever lstTypes already holds is selected in full, so every wine type is
                    // searched by default.
                    lstTypes.SelectAll();
                };

                bwStarter.RunWorkerAsync();
        }

        private void UpdateFilters(object sender, EventArgs e)
        {
            // Filter changes before loading or with live search off do nothing; otherwise Find is
            // executed with this window as target instead of building the search here.
            if ((!IsLoaded) || (chkLiveSearch.IsChecked != true))
                return;

            ApplicationCommands.Find.Execute(this, null);
        }

        private void StartSearch(object sender, ExecutedRoutedEventArgs e)
        {
            WineSearchEventArgs searchArgs = new WineSearchEventArgs();

            // set name filter data
            searchArgs.Name = txtNameFilter.Text.Trim();
            // Index 0, 1 and 2 map to starts-with, ends-with and contains; any other index leaves
            // NameFilterType at its default.
            switch (cboNameFilter.SelectedIndex)
            {
                case 0:
                    searchArgs.NameFilterType = Shared.SearchEventArgs.FilterType.StartsWith;
                    break;
                case 1:
                    searchArgs.NameFilterType = Shared.SearchEventArgs.FilterType.EndsWith;
                    break;
                case 2:
                    searchArgs.NameFilterType = Shared.SearchEventArgs.FilterType.Contains;
                    break;
            }
            searchArgs.Rating = ratFilter.RatingValue;


            // set category filter data
            if (lstCategories.IsEnabled)
            {
                searchArgs.Categories = new List<String>();
                foreach (Shared.IRecipeCategory i in lstCategories.SelectedItems)
                {
                    searchArgs.Categories.Add(i.CategoryID);
                }
            }

            // set type filter data
            searchArgs.Types = new List<Shared.WineTypes>();
            // Types are always sent, so deselecting every type gives an empty list rather than no
            // type filter.
            foreach (Shared.WineTypes t in lstTypes.SelectedItems)
            {
                searchArgs.Types.Add(t);
            }

            // set country filter data
            if (lstCountries.IsEnabled)
            {
                searchArgs.Countries = new List<string>();
                foreach (KeyValuePair<string, string> c in lstCountries.SelectedItems)
                {
                    // The dictionary key, not its value, is sent as the country filter.
                    searchArgs.Countries.Add(c.Key);
                }
            }
            

            if (Search != null)
                Search(this, searchArgs);

        }

        /// <summary>
        /// Writes the application settings to disk as they currently stand.
        /// </summary>
        private void SavePreferences(object sender, RoutedEventArgs e)
        {
            PelteDex.Properties.Settings.Default.Save();
        }
    }

    /// <summary>
    /// Carries two optional tab indices, either of which may be null.
    /// </summary>
    public class EditItemEventArgs : EventArgs
    {
        public int? ParentTab { get; set; }
        public int? ChildTab { get; set; }

        public EditItemEventArgs() : base() { }
        public EditItemEventArgs(int? parentTab, int? childTab) : this() { ParentTab = parentTab; ChildTab = childTab; }
    }
}
