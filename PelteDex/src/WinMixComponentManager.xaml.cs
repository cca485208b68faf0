/*
 * Loads mix components from the SQLite data layer on a background worker. It wraps them in
 * ObservableMixComponent objects sorted by name and binds them to a list for editing. Saving goes
 * through PelteDexBLL as an add or an edit, depending on whether the component has an ID, and
 * then reloads the list. Adding first saves the current component and waits for the _pendingSave
 * flag, which Save clears when it has nothing valid to save or when it completes, before it
 * appends an untitled entry. The single worker field is passed to WPFUtils.WaitForWorker before
 * each new load or save replaces it.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Galrador.UI;
using Galrador.WPF;
using PelteDex.DAL;
using PelteDex.Properties;
using PelteDex.Shared;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace PelteDex
{
    /// <summary>
    /// WinMixComponentManager.xaml 的互動邏輯
    /// </summary>
    public partial class WinMixComponentManager : Window
    {
        #region Fields (2) 

        /// <summary>
        /// List source the window binds to; RefreshComponents clears it and refills it with
        /// ObservableMixComponent wrappers in name order.
        /// </summary>
        public static readonly DependencyProperty ComponentsProperty = DependencyProperty.Register(
            "Components",
            typeof(ObservableCollection<IMixComponent>),
            typeof(WinMixComponentManager),
            new UIPropertyMetadata(new ObservableCollection<IMixComponent>()));
        /// <summary>
        /// Component being edited. Save replaces it with a fresh wrapper around the object the
        /// business layer returns, and AddComponent points it at the new untitled entry.
        /// </summary>
        public static readonly DependencyProperty SelectedComponentProperty = DependencyProperty.Register(
            "SelectedComponent",
            typeof(ObservableMixComponent),
            typeof(WinMixComponentManager),
            new UIPropertyMetadata(new ObservableMixComponent()));
        /// <summary>
        /// Shared by RefreshComponents and Save; each hands the previous worker to
        /// WPFUtils.WaitForWorker before creating its own.
        /// </summary>
        private BackgroundWorker worker;
        #endregion Fields 

        #region Constructors (1) 

        public WinMixComponentManager()
        {
            this.Components = new ObservableCollection<IMixComponent>();
            this.InitializeComponent();
        }

        #endregion Constructors 

        #region Properties (2) 

        public System.Collections.ObjectModel.ObservableCollection<IMixComponent> Components
        {
            get { return GetValue(ComponentsProperty) as ObservableCollection<IMixComponent>; }
            set { SetValue(ComponentsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the SelectedComponent.
        /// </summary>
        public ObservableMixComponent SelectedComponent
        {
            get { return this.GetValue(SelectedComponentProperty) as ObservableMixComponent; }
            set { this.SetValue(SelectedComponentProperty, value); }
        }

        #endregion Properties 

        #region Methods (16) 

        // Private Methods (16) 

        private void RefreshComponents(object sender, EventArgs e)
        {
            // The selection index is read before reloading so it can be restored afterwards. For
            // example, index 4 is restored when the reloaded list still has at least five items
            // and is dropped otherwise.
            int ix = this.lstComponents.SelectedIndex;
            WPFUtils.WaitForWorker(this.worker);
            this.worker = new BackgroundWorker();
            List<IMixComponent> baseComponents = null;
            // Only the database read runs off the UI thread; the results are copied into the bound
            // collection in the completion handler, which runs back on the thread that started the
            // worker.
            this.worker.DoWork += (s, dwe) =>
            {
                var dal = new SqLiteDal();

                baseComponents = dal.GetMixComponents();
            };
            this.worker.RunWorkerCompleted += (s, rwe) =>
            {
                // Re-enabled before the error check so a failed load does not leave the list
                // locked.
                this.lstComponents.IsEnabled = true;

                if (rwe.Error != null)
                {
                    DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "ErrorLoading"));
                    return;
                }

                // Components is cleared only on success, so after an error the previous contents
                // stay on screen.
                this.Components.Clear();

                baseComponents
                    .OrderBy(c => c.Name)
                    .ToList()
                    .ForEach(b =>
                    {
                        var obsb = new ObservableMixComponent(b);
                        this.Components.Add(obsb);
                    });

                // With nothing stored, the New command is raised against this window so the editor
                // starts with an entry.
                if (!this.Components.Any())
                {
                    ApplicationCommands.New.Execute(null, this);
                }

                if (ix >= 0 && ix < this.Components.Count)
                {
                    this.lstComponents.SelectedIndex = ix;
                }
            };
            // Disabled until the completion handler runs, which keeps the selection from changing
            // mid-reload.
            this.lstComponents.IsEnabled = false;
            this.worker.RunWorkerAsync();
        }

        private void BrowseForPath(object sender, ExecutedRoutedEventArgs e)
        {
            // Only the image text box is handled; from any other source the command does nothing.
            if (e.Source == this.txtImage)
            {
                var sfd = new Microsoft.Win32.SaveFileDialog();
                sfd.DefaultExt = ".db3";
                sfd.Filter = string.Format("{0}|*.*", I18nUtils.GetString("Strings", "AllFiles"));
                sfd.FilterIndex = 1;
                // The initial folder is chosen in this order: the folder of the current image
                // path, then the last folder remembered in settings, then the data directory.
                // Path.GetDirectoryName throws on a malformed path, and the empty catch then
                // leaves the dialog's own default folder.
                try
                {
                    if (!string.IsNullOrEmpty(this.txtImage.Text))
                    {
                        sfd.InitialDirectory = System.IO.Path.GetDirectoryName(this.txtImage.Text);
                    }
                    else if (!string.IsNullOrEmpty(Settings.Default.LastWineImagePath))
                    {
                        sfd.InitialDirectory = Settings.Default.LastWineImagePath;
                    }
                    else
                    {
                        sfd.InitialDirectory = DalConfigurationManager.DataDirectory;
                    }
                }
                catch
                { }
                sfd.FileName = this.txtImage.Text;
                sfd.Title = I18nUtils.GetString("Strings", "ChooseFile");
                // The dialog only picks a path, so choosing an existing file must not raise an
                // overwrite question.
                sfd.OverwritePrompt = false;

                if (sfd.ShowDialog() == true)
                {
                    this.txtImage.Text = sfd.FileName;
                    // Remembered so the next browse with an empty text box starts in this folder.
                    Settings.Default.LastWineImagePath = System.IO.Path.GetDirectoryName(this.txtImage.Text);
                    Settings.Default.Save();
                }
            }
        }

        private void CanAlwaysExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Set by AddComponent before it saves and cleared by Save when it has nothing valid to save
        /// or at the end of its completion handler; AddComponent's polling loop waits on it.
        /// </summary>
        private bool _pendingSave = false;
        private void AddComponent(object sender, RoutedEventArgs e)
        {
            _pendingSave = true;
            this.Save(sender, null); //save the previous component

            // The wait runs on a worker thread so the UI stays responsive, checking the flag once
            // a second. The new entry is therefore added up to a second after the save finishes.
            var bgw = new BackgroundWorker();
            bgw.DoWork += (s, dwe) =>
                {
                    while (_pendingSave)
                    {
                        Thread.Sleep(1000);
                    }
                };
            bgw.RunWorkerCompleted += (s, rwe) =>
                {
                    // An empty ComponentID makes the next Save take the add path rather than the
                    // edit path.
                    var component = new ObservableMixComponent
                    {
                        ComponentID = string.Empty,
                        Name = I18nUtils.GetString("Strings", "Untitled"),
                    };
                    this.Components.Add(component);
                    this.SelectedComponent = component;
                }; bgw.RunWorkerAsync();
        }

        private void IsItemSelected(object sender, CanExecuteRoutedEventArgs e)
        {
            // IsLoaded is checked because WPF can query command state before the list is ready.
            e.CanExecute = this.IsLoaded && this.lstComponents.SelectedItem != null;
        }

        private void lstComponents_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                // The selected item is passed as the command parameter, but DeleteComponent reads
                // the selection itself.
                ApplicationCommands.Delete.Execute(lstComponents.SelectedItem, this);
            }
        }

        private void DeleteComponent(object sender, RoutedEventArgs e)
        {
            var comp = this.lstComponents.SelectedItem as IMixComponent;
            if (comp == null)
            {
                return;
            }
            var resp = DialogBox.Show(this,
                                      I18nUtils.GetString("Strings", "DeleteMixComponentPrompt"),
                                      I18nUtils.GetString("Strings", "ConfirmRemoval"),
                                      DialogBoxType.OkCancel,
                                      DialogBoxIcon.Question,
                                      DialogBoxButton.Cancel);
            // Deletion proceeds only when the user answers OK; any other answer leaves the list
            // untouched.
            if (resp == DialogBoxButton.OK)
            {
                PelteDexBLL.DeleteMixComponent(comp);
                // Reloads from the database so the list reflects the removal.
                this.RefreshComponents(this, EventArgs.Empty);
            }
        }
        private void Save(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.SelectedComponent == null || !this.ValidateComponent())
            {
                this._pendingSave = false;
                return;
            }
            WPFUtils.WaitForWorker(this.worker);
            this.worker = new BackgroundWorker();
            // Captured into a local because the worker thread must not read the dependency
            // property, which belongs to the UI thread.
            IMixComponent comp = this.SelectedComponent;
            this.worker.DoWork += (s, dwe) =>
            {
                // A blank or whitespace ID marks a component never stored, so it is added; any
                // other ID edits the existing record. The returned object replaces comp for the
                // completion handler.
                if (string.IsNullOrWhiteSpace(comp.ComponentID))
                {
                    comp = PelteDexBLL.AddMixComponent(comp);
                }
                else
                {
                    comp = PelteDexBLL.EditMixComponent(comp);
                }
            };
            this.worker.RunWorkerCompleted += (s, rwe) =>
            {
                if (rwe.Error != null)
                {
                    DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ErrorSaving", rwe.Error.Message),
                                           I18nUtils.GetString("Errors", "Error"));
                }
                else
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                    {
                        // A new wrapper around the returned component, so an ID assigned by the
                        // add shows up in the editor.
                        this.SelectedComponent = new ObservableMixComponent(comp);
                    }));
                }

                // The list reloads after both success and failure, and only then is _pendingSave
                // cleared, releasing AddComponent's wait.
                this.RefreshComponents(this, null);
                this._pendingSave = false;
            };
            this.worker.RunWorkerAsync();
        }
        private bool ValidateComponent()
        {
            var isValid = true;
            // Checks run in order and stop at the first failure: a missing name is reported before
            // a missing image, and focus moves to the field at fault.
            if (string.IsNullOrEmpty(this.SelectedComponent.Name))
            {
                DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "NameIsRequired"),
                                       I18nUtils.GetString("Errors", "Error"));
                this.txtName.Focus();
                isValid = false;
            }
            else if (string.IsNullOrEmpty(this.SelectedComponent.ImageName))
            {
                DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ImageIsRequired"),
                                       I18nUtils.GetString("Errors", "Error"));
                this.txtImage.Focus();
                isValid = false;
            }
            return isValid;
        }
        private void ShowHelp(object sender, RoutedEventArgs e)
        {
            WPFUtils.OpenHelp("Mixed.Drinks.html");
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The initial load goes through the Refresh command rather than a direct call to
            // RefreshComponents.
            NavigationCommands.Refresh.Execute(null, this); //Refresh data

        }
        #endregion Methods 


    }
}
