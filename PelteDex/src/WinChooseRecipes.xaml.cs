/*
 * Lets the user pick recipes in a RecipeChooser control and an export folder in a text box, which
 * starts from the saved LastImportFile setting. Browsing replaces the text with a folder picked in
 * a dialog. The Save command, wired to the OK button, keeps the dialog open while the box is
 * empty; otherwise it writes the folder back to settings and closes with DialogResult true.
 * Callers then read SelectedRecipes and SelectedPath.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using PelteDex.Shared;
using System.Collections.Generic;
using Galrador;
using Galrador.UI;
using PelteDex.UserControls;

namespace PelteDex
{
    /// <summary>
    /// Interaction logic for WinChooseRecipes.xaml
    /// </summary>
    public partial class WinChooseRecipes : Window
    {
        public IEnumerable<IRecipe> SelectedRecipes
        {
            get { return recipeChooser.SelectedRecipes; }
            set { recipeChooser.SelectedRecipes = value; }
        }

        public String SelectedPath
        {
            // Returns the raw, untrimmed text, which may name a file; only the value stored in
            // settings is reduced to a folder.
            get { return txtExportPath.Text; }
        }

        public WinChooseRecipes()
        {
            InitializeComponent();
            this.InitializeLastPath();
        }

        public WinChooseRecipes(IEnumerable<IRecipe> recipes)
        {
            InitializeComponent();
            this.InitializeLastPath();
            this.DataContext = recipes;
	}

        private void InitializeLastPath()
        {
            try
            {
                // An existing folder is used as is; otherwise the value is read as a file path and
                // its parent is shown, so C:\Exports\a.xml gives C:\Exports. An empty or invalid
                // setting throws, the catch swallows it, and the box stays empty.
                if (Directory.Exists(Properties.Settings.Default.LastImportFile))
                    txtExportPath.Text = Properties.Settings.Default.LastImportFile;
                else
                {
                    FileInfo fi = new FileInfo(Properties.Settings.Default.LastImportFile);
                    txtExportPath.Text = fi.Directory.FullName;
                }
            }
            catch { }
        }

        private void BrowseForFile(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog dlgOpen = new FolderBrowserDialog();
            dlgOpen.ShowNewFolderButton = true;
            // Seeding the dialog with the current text makes it open at that folder.
            dlgOpen.SelectedPath = txtExportPath.Text;
            dlgOpen.Description = I18nUtils.GetString("Strings", "ChooseFolder");
            if (dlgOpen.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                txtExportPath.Text = dlgOpen.SelectedPath;
            }
        }

        private void SaveAndClose(object sender, RoutedEventArgs e)
        {
            // make sure they chose a file if they're exporting
            if (string.IsNullOrWhiteSpace(txtExportPath.Text))
            {
                DialogBox.ShowAlert(this,
                    I18nUtils.GetString("Errors", "FilenameRequired"),
                    I18nUtils.GetString("Errors", "Error"));
                return;
            }

            try
            {
                string saveDir = txtExportPath.Text.Trim();
                if(!Directory.Exists(saveDir))
                {
                    FileInfo fi = new FileInfo(txtExportPath.Text);
                    saveDir = fi.Directory.FullName;
                }

                Properties.Settings.Default.LastImportFile = saveDir;
                Properties.Settings.Default.Save();
            }
            catch { }
            
            // Setting DialogResult closes the modal window; it runs even when saving the setting
            // failed.
            DialogResult = true;

        }
    }
}
