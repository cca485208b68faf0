using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PelteDex;
using PelteDex.Shared;
using Importer;

namespace PelteDex {
    /// <summary>
    /// Interaction logic for WinImport.xaml
    /// </summary>
    public partial class WinImport : Window {
        private Microsoft.Win32.OpenFileDialog dlgOpen = new Microsoft.Win32.OpenFileDialog();
        /// <summary>
        /// Gets the names of files that will be imported
        /// </summary>
        public string[] SafeFileNames {
            get { return dlgOpen.SafeFileNames; }
        }
        /// <summary>
        /// Gets/sets the files selected to import 
        /// </summary>
        public List<ImportFile> SelectedFiles { get; set; }
        /// <summary>
        /// Gets/sets the data type preselected in the import dialog
        /// </summary>
        private Constants.DataType type;

        /// <summary>
        /// Gets/sets whether to try and automatically assign icons to the imported recipes and shopping list items
        /// </summary>
        public bool AutoAssignIcons {
            get {
                var chked = chkAutoAssignIcons.IsChecked;
                return chked.GetValueOrDefault() && chked.HasValue;
            }
            set {
                chkAutoAssignIcons.IsChecked = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the WinImport class
        /// </summary>
        /// <param name="type">Pre-selected data type to import into</param>
        public WinImport(Constants.DataType type) {
            InitializeComponent();

            this.type = type;
            this.SelectedFiles = new List<ImportFile>();

            // set preferred data type
            if (type != Constants.DataType.Unknown) lstType.SelectedValue = type.ToString().ToLower();

            if (cboFilename.Items.Count > 0) cboFilename.SelectedIndex = cboFilename.Items.Count - 1;
        }

        /// <summary>
        /// Displays a dialog box to allow user to select the files to import
        /// </summary>
        private void BrowseInputFile(object sender, ExecutedRoutedEventArgs e) {
            dlgOpen = new Microsoft.Win32.OpenFileDialog();
            dlgOpen.CheckPathExists = true;
            dlgOpen.Filter = string.Format("{0}|*.*|{1} (*.xml)|*.xml;*.zip|{2} (*.zip)|*.zip|MealMaster Files|*.mmf;*.txt;*.zip|MasterCook Files|*.mx2;*.zip|{3}|*.txt;*.zip",
                I18nUtils.GetString("Strings", "AllFiles"), I18nUtils.GetString("Strings", "RecipeMLFiles"),
                I18nUtils.GetString("Strings", "ZipFiles"), I18nUtils.GetString("Strings", "FmtPlainText", new string[] { "MasterCook" }));
            dlgOpen.Title = I18nUtils.GetString("Strings", "ChooseFile");

            dlgOpen.Multiselect = true;

            // set default filter based on data type
            if (lstType.SelectedIndex == 0) {
                dlgOpen.FilterIndex = 1;
            }
            else {
                switch (type) {
                    case Constants.DataType.PelteDexXML:
                        dlgOpen.DefaultExt = ".zip";
                        dlgOpen.Multiselect = false;
                        dlgOpen.FilterIndex = 3;
                        break;
                    case Constants.DataType.MasterCook:
                        dlgOpen.DefaultExt = ".mx2";
                        dlgOpen.FilterIndex = 5;
                        break;
                    case Constants.DataType.MealMaster:
                        dlgOpen.DefaultExt = ".txt";
                        dlgOpen.FilterIndex = 6;
                        break;
                    case Constants.DataType.HangryGator:
                        dlgOpen.DefaultExt = ".mmf";
                        dlgOpen.FilterIndex = 4;
                        break;
                    default:
                        dlgOpen.DefaultExt = ".xml";
                        dlgOpen.FilterIndex = 2;
                        break;
                }
            }

            try {
                if (System.IO.File.Exists(Properties.Settings.Default.LastImportFile)) {
                    dlgOpen.FileName = Properties.Settings.Default.LastImportFile;
                }
            }
            catch { }

            // show open dialog box 
            var result = dlgOpen.ShowDialog();
            // set filename text box to the selected filename 
            if (result == true) {
                // disable the combo box if there are multiple files
                int fileCount = dlgOpen.FileNames.Length;
                if (fileCount > 1) {
                    cboFilename.IsEnabled = false;
                }
                else if (fileCount == 1) {
                    // save into the history
                    var history = Properties.Settings.Default.ImportHistory.Split(new char[] { '|' });
                    if (!history.Contains(dlgOpen.FileNames[0])) {
                        Properties.Settings.Default.ImportHistory += "|" + dlgOpen.FileNames[0];
                    }

                    // set the filename
                    cboFilename.SelectedValue = dlgOpen.FileNames[0];
                    Properties.Settings.Default.Save();

                    cboFilename.IsEnabled = true;
                }
                else {
                    cboFilename.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Invoked when the user clicks the Import button
        /// </summary>
        private void StartImport(object sender, RoutedEventArgs e) {
            if (ValidateFilename()) {
                this.SelectedFiles.Clear();

                Properties.Settings.Default.Save();
                string dataType = (lstType.SelectedValue ?? string.Empty).ToString();

                // build a list of filenames
                var filenames = cboFilename.IsEnabled ? new[] { cboFilename.SelectedValue.ToString() } : dlgOpen.FileNames;

                if (dataType == "peltedexxml") {
                    this.SelectedFiles.Add(new ImportFile() { FileName = filenames[0], FileType = Constants.DataType.PelteDexXML });
                    this.DialogResult = true;
                }
                else {
                    try {
                        this.SelectedFiles.AddRange(Importer.Importer.ReadFiles(filenames, dataType));
                        this.DialogResult = true;
                    }
                    catch (Exception ex) {
                        Galrador.UI.DialogBox.ShowAlert(this, ex, I18nUtils.GetString("Errors", "Error"));
                    }
                }
            }
        }

        /// <summary>
        /// Validates the filename field
        /// </summary>
        /// <returns>False if filename field is empty</returns>
        private bool ValidateFilename() {
            var valid = true;
            var filename = (cboFilename.SelectedValue ?? string.Empty).ToString();

            if (string.IsNullOrEmpty(filename) && cboFilename.IsEnabled) {
                Galrador.UI.DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "FilenameRequired"), I18nUtils.GetString("Errors", "Error"));
                valid = false;
            }
            else {
                try {
                    if (filename.Length > 0 && cboFilename.IsEnabled) {
                        FileInfo inputFile = new FileInfo(filename);
                        if (!inputFile.Exists) {
                            Galrador.UI.DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "FileDoesNotExist"), I18nUtils.GetString("Errors", "Error"));
                            valid = false;
                        }
                    }
                }
                catch (Exception e) {
                    Galrador.UI.DialogBox.ShowAlert(this, e.Message, I18nUtils.GetString("Errors", "Error"));
                    valid = false;
                }
            }

            return valid;
        }
    }
}
