/*
 * Runs the quick search bar, whose field and provider choices depend on the DisplayMode dependency
 * property. Changing DisplayMode rebuilds the field list and the provider list for recipes or
 * wines and selects the provider stored in settings. SavePreferences writes the chosen provider
 * back, and the shouldSavePreferences flag keeps that setup from being saved as a user choice. A
 * search reads the field and the provider: online providers open a modal window with the raw term
 * and then refresh the owner window, while the local providers raise Search with recipe or wine
 * criteria.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Galrador.WPF.EnumBinder;
using PelteDex.Core;
using Shared = PelteDex.Shared;

namespace PelteDex.UserControls
{
    /// <summary>
    /// Interaction logic for QuickSearchBar.xaml
    /// </summary>
    public partial class QuickSearchBar : UserControl
    {
        #region dependency properties

        /// <summary>
        /// Nullable so an unset bar can be told apart; a null value is set up as Recipes, and
        /// AffectsRender rerenders on change.
        /// </summary>
        public static readonly DependencyProperty DisplayModeProperty =
            DependencyProperty.Register("DisplayMode",
            typeof(MainWindowDisplayModes?),
            typeof(QuickSearchBar),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, DisplayMode_Changed));

        private static void DisplayMode_Changed(DependencyObject d, DependencyPropertyChangedEventArgs prop)
        {
            QuickSearchBar qsb = (QuickSearchBar)d;
            // Setting ItemsSource and SelectedValue below can raise selection events; with the
            // flag false, SavePreferences ignores them, so loading a stored provider never
            // rewrites it.
            qsb.shouldSavePreferences = false;

            MainWindowDisplayModes displayMode = prop.NewValue == null ? MainWindowDisplayModes.Recipes :
                (MainWindowDisplayModes)prop.NewValue;

            // if we change the value, setup for the newer option
            if (prop.OldValue == null || (MainWindowDisplayModes)prop.OldValue != displayMode)
            {
                switch (displayMode)
                {
                    // Cocktails leaves both combo boxes as they were.
                    case MainWindowDisplayModes.Cocktails:
                        break;
                    case MainWindowDisplayModes.Recipes:
                        // recipe fields and recipe providers
                        var recipeSearchFields = EnumHelper.ToList(typeof(RecipeSearchFields));
                        qsb.cboQuickSearchField.ItemsSource = recipeSearchFields;
                        qsb.cboQuickSearchField.SelectedValue = RecipeSearchFields.All;
                        // Each tuple holds the provider, a short key and the display text; the
                        // selection below assigns the provider enum value itself.
                        qsb.cboQuickSearchLocation.ItemsSource = new[]
                        {
                            Tuple.Create(Shared.SearchProviders.fatSecret, "fatsecret", "FatSecret"),
                            Tuple.Create(Shared.SearchProviders.Database, "database", Shared.I18nUtils.GetString("Strings", "MyRecipes"))
                        };
                        Shared.SearchProviders recipeProvider;
                        // The setting holds the enum name written by SavePreferences; this
                        // Enum.TryParse is case sensitive, so an empty, misspelled or differently
                        // cased value falls back to fatSecret.
                        if (!Enum.TryParse(PelteDex.Properties.Settings.Default.QuickSearchProviderRecipes, out recipeProvider))
                            recipeProvider = Shared.SearchProviders.fatSecret;
                        try
                        {
                            // If the assignment throws, the first provider in the list is chosen
                            // instead.
                            qsb.cboQuickSearchLocation.SelectedValue = recipeProvider;
                        }
                        catch
                        {
                            // bad preference files or unexpected translation
                            qsb.cboQuickSearchLocation.SelectedIndex = 0;
                        }
                        break;
                    case MainWindowDisplayModes.Wines:
                        // wine fields and wine providers
                        var wineSearchFields = EnumHelper.ToList(typeof(WineSearchFields));
                        qsb.cboQuickSearchField.ItemsSource = wineSearchFields;
                        qsb.cboQuickSearchField.SelectedValue = WineSearchFields.All;
                        qsb.cboQuickSearchLocation.ItemsSource = new[]
                        {
                            Tuple.Create(Shared.SearchProviders.WineDotCom, "winecom", "Wine.com"),
                            Tuple.Create(Shared.SearchProviders.Snooth, "snooth", "Snooth.com"),
                            Tuple.Create(Shared.SearchProviders.Local, "database", Shared.I18nUtils.GetString("Strings", "MyWines"))
                        };
                        Shared.SearchProviders provider;
                        // Wines use the same round trip: a stored "Snooth" parses to
                        // SearchProviders.Snooth, and anything unparsable gives WineDotCom.
                        if (!Enum.TryParse(PelteDex.Properties.Settings.Default.QuickSearchProviderWines, out provider))
                            provider = Shared.SearchProviders.WineDotCom;
                        try
                        {
                            qsb.cboQuickSearchLocation.SelectedValue = provider;
                        }
                        catch
                        {
                            // bad preference files or unexpected translation
                            qsb.cboQuickSearchLocation.SelectedIndex = 0;
                        }
                        break;
                    default:
                        break;
                }
            }

            // Re-enabled only after setup, so later selection changes by the user are saved.
            qsb.shouldSavePreferences = true;
        }
        #endregion

        #region public properties

        public MainWindowDisplayModes? DisplayMode
        {
            get { return (MainWindowDisplayModes?)GetValue(DisplayModeProperty); }
            set { SetValue(DisplayModeProperty, value); }
        }

        public event EventHandler<PelteDex.Shared.SearchEventArgs> Search;

        /// <summary>
        /// Passes straight through to the term text box.
        /// </summary>
        public string SearchTerm
        {
            get { return txtQuickSearchTermHeader.Text; }
            set { txtQuickSearchTermHeader.Text = value; }
        }
        #endregion

        #region private variables
        /// <summary>
        /// False during construction and during DisplayMode_Changed; SavePreferences writes nothing
        /// while it is false.
        /// </summary>
        bool shouldSavePreferences = false;
        #endregion

        public QuickSearchBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reassigns DisplayMode to itself, or to Recipes when unset; the combo boxes are filled only by DisplayMode_Changed.
        /// </summary>
        private void quickSearchBar_Loaded(object sender, RoutedEventArgs e)
        {
            // trip the binders
            DisplayMode = DisplayMode ?? MainWindowDisplayModes.Recipes;
        }

        private void SavePreferences(object sender, RoutedEventArgs e)
        {
            // Nothing is saved before loading, without a mode, in Cocktails mode, or while
            // DisplayMode_Changed is filling the lists.
            if (IsLoaded && DisplayMode.HasValue && DisplayMode.Value != MainWindowDisplayModes.Cocktails && shouldSavePreferences)
            {
                switch (DisplayMode.GetValueOrDefault())
                {
                    case MainWindowDisplayModes.Recipes:
                        // A null selection stores the default provider name; otherwise
                        // Convert.ToString of the selected enum gives its name, such as "Local",
                        // which DisplayMode_Changed parses back.
                        PelteDex.Properties.Settings.Default.QuickSearchProviderRecipes =
                            Convert.ToString(this.cboQuickSearchLocation.SelectedValue == null ? Shared.SearchProviders.fatSecret.ToString() : this.cboQuickSearchLocation.SelectedValue);
                        break;
                    case MainWindowDisplayModes.Wines:
                        PelteDex.Properties.Settings.Default.QuickSearchProviderWines =
                            Convert.ToString(this.cboQuickSearchLocation.SelectedValue == null ? Shared.SearchProviders.WineDotCom.ToString() : this.cboQuickSearchLocation.SelectedValue);
                        break;
                }
                // Saved immediately, so the chosen provider survives a restart.
                PelteDex.Properties.Settings.Default.Save();
                WPFConfiguration.LoadConfiguration();
            }
        }

        private void txtQuickSearch_KeyDown(object sender, KeyEventArgs e)
        {
            // && binds tighter than ||: with live search enabled in settings and its box enabled,
            // every key press searches; otherwise only Enter or Return does.
            if (PelteDex.Properties.Settings.Default.QuickSearchLiveSearch && chkQuickSearchLiveSearch.IsEnabled ||
                (e.Key == Key.Enter || e.Key == Key.Return))
                UpdateQuickSearch();
        }

        private void UpdateQuickSearch(object sender, SelectionChangedEventArgs e)
        {
            UpdateQuickSearch();
        }

        private void UpdateQuickSearch(object sender, RoutedEventArgs e)
        {
            UpdateQuickSearch();
            // Marked handled so the routed event that started the search does not travel further
            // up the tree.
            e.Handled = true;
        }

        private void UpdateQuickSearch()
        {
            // With no field selected, for example before any mode was set up, no search runs.
            if (cboQuickSearchField.SelectedValue == null)
                return;

            Shared.SearchEventArgs args = null;

            // A null or Cocktails mode leaves args null; only the provider switch below still
            // runs.
            switch (DisplayMode)
            {
                case MainWindowDisplayModes.Wines:
                    {
                        // Convert.ToString plus case-insensitive Enum.Parse accepts the selected
                        // value whether it is the enum itself or its name.
                        WineSearchFields filter = (WineSearchFields)Enum.Parse(typeof(WineSearchFields), Convert.ToString(cboQuickSearchField.SelectedValue), true);
                        WineSearchEventArgs wsea = new WineSearchEventArgs();

                        // A blank or whitespace term keeps the args empty, with no criteria on any
                        // field.
                        if (!string.IsNullOrWhiteSpace(this.txtQuickSearchTermHeader.Text))
                        {
                            switch (filter)
                            {
                                case WineSearchFields.Name:
                                    wsea.Name = this.txtQuickSearchTermHeader.Text;
                                    wsea.NameFilterType = Shared.SearchEventArgs.FilterType.Contains;
                                    break;
                                case WineSearchFields.Notes:
                                    wsea.Notes = this.txtQuickSearchTermHeader.Text;
                                    wsea.NameFilterType = Shared.SearchEventArgs.FilterType.Contains;
                                    break;
                                case WineSearchFields.HowToServe:
                                    wsea.HowToServe = this.txtQuickSearchTermHeader.Text;
                                    break;
                                case WineSearchFields.All:
                                // All and any unknown field search every field through
                                // GlobalSearch.
                                default:
                                    wsea.GlobalSearch = this.txtQuickSearchTermHeader.Text;
                                    break;
                            }
                        }
                        args = wsea;
                        break;
                    }
                case MainWindowDisplayModes.Recipes:
                    {
                        RecipeSearchFields filter = (RecipeSearchFields)Enum.Parse(typeof(RecipeSearchFields), Convert.ToString(cboQuickSearchField.SelectedValue), true);
                        Shared.RecipeSearchEventArgs rsea = new Shared.RecipeSearchEventArgs();

                        if (!string.IsNullOrWhiteSpace(this.txtQuickSearchTermHeader.Text))
                        {
                            switch (filter)
                            {
                                case RecipeSearchFields.Author:
                                    rsea.Author = this.txtQuickSearchTermHeader.Text;
                                    rsea.AuthorFilterType = Shared.SearchEventArgs.FilterType.Contains;
                                    break;
                                case RecipeSearchFields.Name:
                                    rsea.Name = this.txtQuickSearchTermHeader.Text;
                                    rsea.NameFilterType = Shared.SearchEventArgs.FilterType.Contains;
                                    break;
                                case RecipeSearchFields.Ingredients:
                                    // The whole term, spaces included, counts as one ingredient
                                    // entry.
                                    rsea.Ingredients.Add(this.txtQuickSearchTermHeader.Text);
                                    rsea.MinIngredients = 0;
                                    rsea.MaxIngredients = 1;
                                    break;
                                case RecipeSearchFields.All:
                                default:
                                    rsea.GlobalSearch = this.txtQuickSearchTermHeader.Text;
                                    break;

                            }

                        }
                        args = rsea;
                        break;
                    }
                default:
                    break;
            }

            // The provider comes from the location combo box's current value, parsed ignoring case
            // like the field above.
            Shared.SearchProviders search = (Shared.SearchProviders)Enum.Parse(typeof(Shared.SearchProviders), Convert.ToString(cboQuickSearchLocation.SelectedValue), true);

            switch (search)
            {
                // Online providers get only the raw term; the field choice and the args built
                // above are not used.
                case Shared.SearchProviders.fatSecret:
                    WinOnlineSearch wos = new WinOnlineSearch(this.txtQuickSearchTermHeader.Text)
                    {
                        Owner = this.Parent as Window
                    };
                    // ShowDialog blocks until the window closes, so the parent's Refresh runs only
                    // afterwards; the owner is null when the bar's parent is not a Window.
                    wos.ShowDialog();
                    // refresh the controls in the parent window
                    NavigationCommands.Refresh.Execute(null, this.Parent as Window);
                    break;
                case Shared.SearchProviders.Snooth:
                case Shared.SearchProviders.WineDotCom:
                    // The chosen provider is passed on, so one window serves both Snooth and
                    // Wine.com.
                    WinSearchWineCom wscom = new WinSearchWineCom(this.txtQuickSearchTermHeader.Text, search) { Owner = this.Parent as Window };
                    wscom.ShowDialog();
                    // refresh the controls in the parent window
                    NavigationCommands.Refresh.Execute(null, this.Parent as Window);
                    break;
                // Database for recipes and Local for wines are the collection providers listed
                // above; only they raise Search, with the criteria built for the current mode.
                case Shared.SearchProviders.Database:
                case Shared.SearchProviders.Local:
                    // fire our event for the parent window
                    if (Search != null)
                        Search(this, args);
                    break;
                default:
                    break;
            }
        }
    }
}
