/*
 * Backs an options dialog that edits the application's user settings directly through
 * Properties.Settings.Default, then either commits them on Save or discards them on close by
 * reloading. The constructor fills the combo boxes from the saved settings, the email provider
 * enum and the installed speech voices. Window_Loaded sets the Dropbox buttons and starts loading
 * the custom icon list. Dropbox and Flickr linking each take two steps: a request handler stores
 * state in dropboxSync or frob and enables a complete button, whose handler reads that state back,
 * so the request must run first. Icon list, export and import work runs on BackgroundWorkers kept
 * in _worker, which IsWorkerBusy checks to enable or disable commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Globalization;

using Microsoft.Win32;

using FlickrNet;
using Google.GData.Photos;
using PelteDex.Core;
using PelteDex.Mobile.Sync;
using PelteDex.Services;
using PelteDex.Shared;
using PelteDex.DAL;
using Galrador;
using Galrador.UI;
using Galrador.WPF;
using Utils = PelteDex.Core.Utils;
using System.Data;
using WPFLocalizeExtension.Engine;
using System.Speech.Synthesis;
using PelteDex.Services.Nutrition.USDA;

namespace PelteDex
{
    /// <summary>
    /// Interaction logic for WinOptions.xaml
    /// </summary>
    public partial class WinOptions : Window
    {
        /// <summary>
        /// Created by RequestAuthenticationDropBox and read by CompleteAuthenticationDropBox, so it
        /// stays null until the request button has been used.
        /// </summary>
        private DropboxMergeSync dropboxSync = null;
        /// <summary>
        /// Records at load whether the local nutrition file source was already chosen; Save
        /// compares it with the current choice, so the download prompt appears only when the user
        /// switches to the file source during this session.
        /// </summary>
        private bool nutritionFileWasSelected;
        /// <summary>
        /// Set on a worker thread by RequestAuthentication and passed back to Flickr by
        /// CompleteAuthentication; it stays null until a request has succeeded.
        /// </summary>
        private string frob;
        /// <summary>
        /// The most recent icon worker; each icon refresh, export or import replaces it, and
        /// IsWorkerBusy disables the gated commands while it is busy.
        /// </summary>
        private BackgroundWorker _worker;

        /// <summary>
        /// Opens the dialog on the first tab.
        /// </summary>
        public WinOptions() : this(0)
        {
        }

        /// <summary>
        /// selectedTab is applied to tbcMain only after all other setup, so callers can open the
        /// dialog on a chosen page.
        /// </summary>
        public WinOptions(int selectedTab)
        {
            InitializeComponent();

            string album = Properties.Settings.Default.PicasaAlbum;
            // Adds the saved album so the combo box can show it before any album list has been
            // fetched; an empty name is skipped, and Contains keeps it from being added twice.
            if (album.Length > 0 && !cboAlbums.Items.Contains(album)) cboAlbums.Items.Add(album);

            // The provider list is the names of the EmailProviders enum members, so it follows
            // that enum.
            cboProvider.ItemsSource = Enum.GetNames(typeof(EmailProviders));
            // PasswordBox.Password is not a dependency property, so the password is copied in by
            // hand here and copied back in Save.
            txtEmailPass.Password = Properties.Settings.Default.EmailPassword;

            // Index 0 is the local file source and index 1 the other source;
            // cboDataSource_SelectionChanged writes the choice back when it changes.
            cboDataSource.SelectedIndex = (Properties.Settings.Default.LocalNutritionDb ? 0 : 1);
            if (string.IsNullOrEmpty(Properties.Settings.Default.NutritionDbPath))
            {
                // An empty nutrition path is filled with the default USDA path; a failure there is
                // only logged, so the dialog still opens.
                try { Properties.Settings.Default.NutritionDbPath = USDABLL.GetDefaultUsdaDbPath(); }
                catch (Exception ex) { Console.WriteLine("Error getting default nutrition DB path: " + ex.Message); }
            }

            // load available voices.
            try
            {
                // The synthesizer is only needed to list the voices, so it is disposed as soon as
                // the list is built.
                using (SpeechSynthesizer ss = new SpeechSynthesizer())
                {
                    // ToList runs the projection now, while the synthesizer is still open, rather
                    // than later when the combo box enumerates the items.
                    IEnumerable<VoiceInfo> voices = ss.GetInstalledVoices().Select(v => v.VoiceInfo).ToList();
                    cboVoices.ItemsSource = voices;

                    // select the first one if none is chosen.
                    if (string.IsNullOrEmpty(Properties.Settings.Default.SpeechVoice) && cboVoices.HasItems)
                    {
                        // The default voice is saved at once, so it stays set even if the dialog
                        // is later closed through CloseWindow, which reloads the settings.
                        Properties.Settings.Default.SpeechVoice = voices.First().Name;
                        Properties.Settings.Default.Save();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error loading voices: " + ex.Message);
                // When the voices can't be read, the selector is disabled rather than left empty
                // and usable.
                cboVoices.IsEnabled = false;
            }

            tbcMain.SelectedIndex = selectedTab;
        }

        # region Event Handlers

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A blank token or secret means Dropbox isn't linked, so only the request button is
            // enabled and the complete button waits for RequestAuthenticationDropBox; when both
            // values exist, both buttons are disabled.
            if (String.IsNullOrWhiteSpace(Properties.Settings.Default.DropBoxToken) || String.IsNullOrWhiteSpace(Properties.Settings.Default.DropBoxSecret))
            {
                btnRequestAuthDropbox.IsEnabled = true;
                btnCompleteAuthDropbox.IsEnabled = false;
            }
            else
            {
                btnRequestAuthDropbox.IsEnabled = false;
                btnCompleteAuthDropbox.IsEnabled = false;
            }

            // Save states if the user saves
            nutritionFileWasSelected = itmNutritionDataFile.IsSelected;
            // Loads the custom icon list through the same path the refresh command uses.
            RefreshIcons();
        }

        /// <summary>
        /// Shared handler for the browse command; e.Source tells which path box raised it, and a
        /// source that matches none of the three does nothing.
        /// </summary>
        private void BrowseForPath(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Source == txtDBPath)
            {
                // A save dialog lets the user pick the path of a database that doesn't exist yet,
                // and with OverwritePrompt off an existing file can be chosen without a replace
                // warning.
                SaveFileDialog dlgSave = new SaveFileDialog();
                dlgSave.DefaultExt = ".db3";
                dlgSave.Filter = String.Format("{0}|*.*|{1} (*.db3)|*.db3", I18nUtils.GetString("Strings", "AllFiles"), I18nUtils.GetString("Strings", "PelteDexRecipeDatabases"));
                // FilterIndex counts from 1, so 2 selects the .db3 filter rather than All Files.
                dlgSave.FilterIndex = 2;
                dlgSave.FileName = txtDBPath.Text;
                dlgSave.Title = I18nUtils.GetString("Strings", "DatabasePath");
                dlgSave.OverwritePrompt = false;
                bool? dlgResult = dlgSave.ShowDialog();
                if (dlgResult.GetValueOrDefault() && dlgResult.HasValue) //shuts compiler up about possible null value
                {
                    // The path goes straight into the setting; it persists only when Save calls
                    // Settings.Save, and CloseWindow's Reload discards it.
                    Properties.Settings.Default.DatabasePath = dlgSave.FileName;
                }
            }
            else if (e.Source == txtSnapshotsPath)
            {
                // A WinForms folder dialog is used here because the snapshots path is a directory,
                // not a file.
                System.Windows.Forms.FolderBrowserDialog dlgSave = new System.Windows.Forms.FolderBrowserDialog();
                dlgSave.ShowNewFolderButton = true;
                dlgSave.SelectedPath = txtSnapshotsPath.Text;
                dlgSave.Description = I18nUtils.GetString("Strings", "SnapshotsFolder");
                if (dlgSave.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Properties.Settings.Default.SnapshotsPath = dlgSave.SelectedPath;
                }
            }
            else if (e.Source == txtNutritionDbPath)
            {
                BrowseForNutritionDb();
            }
        }

        private void cboDataSource_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stores whether the file item is selected rather than the index, so any other item
            // counts as the non-local source.
            Properties.Settings.Default.LocalNutritionDb = itmNutritionDataFile.IsSelected;
        }

        /// <summary>
        /// Any error, including one from computing the default path, is shown in an alert instead
        /// of leaving the command.
        /// </summary>
        private void BrowseForNutritionDb()
        {
            try
            {
                SaveFileDialog dlgSave = new SaveFileDialog();
                dlgSave.DefaultExt = ".db3";
                dlgSave.Filter = String.Format("{0}|*.*|{1} (*.db3)|*.db3", I18nUtils.GetString("Strings", "AllFiles"), I18nUtils.GetString("Strings", "SQLiteDatabases"));
                dlgSave.FilterIndex = 2;
                // An empty box falls back to the default USDA path, so the dialog opens at that
                // location.
                dlgSave.FileName = string.IsNullOrEmpty(txtNutritionDbPath.Text) ? USDABLL.GetDefaultUsdaDbPath() : txtNutritionDbPath.Text;
                dlgSave.Title = I18nUtils.GetString("Strings", "DatabasePath");
                dlgSave.OverwritePrompt = false;
                // With CheckFileExists off, the dialog accepts a path for a file that will be
                // downloaded later.
                dlgSave.CheckFileExists = false;
                bool? dlgResult = dlgSave.ShowDialog();
                if (dlgResult.GetValueOrDefault() && dlgResult.HasValue) //shuts compiler up about possible null value
                {
                    Properties.Settings.Default.NutritionDbPath = dlgSave.FileName;
                }
            }
            catch (Exception ex)
            {
                DialogBox.ShowAlert(this, ex, I18nUtils.GetString("Errors", "Error"));
            }
        }

        /// <summary>
        /// Fills an empty path with the default first, so the download always has a target, and
        /// asks before replacing an existing file; answering No leaves that file untouched.
        /// </summary>
        private void DownloadNutritionDb(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Replace the default USDA DB with one of the file we download
                if (string.IsNullOrEmpty(txtNutritionDbPath.Text)) txtNutritionDbPath.Text = USDABLL.GetDefaultUsdaDbPath();

                bool dbExists = File.Exists(txtNutritionDbPath.Text);
                // When the file is missing, the condition short-circuits and no prompt is shown;
                // when it exists, the prompt defaults to Yes.
                if (!dbExists || DialogBox.Show(this, I18nUtils.GetString("Strings", "FileExistsOverwritePromptFmt", txtNutritionDbPath.Text), I18nUtils.GetString("Strings", "FileExists"), DialogBoxType.YesNo, DialogBoxIcon.Warning, DialogBoxButton.Yes) == DialogBoxButton.Yes)
                {
                    // download the database file                    
                    USDABLL.DownloadDatabase(this, txtNutritionDbPath.Text);
                }
            }
            catch (Exception ex)
            {
                DialogBox.ShowAlert(this, ex, I18nUtils.GetString("Errors", "Error"));
            }
        }

        /// <summary>
        /// Starts Dropbox linking: LinkAccount returns a URL that is opened for the user, and the
        /// same DropboxMergeSync instance must be kept so CompleteAuthenticationDropBox can fetch
        /// the token.
        /// </summary>
        private void RequestAuthenticationDropBox(object sender, RoutedEventArgs e)
        {
            dropboxSync = new DropboxMergeSync();
            string url = dropboxSync.LinkAccount();
            Utils.OpenUrl(url);
            btnCompleteAuthDropbox.IsEnabled = true;
        }

        private void CompleteAuthenticationDropBox(object sender, RoutedEventArgs e)
        {
            try
            {
                // Exchanges the pending link for a token and secret; these are stored only in
                // unsaved settings until Save runs, and Window_Loaded treats both being non-blank
                // as a linked account.
                var oauth = dropboxSync.GetAccessToken();

                Properties.Settings.Default.DropBoxToken = oauth.Token;
                Properties.Settings.Default.DropBoxSecret = oauth.Secret;
            }
            catch (Exception ex)
            {
                DialogBox.ShowAlert(this, ex.Message, I18nUtils.GetString("Errors", "ErrorCompletingAuthentication"));
            }
        }

        /// <summary>
        /// Gets a frob on a worker thread while a progress window is shown; on completion it builds
        /// the write-level authorization URL, tells the user, opens the URL and enables the
        /// complete button.
        /// </summary>
        private void RequestAuthentication(object sender, RoutedEventArgs e)
        {
            try
            {
                BackgroundWorker worker = new BackgroundWorker();
                WinProgress prg = new WinProgress(I18nUtils.GetString("Strings", "RequestingAuthentication"), true);

                // Declared outside the worker so the completion handler can reuse the same
                // instance to build the URL.
                Flickr flickr = null;
                worker.DoWork += delegate(object s, DoWorkEventArgs dwe)
                {
                    //Enter your API key and Secret here
                    flickr = new Flickr("YOUR_FLICKR_API_KEY", "YOUR_FLICKR_SECRET");
                    frob = flickr.AuthGetFrob();
                };

                worker.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs rwe)
                {
                    // The progress window is closed first, whether the worker succeeded or failed.
                    prg.Close();
                    if (rwe.Error == null)
                    {
                        // Reached only when DoWork raised no error, so flickr and frob have both
                        // been set by then.
                        string url = flickr.AuthCalcUrl(frob, AuthLevel.Write);
                        DialogBox.Show(this, I18nUtils.GetString("Strings", "FlickrAuthContinuePrompt"), I18nUtils.GetString("Strings", "RequestAuthentication"), DialogBoxType.Ok, DialogBoxIcon.Ok, DialogBoxButton.Ok);
                        Process.Start(url);
                        btnCompleteAuth.IsEnabled = true;
                    }
                    else DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
                };

                prg.Show();
                worker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                DialogBox.ShowAlert(this, ex.Message, I18nUtils.GetString("Errors", "ErrorAuthenticating"));
            }
        }

        /// <summary>
        /// Uses the frob from RequestAuthentication to fetch the token; a FlickrException is
        /// reported as denied authorization, and any other error shows its own message.
        /// </summary>
        private void CompleteAuthentication(object sender, RoutedEventArgs e)
        {
            try
            {
                Flickr flickr = new Flickr("YOUR_FLICKR_API_KEY", "YOUR_FLICKR_SECRET");
                var result = flickr.AuthGetToken(frob);
                flickr.AuthToken = result.Token;
                // Like the other settings, the token persists only once Save runs.
                Properties.Settings.Default.FlickrToken = result.Token;
            }
            catch (FlickrException ex)
            {
                DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "FlickrAuthDenied"), I18nUtils.GetString("Errors", "Error"));
                Console.WriteLine(ex.Message);
            }
            catch (Exception ex)
            {
                DialogBox.ShowAlert(this, ex.Message, I18nUtils.GetString("Errors", "ErrorCompletingAuthentication"));
            }
        }

        private void CheckPicasaCredentials(object sender, RoutedEventArgs e)
        {
            // Both fields are trimmed and must be non-empty before any network call.
            string user = txtUser.Text.Trim();
            string pass = txtPass.Text.Trim();
            if (user.Length == 0 || pass.Length == 0)
            {
                DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "AlbumListUserPassRequired"), I18nUtils.GetString("Errors", "Error"));
                txtUser.Focus();
                return;
            }

            try
            {
                PicasaUtility.GetAlbumNames(user, pass);  // not expensive, we can call synchronously here
                // The album list itself is ignored here; only whether GetAlbumNames throws decides
                // between success and the error alert.
                DialogBox.Show(this, I18nUtils.GetString("Strings", "PicasaConnectionSuccessful"), I18nUtils.GetString("Strings", "Success"), DialogBoxType.Ok, DialogBoxIcon.Ok, DialogBoxButton.Ok);
            }
            catch (Exception ex)
            {
                DialogBox.ShowAlert(this, ex.Message, I18nUtils.GetString("Errors", "Error"));
            }
        }

        private void RefreshPicasaAlbums(object sender, ExecutedRoutedEventArgs e)
        {
            // user and pass are read here on the UI thread and captured by the worker, so the
            // worker thread never touches the text boxes.
            string user = txtUser.Text.Trim();
            string pass = txtPass.Text.Trim();
            if (user.Length == 0 || pass.Length == 0)
            {
                DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "AlbumListUserPassRequired"), I18nUtils.GetString("Errors", "Error"));
                return;
            }

            BackgroundWorker g = new BackgroundWorker();

            // network operations need to be performed on another thread so keep the UI responsive.
            g.DoWork += delegate(object s, DoWorkEventArgs dwe)
            {
                dwe.Result = PicasaUtility.GetAlbumNames(user, pass);
            };

            g.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs rwe)
            {
                if (rwe.Error != null)
                {
                    DialogBox.ShowAlert(this, I18nUtils.GetString("Strings", "ErrorLoadingAlbumsFmt", rwe.Error.Message), I18nUtils.GetString("Errors", "Error"));
                    return;
                }

                // A result that isn't an IList<string> is ignored, and the combo box keeps its old
                // items.
                IList<string> albumNames = rwe.Result as IList<string>;
                if (albumNames != null)
                {
                    string chosenAlbum = Properties.Settings.Default.PicasaAlbum;
                    // Keeps the saved album selectable even when the account no longer lists it;
                    // an empty name is not added.
                    if (chosenAlbum.Length > 0 && !albumNames.Contains(chosenAlbum)) albumNames.Add(chosenAlbum);

                    //unbind and clear control before giving it a new source to handle
                    cboAlbums.ItemsSource = null;
                    // Items.Clear is only allowed once ItemsSource is null; it removes the entry
                    // the constructor added directly to Items.
                    cboAlbums.Items.Clear();
                    cboAlbums.ItemsSource = albumNames;
                    // Selects the saved album again in the new list.
                    cboAlbums.SelectedItem = chosenAlbum;
                }
            };

            g.RunWorkerAsync();
        }

        private void IsWorkerBusy(object sender, CanExecuteRoutedEventArgs e)
        {
            // Commands gated by this stay disabled until the window has loaded and while the
            // current _worker runs, so icon operations don't overlap.
            e.CanExecute = this.IsLoaded && (_worker == null || !_worker.IsBusy);
        }
        
        private void IsIconSelected(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enables icon commands such as delete only when an item in lstIcon is selected.
            e.CanExecute = this.IsLoaded && lstIcon.SelectedItem != null;
        }

        #endregion
        #region User Items

        /// <summary>
        /// Refreshes the list of custom icons.
        /// </summary>
        private void RefreshIcons()
        {
            RefreshIconList(this, null);
        }

        private void RefreshIconList(object sender, ExecutedRoutedEventArgs e)
        {
            // Replaces _worker with a new worker that loads the custom icon names in the
            // background.
            _worker = new BackgroundWorker();
            _worker.DoWork += delegate(object s, DoWorkEventArgs dwe)
            {
                dwe.Result = PelteDexBLL.GetCustomIconNames(32);
            };
            _worker.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs rwe)
            {
                if (rwe.Error != null)
                {
                    DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "ErrorLoading"));
                }
                else if (rwe.Result is IEnumerable<string>)
                {
                    // The list is replaced only when the result has the expected type; after an
                    // error the old list stays.
                    lstIcon.ItemsSource = rwe.Result as IEnumerable<string>;
                }
                // Requerying lets the commands gated by IsWorkerBusy and IsIconSelected update
                // once the worker has finished.
                CommandManager.InvalidateRequerySuggested();
            };

            _worker.RunWorkerAsync();
            WPFUtils.WaitForWorker(_worker);
            // Requeries once more after WaitForWorker returns, so command state matches the
            // worker's final state.
            CommandManager.InvalidateRequerySuggested();
        }

        private void ExportIcons(object sender, ExecutedRoutedEventArgs e)
        {
            // Starts the dialog at the last export file, or at the Personal folder when none has
            // been saved.
            FileInfo exportPath = new FileInfo(string.IsNullOrEmpty(Properties.Settings.Default.LastIconExportFile) ? Environment.GetFolderPath(Environment.SpecialFolder.Personal) : Properties.Settings.Default.LastIconExportFile);
            // Configure save file dialog box
            Microsoft.Win32.SaveFileDialog dlgExport = new Microsoft.Win32.SaveFileDialog()
            {
                DefaultExt = ".zip",
                Filter = String.Format("{0}|*.*|{1} (*.zip)|*.zip", I18nUtils.GetString("Strings", "AllFiles"), I18nUtils.GetString("Strings", "ZipFiles")),
                FilterIndex = 2,
                FileName = exportPath.FullName,
                Title = I18nUtils.GetString("Strings", "ExportIcons"),
                OverwritePrompt = true
            };

            // Show save file dialog box
            bool? result = dlgExport.ShowDialog();

            // Process save file dialog box results
            if (result.GetValueOrDefault() && result.HasValue) //shuts compiler up about possible null value
            {
                // Save document
                try
                {
                    // Stored before the export runs, so the next export opens at this file even if
                    // this one fails.
                    Properties.Settings.Default.LastIconExportFile = dlgExport.FileName;

                    _worker = new BackgroundWorker();
                    _worker.DoWork += delegate(object s, DoWorkEventArgs dwe)
                    {
                        // The dialog's file name is captured and read on the worker thread; the
                        // result is shown through ExportedNumFmt.
                        dwe.Result = PelteDexBLL.ExportIcons(dlgExport.FileName);
                    };
                    _worker.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs rwe)
                    {
                        if (rwe.Error != null)
                        {
                            DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "ErrorSaving"));
                        }
                        else if (rwe.Result != null)
                        {
                            DialogBox.Show(this, I18nUtils.GetString("Strings", "ExportedNumFmt", Convert.ToString(rwe.Result)), I18nUtils.GetString("Strings", "Success"));
                        }
                        CommandManager.InvalidateRequerySuggested();
                    };

                    _worker.RunWorkerAsync();
                    WPFUtils.WaitForWorker(_worker);
                    // Reloads the icon list after the export.
                    RefreshIcons();
                }
                catch (Exception ex)
                {
                    DialogBox.ShowAlert(this, ex.Message, I18nUtils.GetString("Errors", "Error"));
                }
            }
        }

        private void ImportIcons(object sender, ExecutedRoutedEventArgs e)
        {
            // Starts the dialog at the last import file, or at the Personal folder when none has
            // been saved.
            FileInfo importPath = new FileInfo(string.IsNullOrEmpty(Properties.Settings.Default.LastIconImportFile) ? Environment.GetFolderPath(Environment.SpecialFolder.Personal) : Properties.Settings.Default.LastIconImportFile);
            // Configure open file dialog box
            System.Windows.Forms.OpenFileDialog dlgImport = new System.Windows.Forms.OpenFileDialog()
            {
                DefaultExt = ".zip",
                Filter = String.Format("{0}|*.*|{1} (*.zip)|*.zip", I18nUtils.GetString("Strings", "AllFiles"), I18nUtils.GetString("Strings", "ZipFiles")),
                FilterIndex = 2,
                FileName = importPath.FullName,
                Title = I18nUtils.GetString("Strings", "ImportIcons"),
                CheckPathExists = true,
                Multiselect = false
            };

            // Show open file dialog box
            if (dlgImport.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Import icons
                try
                {
                    // Stored before the import runs, so the next import opens at this file even if
                    // this one fails.
                    Properties.Settings.Default.LastIconImportFile = dlgImport.FileName;

                    _worker = new BackgroundWorker();
                    _worker.DoWork += delegate(object s, DoWorkEventArgs dwe)
                    {
                        // The result is shown through ImportedNumFmt; error messages, from the
                        // worker or from the catch below, name the file.
                        dwe.Result = PelteDexBLL.ImportIcons(dlgImport.FileName);
                    };
                    _worker.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs rwe)
                    {
                        if (rwe.Error != null)
                        {
                            DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ErrorImportingFileNameDescFmt", dlgImport.FileName, rwe.Error.Message), I18nUtils.GetString("Errors", "Error"));
                        }
                        else if (rwe.Result != null)
                        {
                            DialogBox.Show(this, I18nUtils.GetString("Strings", "ImportedNumFmt", Convert.ToString(rwe.Result)), I18nUtils.GetString("Strings", "Success"));
                        }
                        CommandManager.InvalidateRequerySuggested();
                    };

                    _worker.RunWorkerAsync();
                    WPFUtils.WaitForWorker(_worker);
                    // Reloads the list so the imported icons appear.
                    RefreshIcons();
                }
                catch (Exception ex)
                {
                    DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ErrorImportingFileNameDescFmt", dlgImport.FileName, ex.Message), I18nUtils.GetString("Errors", "Error"));
                }
            }
        }

        private void ViewIcons(object sender, ExecutedRoutedEventArgs e)
        {
            string iconPath = PelteDexBLL.GetCustomIconsBaseDirectory();
            // Opens the icon directory through the shell; a failure is shown in a dialog instead
            // of being thrown.
            try { Process.Start(iconPath); }
            catch (Exception ex) { DialogBox.Show(this, ex.Message, I18nUtils.GetString("Errors", "Error"), DialogBoxType.Ok, DialogBoxIcon.Error); }
        }

        private void DeleteIcon(object sender, ExecutedRoutedEventArgs e)
        {
            // Convert.ToString turns a null selection into an empty string, so nothing is deleted
            // when no icon is selected.
            string iconName = Convert.ToString(lstIcon.SelectedItem);
            if (string.IsNullOrEmpty(iconName)) return;

            // The prompt defaults to No, so pressing Enter keeps the icon.
            DialogBoxButton dbbDel = DialogBox.Show(this, I18nUtils.GetString("Strings", "DeleteIconPrompt"), I18nUtils.GetString("Strings", "ConfirmDeletion"), DialogBoxType.YesNo, DialogBoxIcon.Warning, DialogBoxButton.No);
            if (dbbDel == DialogBoxButton.Yes)
            {
                try
                {
                    PelteDexBLL.DeleteCustomIcon(iconName);
                    // The list is refreshed only after a successful delete; on failure it is left
                    // as it was.
                    RefreshIcons();
                }
                catch (Exception ex)
                {
                    DialogBox.ShowAlert(this, ex, I18nUtils.GetString("Errors", "ErrorDeleting"));
                }
            }
        }

        #endregion
        #region Database Maintenance

        private void ClearDatabase(object sender, RoutedEventArgs e)
        {
            // The prompt defaults to No; only Yes clears the data and the snapshots.
            DialogBoxButton dbbReplace = DialogBox.Show(this, I18nUtils.GetString("Strings", "ClearDBPrompt"), I18nUtils.GetString("Strings", "ClearTheDatabase"), DialogBoxType.YesNo, DialogBoxIcon.Warning, DialogBoxButton.No);
            if (dbbReplace == DialogBoxButton.Yes)
            {
                try
                {
                    SqLiteDal ndal = new SqLiteDal();
                    // Every one of the eleven flags is passed as true.
                    ndal.ClearDatabase(true, true, true, true, true, true, true, true, true, true, true);

                    WPFConfiguration config = WPFConfiguration.GetConfig();
                    // Uses the path from the loaded configuration rather than any unsaved edit in
                    // this dialog; deleting and then recreating the folder leaves it empty, and if
                    // the delete throws, the catch shows the error and the folder is not
                    // recreated.
                    Directory.Delete(config.SnapshotsPath, true);
                    Directory.CreateDirectory(config.SnapshotsPath);
                }
                catch (Exception ex)
                {
                    DialogBox.ShowAlert(this, ex, I18nUtils.GetString("Errors", "Error"));
                }
            }
        }

        #endregion
        #region Main Window Controls

        /// <summary>
        /// Shared by the measurement, unit and language combos: a change in any one of them
        /// rewrites all three settings from the current selections, with the language taken from
        /// SelectedValue.
        /// </summary>
        private void cbo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                Properties.Settings.Default.MeasurementType = Convert.ToString(cboMeasurements.SelectedItem);
                Properties.Settings.Default.UnitSystem = Convert.ToString(cboUnits.SelectedItem);
                Properties.Settings.Default.Language = Convert.ToString(cboLanguage.SelectedValue);
            }
            catch
            {
                // do nothing, really...
            }
        }

        private void Save(object sender, ExecutedRoutedEventArgs e)
        {
            // A failed validation returns and leaves the dialog open.
            if (!ValidateSettings()) return;
            try
            {
                // remember the database and snapshots paths so they can be created if missing.
                string oldDB = Properties.Settings.Default.DatabasePath;
                // Both values are read from the settings after this dialog's edits, so they are
                // the new paths.
                string oldSnaps = Properties.Settings.Default.SnapshotsPath;
                Properties.Settings.Default.EmailPassword = txtEmailPass.Password;
                // Saving and reloading the configuration happens before the database and folder
                // checks that follow.
                Properties.Settings.Default.Save();
                WPFConfiguration.LoadConfiguration();

                // When no file exists at the database path, a new database is created.
                if (!File.Exists(oldDB))
                {
                    SqLiteDal dal = new SqLiteDal();
                    dal.CreateDatabase(false);
                }

                if (!Directory.Exists(oldSnaps))
                {
                    Directory.CreateDirectory(oldSnaps);
                }

                // The culture changes only when the chosen language differs from the current one,
                // so an unchanged choice doesn't reset localization.
                if (Properties.Settings.Default.Language != LocalizeDictionary.Instance.Culture.Name)
                {
                    LocalizeDictionary.Instance.Culture = CultureInfo.GetCultureInfo(Properties.Settings.Default.Language);
                }

                // Only a switch to the file source during this session triggers the check; a file
                // source already selected at load is not prompted again.
                if (!nutritionFileWasSelected && itmNutritionDataFile.IsSelected)
                {
                    // The selected DB doesn't exist. Prompt accordingly
                    if (string.IsNullOrEmpty(txtNutritionDbPath.Text) || !File.Exists(txtNutritionDbPath.Text))
                    {
                        DialogBoxButton dbb = DialogBox.Show(this, I18nUtils.GetString("Strings", "DatabaseFileDownloadPrompt"), I18nUtils.GetString("Strings", "NutritionSearch"), DialogBoxType.YesNo, DialogBoxIcon.Warning, DialogBoxButton.Yes);

                        // User has allowed DB download but the DB doesn't exist. Download it.
                        if (dbb == DialogBoxButton.Yes)
                        {
                            // Choosing Yes downloads the database to the path in the box.
                            USDABLL.DownloadDatabase(this, txtNutritionDbPath.Text);
                        }
                        else
                        {
                            // Declining turns the file source off, and the second Save below
                            // stores that change.
                            Properties.Settings.Default.LocalNutritionDb = false;

                            // Let user know the file doesn't exist and is disabled
                            DialogBox.Show(this, I18nUtils.GetString("Strings", "FileDownloadDeclined"), I18nUtils.GetString("Strings", "Information"), DialogBoxType.Ok, DialogBoxIcon.Information, DialogBoxButton.Ok);
                        }
                    }
                }

                // This second save commits any setting the nutrition prompt changed.
                Properties.Settings.Default.Save();

                // Setting DialogResult closes the modal window and makes ShowDialog return true.
                DialogResult = true;
            }
            catch (Exception ex)
            {
                // Any failure, including database creation, keeps the window open with an alert.
                DialogBox.ShowAlert(this, ex, I18nUtils.GetString("Errors", "ErrorCreatingDatabase"));
            }
        }

        private void CloseWindow(object sender, ExecutedRoutedEventArgs e)
        {
            // resets any changes user may have made
            Properties.Settings.Default.Reload();
            // Only settings already saved are kept, such as the default voice chosen in the
            // constructor; browse results and auth tokens set in this dialog are dropped by the
            // reload.
            DialogResult = false;
        }

        #endregion
        #region Helper Methods

        private bool ValidateSettings()
        {
            // The database path is checked before the snapshots path, so only the first missing
            // path is reported and focused.
            bool isValid = true;
            if (string.IsNullOrEmpty(txtDBPath.Text))
            {
                DialogBox.Show(this, I18nUtils.GetString("Errors", "DatabasePathRequired"), I18nUtils.GetString("Errors", "Error"), DialogBoxType.Ok, DialogBoxIcon.Error);
                txtDBPath.Focus();
                isValid = false;
            }
            else if (string.IsNullOrEmpty(txtSnapshotsPath.Text))
            {
                DialogBox.Show(this, I18nUtils.GetString("Errors", "SnapshotPathRequired"), I18nUtils.GetString("Errors", "Error"), DialogBoxType.Ok, DialogBoxIcon.Error);
                txtSnapshotsPath.Focus();
                isValid = false;
            }
            return isValid;
        }

        private void OpenUrl(object sender, ExecutedRoutedEventArgs e)
        {
            // Convert.ToString turns a null parameter into an empty string, so a blank or missing
            // parameter opens nothing.
            string url = Convert.ToString(e.Parameter);
            if (!string.IsNullOrWhiteSpace(url))
            {
                Utils.OpenUrl(url);
            }
        }

        #endregion
    }
}
