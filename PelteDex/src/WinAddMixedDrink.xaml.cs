/*
 * Runs the add and edit cocktail dialog. The constructor takes the drink to edit, and on load a
 * BackgroundWorker reads ingredients, categories and glasses from SqLiteDal and fills the window's
 * resource views and category list. The drink sits in a dependency property that the XAML binds
 * to. Adding, removing or dropping an ingredient changes its Components and then refreshes the
 * filtered view, so an ingredient already in the recipe drops out of the available list. Category
 * rows share IsSelected flags with a name-keyed dictionary, and every selection change rebuilds
 * the drink's categories from them. Save validates on the UI thread, writes through PelteDexBLL
 * on a second worker, and closes with a true DialogResult on success.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using PelteDex.DAL;
using PelteDex.Shared;
using Galrador.UI;
using Galrador.WPF;
using Microsoft.Win32;
using PelteDex.Properties;

namespace PelteDex
{
    /// <summary>
    /// Interaction logic for WinAddMixedDrink.xaml
    /// </summary>
    public partial class WinAddMixedDrink : Window
    {
        #region Protected Properties

        /// <summary>
        /// Reads and writes the Source of the componentSource resource, so assigning here replaces
        /// the list the filtered view shows; when no matching collection is set, the getter returns
        /// a new empty one that nothing displays.
        /// </summary>
        protected ObservableCollection<IMixComponent> AvailableComponents
        {
            get
            {
                CollectionViewSource source = Resources["componentSource"] as CollectionViewSource;

                return source.Source as ObservableCollection<IMixComponent> ?? new ObservableCollection<IMixComponent>();
            }
            set
            {
                CollectionViewSource source = Resources["componentSource"] as CollectionViewSource;

                source.Source = value;
            }
        }

        /// <summary>
        /// Same pattern for the glassesSource resource that feeds the glass combo box.
        /// </summary>
        protected ObservableCollection<IGlass> Glasses
        {
            get
            {
                CollectionViewSource source = Resources["glassesSource"] as CollectionViewSource;

                return source.Source as ObservableCollection<IGlass> ?? new ObservableCollection<IGlass>();
            }
            set
            {
                CollectionViewSource source = Resources["glassesSource"] as CollectionViewSource;

                source.Source = value;
            }
        }

        /// <summary>
        /// Maps each category name to its selectable wrapper. It is built when the background load
        /// finishes and stays null until then. The category list box binds to its Values, and the
        /// handlers that use it assume loading has completed.
        /// </summary>
        private ObservableDictionary<string, ObservableAssignedRecipeCategory> availableCategories;

        #endregion

        #region Public Properties

        /// <summary>
        /// Built anew on each read; the keys become the drink's MixMethod through SelectedValuePath
        /// and the values are the displayed texts, with only the None entry looked up in the string
        /// resources.
        /// </summary>
        public Dictionary<MixMethod, string> MixMethods
        {
            get
            {
                return new Dictionary<MixMethod, string>
                    {
                        { MixMethod.None, I18nUtils.GetString("Strings", "None") },
                        { MixMethod.Mixer, "Mixer" },
                        { MixMethod.Shake, "Shake" },
                        { MixMethod.Stir, "Stir" },
                        { MixMethod.Strain, "Strain" }
                    };
            }
        }

        /// <summary>
        /// The default in the metadata is a single instance made at registration; the constructor
        /// always assigns its own drink, so that default is not what an open window edits.
        /// </summary>
        public static readonly DependencyProperty SelectedDrinkProperty =
            DependencyProperty.Register("SelectedDrink", typeof(IMixedDrink), typeof(WinAddMixedDrink), new UIPropertyMetadata(new ObservableMixedDrink()));

        public IMixedDrink SelectedDrink
        {
            get
            {
                return (IMixedDrink)GetValue(SelectedDrinkProperty);
            }
            set
            {
                SetValue(SelectedDrinkProperty, value);
            }
        }

        public static readonly DependencyProperty DraggedItemProperty =
            DependencyProperty.Register("DraggedItem", typeof(IMixComponent), typeof(WinAddMixedDrink));

        /// <summary>
        /// The ingredient being dragged from the available list; the drag popup binds its text to
        /// this item's Name.
        /// </summary>
        public IMixComponent DraggedItem
        {
            get
            {
                return (IMixComponent)GetValue(DraggedItemProperty);
            }
            set
            {
                SetValue(DraggedItemProperty, value);
            }
        }

        /// <summary>
        /// Set when a drag starts from the available list and cleared after a drop, so the grid
        /// only accepts drops that began in this window's list.
        /// </summary>
        public bool IsDragging { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// The drink must not be null, since its DrinkID is read at once. A non-blank DrinkID marks
        /// an existing recipe and switches the title to the edit text. A drink that is not already
        /// an ObservableMixedDrink is passed to that type's constructor, so the bindings get an
        /// observable object.
        /// </summary>
        public WinAddMixedDrink(IMixedDrink drink)
        {
            InitializeComponent();

            if (!String.IsNullOrWhiteSpace(drink.DrinkID))
            {
                this.Title = I18nUtils.GetString("Strings", "EditCocktail");
            }

            SelectedDrink = drink as ObservableMixedDrink ?? new ObservableMixedDrink(drink);
        }

        #endregion

        #region Events

        /// <summary>
        /// Loading waits for Loaded so the resource views and list boxes already exist when the
        /// worker's completion handler fills them.
        /// </summary>
        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Start DB operation
            NavigationCommands.Refresh.Execute(null, this);
        }

        void CanAlwaysExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        void JumpToTab(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter arrives as the string "0" or "1" from the Ctrl+1 and Ctrl+2 key
            // bindings; a missing or non-numeric value does nothing.
            int index = 0;
            if (e.Parameter != null && Int32.TryParse(e.Parameter.ToString(), out index))
            {
                // Go to selected index
                tbcTabs.SelectedIndex = index;

                // Bail out if unable to set focus for selected tab

                TextBoxBase defaultElement = null;

                // Only the General tab has a focus target; Ctrl+2 switches tabs and returns
                // without moving focus.
                if (index == tbcTabs.Items.IndexOf(tabWineDetails))
                {
                    defaultElement = this.txtName;
                }

                if (defaultElement == null)
                {
                    return;
                }

                // Set focus to default element once it is visible
                if (defaultElement.IsVisible)
                {
                    defaultElement.Focus();
                }
                else
                {
                    // The content of a newly selected tab is not visible yet, so focus waits for
                    // the first IsVisibleChanged. The handler is declared before it is assigned so
                    // the lambda can unsubscribe itself and run only once.
                    DependencyPropertyChangedEventHandler deferredFocus = null;
                    deferredFocus = (param0, param1) =>
                    {
                        defaultElement.Focus();
                        defaultElement.IsVisibleChanged -= deferredFocus;
                    };
                    defaultElement.IsVisibleChanged += deferredFocus;
                }
            }
        }

        /// <summary>
        /// Works only when the command came from a TextBox. The text is edited in a modal
        /// WinFullEditor and written back only when that dialog returns true. Because the text
        /// boxes bind with PropertyChanged, the drink takes the new text as well.
        /// </summary>
        void ShowFullEditor(object sender, ExecutedRoutedEventArgs e)
        {
            TextBox tb = e.OriginalSource as TextBox;

            if (tb == null)
            {
                return;
            }

            WinFullEditor editor = new WinFullEditor(I18nUtils.GetString("Strings", "Editor"), tb.Text);
            editor.Owner = this;
            editor.ShowDialog();

            if (editor.DialogResult == true)
            {
                tb.Text = editor.Text;
            }
        }

        /// <summary>
        /// Enables the add button only after loading and while an available ingredient is selected.
        /// </summary>
        void CanAddComponent(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsLoaded && lstAvailableComponents.SelectedItem is IMixComponent;
        }

        void AddComponent(object sender, ExecutedRoutedEventArgs e)
        {
            IMixComponent mixComponent = lstAvailableComponents.SelectedItem as IMixComponent;

            // A new ingredient takes whatever share is left of 100 percent, clamped at zero: with
            // 70 percent used it gets 30, and with 120 percent used it gets 0.
            double percentage = 100 - SelectedDrink.UsedPercentage;

            ObservableMixedComponent component = new ObservableMixedComponent(mixComponent)
            {
                DrinkID = SelectedDrink.DrinkID,
                Percentage = percentage <= 0 ? 0 : percentage
            };

            SelectedDrink.Components.Add(component);

            // Refreshing reruns the filter, which now hides the added ingredient from the
            // available list.
            RefreshView();
        }

        void CanDeleteComponent(object sender, CanExecuteRoutedEventArgs e)
        {
            // Checks the grid's selected row, not the command parameter that the button passes.
            e.CanExecute = IsLoaded && (dgExistingComponents.SelectedItem is IMixComponent);
        }

        void DeleteComponent(object sender, ExecutedRoutedEventArgs e)
        {
            IMixedComponent component = dgExistingComponents.SelectedItem as IMixedComponent;

            if (component == null)
            {
                return;
            }

            SelectedDrink.Components.Remove(component);
            // Refreshing lets the filter list the removed ingredient as available again.
            RefreshView();
        }

        /// <summary>
        /// Both this check and the next enable a command only after loading and when a parameter is
        /// supplied.
        /// </summary>
        void IsParameterNull(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsLoaded && e.Parameter != null;
        }

        void IsWorkerBusy(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsLoaded && e.Parameter != null;
        }

        /// <summary>
        /// Loads everything the dialog offers for selection. DoWork opens its own SqLiteDal and
        /// fills the captured lists off the UI thread. RunWorkerCompleted then runs back on the UI
        /// thread, where controls and resources can be assigned.
        /// </summary>
        void RefreshAvailable(object sender, ExecutedRoutedEventArgs e)
        {
            BackgroundWorker worker = new BackgroundWorker();

            List<IMixComponent> availableComponents = null;
            List<IRecipeCategory> cats = null;            
            List<IGlass> glasses = null;
            worker.DoWork += (s, dwe) => 
            {
                SqLiteDal dal = new SqLiteDal();
                availableComponents = dal.GetMixComponents();                
                cats = dal.GetCategories();
                glasses = dal.GetGlasses();
            };
            worker.RunWorkerCompleted += (s, rwe) =>
            {
                // On a load failure the alert is shown and nothing is filled, leaving the lists
                // empty and availableCategories unset.
                if (rwe.Error != null)
                {
                    DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
                    return;
                }

                // Category names are the keys and must be unique, since ToDictionary throws on a
                // repeated key. Each wrapper starts selected when the drink already has a category
                // with the same CategoryID.
                availableCategories = new ObservableDictionary<string, ObservableAssignedRecipeCategory>(
                    cats.ToDictionary(
                        c => c.Name,
                        c =>
                        {
                            ObservableAssignedRecipeCategory assignedCat = new ObservableAssignedRecipeCategory(c);
                            assignedCat.IsSelected = SelectedDrink.Categories.Any(wineCat =>
                                wineCat.CategoryID.Equals(assignedCat.CategoryID) // no need for i18n here
                                );
                            return assignedCat;
                        }));

                // The one-way binding points at the dictionary's Values, so the list shows every
                // known category; the item style then ties each row's selection to IsSelected.
                Binding categoryBinding = new Binding();
                categoryBinding.Source = availableCategories.Values;
                categoryBinding.Mode = BindingMode.OneWay;
                categoryBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                lstCategories.SetBinding(ListBox.ItemsSourceProperty, categoryBinding);

                // Also marks categories matched by name, on top of the CategoryID match above.
                UpdateCategoriesFromRecipe();

                // Ingredients are sorted by name; assigning the source makes the filtered view
                // rebuild.
                this.AvailableComponents = new ObservableCollection<IMixComponent>(availableComponents.OrderBy(c => c.Name));
                // An edited drink's glass becomes the loaded glass with its GlassID, so the box finds it.
                if (SelectedDrink.Glass != null)
                    SelectedDrink.Glass = glasses.FirstOrDefault(g => g.GlassID == SelectedDrink.Glass.GlassID) ?? SelectedDrink.Glass;
                this.Glasses = new ObservableCollection<IGlass>(glasses);

                // new drink
                if (String.IsNullOrWhiteSpace(SelectedDrink.DrinkID))
                {
                    // A new drink defaults to the first loaded glass, or to null when there are
                    // none.
                    SelectedDrink.Glass = glasses.FirstOrDefault();
                }
            };

            // Start async db operation
            worker.RunWorkerAsync();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Refreshes the ItemsSource of the ComboBox after making a change to it.
        /// </summary>
        private void RefreshView()
        {
            OnPropertyChanged("ComponentSource");

            CollectionViewSource componentSource = Resources["componentSource"] as CollectionViewSource;
            // Refresh reruns componentSource_Filter over every ingredient, applying both the
            // current search text and the drink's ingredient list.
            componentSource.View.Refresh();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Wired both to the search box's TextChanged and to the Find command, which is why it
        /// takes a plain EventArgs.
        /// </summary>
        void txtSearchAvailableComponents_KeyDown(object sender, EventArgs e)
        {
            // search comps
            this.SearchAvailableComponents();
        }

        void SearchAvailableComponents()
        {
            // search
            RefreshView();
        }

        void componentSource_Filter(object sender, FilterEventArgs e)
        {
            IMixComponent availableItem = e.Item as IMixComponent;

            // An ingredient is shown when no component of the drink has its ComponentID, and
            // either the search box is blank or the name contains the text, ignoring case:
            // searching "RUM" shows "White rum".
            e.Accepted = !SelectedDrink.Components.Any(c => c.ComponentID == availableItem.ComponentID) // exclude components already in recipe
                && (String.IsNullOrWhiteSpace(txtSearchAvailableComponents.Text)
                || availableItem.Name.ToLowerInvariant().Contains(txtSearchAvailableComponents.Text.ToLowerInvariant()));
        }

        /// <summary>
        /// Iterate through the cats on the recipe and set IsSelected to true for each.
        /// </summary>
        void UpdateCategoriesFromRecipe()
        {
            ObservableAssignedRecipeCategory cat;
            foreach (var wineCat in this.SelectedDrink.Categories)
            {
                // Lookup is by name, and this only ever sets IsSelected to true; categories that
                // are no longer on the drink are not cleared here.
                if (availableCategories.TryGetValue(wineCat.Name, out cat))
                {
                    cat.IsSelected = true;
                }
            }
        }

        private void txtNewCategory_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter or a comma ends a new category name. Executing with a null target sends the
            // command to the focused element, and from there it bubbles up to the window's
            // binding.
            if (e.Key == Key.Return || e.Key == Key.Enter || e.Key == Key.OemComma)
            {
                PelteDexCommands.AddCategory.Execute(this, null);
                e.Handled = true;
            }
        }

        void AddCategory(object sender, ExecutedRoutedEventArgs e)
        {
            // Trim extraneous white space
            string categoryName = txtNewCategory.Text.Trim();

            if (String.IsNullOrEmpty(categoryName))
            {
                return;
            }

            ObservableAssignedRecipeCategory cat = null;

            // An unknown name creates a category, writes it to the database at once on the UI
            // thread, and adds it to the dictionary; a known name reuses its existing wrapper.
            if (!availableCategories.TryGetValue(categoryName, out cat))
            {
                cat = new ObservableAssignedRecipeCategory
                {
                    Name = categoryName,
                    IsSelected = true,
                    RecipeID = SelectedDrink.DrinkID
                };

                SqLiteDal dal = new SqLiteDal();
                dal.AddCategory(cat);

                availableCategories.Add(cat.Name, cat);
                lstCategories.GetBindingExpression(ListBox.ItemsSourceProperty).UpdateSource();
            }

            cat.IsSelected = true;

            // The drink gets the category only once, compared by name ignoring case, so adding an
            // existing name again does not duplicate it.
            if (!SelectedDrink.Categories.Any(c => c.Name.Equals(categoryName, StringComparison.InvariantCultureIgnoreCase)))
            {
                SelectedDrink.Categories.Add(cat);
            }

            // Needed to make the UI update
            Binding catBinding = new Binding();
            catBinding.Source = availableCategories.Values;
            catBinding.Mode = BindingMode.OneWay;
            catBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            // Clearing ItemsSource before binding again makes the list box read Values afresh,
            // including any new entry; the recipe's categories are then marked again on the
            // refreshed rows.
            lstCategories.ItemsSource = null;
            lstCategories.SetBinding(ListBox.ItemsSourceProperty, catBinding);
            UpdateCategoriesFromRecipe();

            // Clearing the box also keeps ValidateDrink from treating the name as still pending.
            txtNewCategory.Text = String.Empty;
        }

        private void lstCategories_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Rebuilds the drink's categories from scratch out of every wrapper whose IsSelected
            // is set; the item style keeps that flag equal to the row's selection.
            SelectedDrink.Categories.Clear();

            foreach (ObservableAssignedRecipeCategory cat in availableCategories.Values)
            {
                if (cat.IsSelected)
                {
                    SelectedDrink.Categories.Add(cat);
                }
            }
        }

        /// <summary>
        /// The dialog starts at the drink's current image, or else at the last image chosen. When
        /// that file is missing it falls back to a cocktail.jpg name in My Pictures.
        /// </summary>
        void BrowseForSnapshot(object sender, ExecutedRoutedEventArgs e)
        {
            OpenFileDialog openImageDlg = new OpenFileDialog();
            openImageDlg.DefaultExt = ".jpg";
            openImageDlg.CheckPathExists = true;
            openImageDlg.Filter = String.Format("{0}|*.*|{1}|*.jpg;*.png;*.bmp;*.gif;*.jpeg", I18nUtils.GetString("Strings", "AllFiles"), I18nUtils.GetString("Strings", "Images"));
            openImageDlg.FilterIndex = 2; // default to Images
            string path = String.IsNullOrWhiteSpace(SelectedDrink.ImageName) ? Settings.Default.LastImageFile : SelectedDrink.ImageName;
            if (File.Exists(path))
            {
                openImageDlg.FileName = path;
            }
            else
            {
                openImageDlg.FileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), "cocktail.jpg");
            }
            openImageDlg.Title = I18nUtils.GetString("Strings", "ChooseFile");
            openImageDlg.Multiselect = false;
            if (openImageDlg.ShowDialog() == true)
            {
                // The path box shows the chosen file at once, even if the file check below fails.
                this.txtSnapshotPath.Text = openImageDlg.FileName;

                try
                {
                    FileInfo file = new FileInfo(openImageDlg.FileName);
                    // Only an existing file is stored, as its full path. The image binding is
                    // refreshed by hand, and the path is saved as the next starting point. Any
                    // exception while reading the file leaves the drink unchanged.
                    if (file.Exists)
                    {
                        SelectedDrink.ImageName = file.FullName;
                        imgImage.GetBindingExpression(Image.SourceProperty).UpdateTarget();
                        Settings.Default.LastImageFile = file.FullName;
                        Settings.Default.Save();
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// An empty name box returns false and switches to the General tab. Once the name passes, a
        /// non-empty category name that was not yet added brings up a prompt. OK adds the category
        /// and lets the save go on; Cancel stops the save.
        /// </summary>
        private bool ValidateDrink()
        {
            bool isValid = true;

            if (String.IsNullOrEmpty(this.txtName.Text))
            {
                DialogBox.Show(this, I18nUtils.GetString("Errors", "NameIsRequired"), I18nUtils.GetString("Errors", "Error"), DialogBoxType.OneButton, DialogBoxIcon.Error);
                this.tabWineDetails.IsSelected = true;
                this.txtName.Focus();
                isValid = false;
            }

            // Check for unadded category
            string category = txtNewCategory.Text.Trim();

            if (isValid && category.Length > 0)
            {
                DialogBoxButton result = DialogBox.Show(this, I18nUtils.GetString("Strings", "CategoryNotAddPrompt", category), I18nUtils.GetString("Strings", "CategoryNotAdded"), DialogBoxType.OkCancel,
                                    DialogBoxIcon.Question, DialogBoxButton.OK);

                switch (result)
                {
                    case DialogBoxButton.OK:
                        // Add "New Category" first
                        PelteDexCommands.AddCategory.Execute(null, this);
                        break;
                    case DialogBoxButton.Cancel:
                        isValid = false;
                        break;
                }
            }

            return isValid;
        }

        void Save(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.ValidateDrink())
            {
                BackgroundWorker saveWorker = new BackgroundWorker();

                // SelectedDrink is a dependency property and can only be read on the UI thread, so
                // it is captured here for the worker.
                IMixedDrink drink = SelectedDrink;

                saveWorker.DoWork += (s, dwe) =>
                    {
                        // add or edit accordingly
                        if (String.IsNullOrWhiteSpace(drink.DrinkID))
                        {
                            drink = PelteDexBLL.AddMixedDrink(drink);
                        }
                        else
                        {
                            drink = PelteDexBLL.EditMixedDrink(drink);
                        }
                    };

                saveWorker.RunWorkerCompleted += (s, rwe) =>
                    {
                        // On failure the error is shown, and the window stays open with the user's
                        // changes.
                        if (rwe.Error != null)
                        {
                            DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ErrorSaving", rwe.Error.Message), I18nUtils.GetString("Errors", "Error"));
                            return;
                        }

                        // Setting DialogResult closes the window, so the dialog must have been
                        // opened with ShowDialog.
                        DialogResult = true;
                    };

                // Start async op
                saveWorker.RunWorkerAsync();
            }
        }

        void CloseWindow(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }

        void ShowHelp(object sender, ExecutedRoutedEventArgs e)
        {
            WPFUtils.OpenHelp("Mixed.Drinks.html");
        }

        void ShowShortcuts(object sender, ExecutedRoutedEventArgs e)
        {
            FlowDocument doc = new FlowDocument();

            string general = I18nUtils.GetString("Strings", "General");
            string supplied = I18nUtils.GetString("Strings", "SuppliedItems");

            // The first pair supplies the column headings, and each later pair matches a key with
            // its action.
            List<KeyValuePair<string, string>> shortcuts = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>(I18nUtils.GetString("Strings", "ShortcutKey"), I18nUtils.GetString("Strings", "Action")),
                    new KeyValuePair<string, string>("Ctrl + S", I18nUtils.GetString("Strings", "SaveAndClose")),
                    new KeyValuePair<string, string>("Ctrl + O", I18nUtils.GetString("Strings", "BrowseForSnapshot")),
                    new KeyValuePair<string, string>("Ctrl + 1", I18nUtils.GetString("Strings", "JumpToTabFmt", general)),
                    new KeyValuePair<string, string>("Ctrl + 2", I18nUtils.GetString("Strings", "JumpToTabFmt", supplied)),
                    new KeyValuePair<string, string>("F1", I18nUtils.GetString("Strings", "OpenHelpFile")),
                    new KeyValuePair<string, string>("Alt + F4", I18nUtils.GetString("Strings", "CloseWindow"))
                };

            doc.Blocks.Add(shortcuts.GenerateFlowTable());
            // Disabling the document makes the table display-only inside the dialog.
            doc.IsEnabled = false;

            DialogBox.Show(this, doc, I18nUtils.GetString("Strings", "ShortcutKeys"), false, DialogBoxType.OneButton, DialogBoxIcon.Info, DialogBoxButton.None);
        }
        #endregion


        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string strPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }

        #endregion

        #region Event Handlers

        private void lstAvailable_MouseLeftDown(object sender, MouseButtonEventArgs e)
        {
            // Runs on preview so the press is seen before the list box handles it. The hit test
            // looks for the list item under the pointer, and a press on empty space just returns.
            ListBoxItem clickedItem = Galrador.WPF.WPFUtils.TryFindFromPoint<ListBoxItem>(sender as UIElement, e.GetPosition(lstAvailableComponents));

            if (clickedItem == null)
            {
                return;
            }

            this.IsDragging = true;

            this.DraggedItem = clickedItem.DataContext as IMixComponent;

            // DoDragDrop blocks until the item is dropped or the drag ends; the grid's Drop
            // handler reads DraggedItem rather than the drag data.
            DragDrop.DoDragDrop(lstAvailableComponents, this.DraggedItem, DragDropEffects.Move);
        }

        private void dgExisting_Drop(object sender, DragEventArgs e)
        {
            if (!this.IsDragging)
            {
                return;
            }

            // Same remaining-share rule as AddComponent: 100 minus the used percentage, never
            // below zero.
            double percentage = 100 - SelectedDrink.UsedPercentage;

            SelectedDrink.Components.Add(new ObservableMixedComponent(DraggedItem)
            {
                DrinkID = SelectedDrink.DrinkID,
                Percentage = percentage <= 0 ? 0 : percentage
            });

            dgExistingComponents.SelectedItem = SelectedDrink.Components.Last();

            // Clears the drag state and closes the popup; the refresh then hides the dropped
            // ingredient from the available list.
            ResetDragDrop();
            RefreshView();
        }

        void ResetDragDrop()
        {
            this.IsDragging = false;
            this.popup1.IsOpen = false;
        }

        private void dgExisting_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Runs the Delete command with the grid's selected row as its parameter.
            ApplicationCommands.Delete.Execute(dgExistingComponents.SelectedItem, this);
        }

        private void lstAvailable_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click adds the selected ingredient through the New command, the same path
            // the > button takes.
            ApplicationCommands.New.Execute(lstAvailableComponents.SelectedItem, this);
        }

        #endregion
    }
}
