/*
 * Dialog that renders recipes through a chosen HTML template, as SaveAsFile decides: either it
 * writes files to a folder or it copies one recipe's HTML to the clipboard. On load it lays out
 * the rows for that mode, fetches templates on a worker thread through the Refresh command, and
 * restores the last folder and image choice from settings. Save runs DoExport, which checks the
 * inputs, saves the settings and exports on a worker thread, or else copies on the UI thread;
 * either way it then reloads the templates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.IO;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Microsoft.Win32;
using PelteDex.DAL;
using PelteDex.Shared;
using PelteDex.Core;
using Galrador.UI;
using Galrador.WPF;
using Utils = PelteDex.Core.Utils;

namespace PelteDex
{
    /// <summary>
    /// Interaction logic for WinExportHtml.xaml
    /// </summary>
    public partial class WinExportHtml : Window
    {
        /// <summary>
        /// Bound by lstTemplates; each refresh replaces the whole collection rather than editing
        /// it.
        /// </summary>
        public static readonly DependencyProperty TemplatesProperty =
            DependencyProperty.Register("Templates", typeof(ObservableCollection<HtmlTemplate>), typeof(WinExportHtml), new PropertyMetadata(null));
        public ObservableCollection<HtmlTemplate> Templates
        {
            get { return (ObservableCollection<HtmlTemplate>)GetValue(TemplatesProperty); }
            set { SetValue(TemplatesProperty, value); }
        }

        public static readonly DependencyProperty SaveAsFileProperty =
            DependencyProperty.Register("SaveAsFile", typeof(bool), typeof(WinExportHtml), new PropertyMetadata(false, SaveAsFile_Changed));
        /// <summary>
        /// Rows 2 to 4 hold the destination, the recipe chooser and the image options. Copying
        /// needs none of them, so they collapse to zero pixels and the button reads Copy.
        /// </summary>
        private static void SaveAsFile_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WinExportHtml win = d as WinExportHtml;
            bool value = (bool)e.NewValue;

            if (value)
            {
                // For Auto rows the number passed to GridLength is ignored.
                win.grdRoot.RowDefinitions[2].Height = new GridLength(0, GridUnitType.Auto);
                win.grdRoot.RowDefinitions[3].Height = new GridLength(1, GridUnitType.Star);
                win.grdRoot.RowDefinitions[4].Height = new GridLength(0, GridUnitType.Auto);

                win.btnExport.Content =  I18nUtils.GetString("Strings", "Export");
            }
            else
            {
                win.grdRoot.RowDefinitions[2].Height = new GridLength(0, GridUnitType.Pixel);
                win.grdRoot.RowDefinitions[3].Height = new GridLength(0, GridUnitType.Pixel);
                win.grdRoot.RowDefinitions[4].Height = new GridLength(0, GridUnitType.Pixel);

                win.btnExport.Content = I18nUtils.GetString("Strings", "Copy");
            }
        }
        public bool SaveAsFile
        {
            get { return (bool)GetValue(SaveAsFileProperty); }
            set { SetValue(SaveAsFileProperty, value); }
        }

        /// <summary>
        /// Recipe to preselect; null leaves the chooser on its default.
        /// </summary>
        IRecipe _recipeToSelect;

        public WinExportHtml(IRecipe recipe)
        {
            InitializeComponent();
            _recipeToSelect = recipe;
            //Refreshing will happen after this window is loaded
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The change callback only runs when the value changes, so with the default false it
            // never ran. Calling it here applies the layout and button text for the current value
            // either way.
            SaveAsFile_Changed(this, new DependencyPropertyChangedEventArgs(SaveAsFileProperty, null, SaveAsFile));
            // Executing the command runs RefreshTemplates through this window's command binding.
            NavigationCommands.Refresh.Execute(null, this);
            radImagesLink.IsChecked = true;
            // Folder and image mode come back from the last file export.
            txtDestinationPath.Text = Properties.Settings.Default.LastExportPath;
            if (Properties.Settings.Default.ExportEmbed)
            {
                radImagesEmbed.IsChecked = true;
                radImagesLink.IsChecked = false;
            }
            else
            {
                radImagesEmbed.IsChecked = false;
                radImagesLink.IsChecked = true;
            }

            if (_recipeToSelect != null)
                recipeChooser.SelectedRecipes = new IRecipe[] { _recipeToSelect };
        }

        private void DoExport(object sender, ExecutedRoutedEventArgs e)
        {
            PelteDex.Shared.HtmlTemplate template = lstTemplates.SelectedItem as PelteDex.Shared.HtmlTemplate;
            string exportPath = txtDestinationPath.Text;
            IEnumerable<IRecipe> recipesToExport = recipeChooser.SelectedRecipes;
            // Checks run in this order, so a missing template is reported before a missing folder
            // or recipe.
            if (template == null)
            {
                DialogBox.ShowAlert(this, I18nUtils.GetString("Strings", "NoTemplateWasSelected"), I18nUtils.GetString("Errors", "Error"));
                return;
            }
            // A folder is needed only for file export; the clipboard needs none.
            if (string.IsNullOrWhiteSpace(exportPath) && SaveAsFile)
            {
                DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ExportPathRequired"), I18nUtils.GetString("Errors", "Error"));
                return;
            }
            if (!recipesToExport.Any())
            {
                DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "NoRecipeWasSelected"), I18nUtils.GetString("Errors", "Error"));
                return;
            }

            // Read here on the UI thread because the worker below cannot touch WPF controls.
            bool embedImages = radImagesEmbed.IsChecked == true && radImagesEmbed.IsChecked != null;

            if (SaveAsFile)
            {
                // Settings are saved before the export starts, so they persist even if it fails.
                Properties.Settings.Default.ExportEmbed = radImagesEmbed.IsChecked == true && radImagesEmbed.IsChecked != null;
                Properties.Settings.Default.LastExportPath = exportPath;
                Properties.Settings.Default.Save();

                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += (s, dwe) =>
                {
                    Exporter exporter = new Exporter(exportPath);
                    exporter.ExportToHTML(recipesToExport, template, embedImages);
                };
                worker.RunWorkerCompleted += (Fs, rwe) =>
                {
                    // On failure the message is shown and the window stays open for another try;
                    // success closes it.
                    if (rwe.Error != null)
                    {
                        DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
                        return;
                    }
                    Close();
                };
                worker.RunWorkerAsync();
                WPFUtils.WaitForWorker(worker);
            }
            else //copy to clipboard
            {
                try
                {
                    var exporter = new Exporter(null);
                    // Only the first recipe is copied. With the chooser hidden, that is the recipe
                    // passed to the constructor, or the first of all recipes when none was passed.
                    string exportedHtml = exporter.ToHtml(recipesToExport.FirstOrDefault(), template);
                    System.Windows.Clipboard.SetText(exportedHtml);
                    DialogBox.Show(this, I18nUtils.GetString("Strings", "RecipeCopied"),
                        I18nUtils.GetString("Strings", "Information"), DialogBoxType.Ok, DialogBoxIcon.Information);
                    Close();
                }
                catch (Exception ex)
                {
                    DialogBox.ShowAlert(this, ex.Message, I18nUtils.GetString("Errors", "Error"));
                }
            }

            // Runs after both branches, including after Close. It selects the first template again
            // once the reload completes.
            NavigationCommands.Refresh.Execute(null, this);
        }

        /// <summary>
        /// Loads the tempaltes from the database
        /// </summary>
        private void RefreshTemplates(object sender, ExecutedRoutedEventArgs e)
        {
            // Filled on the worker thread and read only in the completion handler, after DoWork
            // has finished.
            IEnumerable<HtmlTemplate> templates = null;
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (s, dwe) =>
            {
                templates = PelteDexBLL.GetHtmlTemplates();
            };
            worker.RunWorkerCompleted += (s, rwe) =>
            {
                if (rwe.Error != null)
                {
                    DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
                }
                else
                {
                    Templates = new ObservableCollection<HtmlTemplate>(templates);
                }
                // Runs after success or failure, so the first template is selected whenever any is
                // listed.
                if (lstTemplates.HasItems)
                {
                    lstTemplates.SelectedIndex = 0;
                }
            };
            worker.RunWorkerAsync();
        }

        private void ShowHelp(object sender, ExecutedRoutedEventArgs e)
        {
            WPFUtils.OpenHelp("Templates.html");
        }

        private void IsItemSelected(object sender, CanExecuteRoutedEventArgs e)
        {
            // Export and the more-templates link stay disabled until the window is loaded and a
            // template is selected.
            e.CanExecute = this.IsLoaded && lstTemplates.SelectedItem is HtmlTemplate;
        }

        private void CanAlwaysExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void GetTemplates(object sender, ExecutedRoutedEventArgs e)
        {
            Utils.OpenUrl(UrlHelper.GetMoreTemplates());
        }

        private void Browse(object sender, ExecutedRoutedEventArgs e)
        {
            var fbd = new System.Windows.Forms.FolderBrowserDialog();
            fbd.ShowNewFolderButton = true;
            // The dialog opens at the current destination text, and the user's choice replaces it
            // only on OK.
            fbd.SelectedPath = txtDestinationPath.Text;
            fbd.Description = I18nUtils.GetString("Strings", "Export");
            if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                txtDestinationPath.Text = fbd.SelectedPath;
            }
        }

        private void ShowTemplatesFolder(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Opens the templates folder beside the application in the shell; a missing folder
                // or failed launch shows as an alert.
                string templatesPath = System.IO.Path.Combine(Galrador.WPF.WPFUtils.GetApplicationPath(), "templates");
                System.Diagnostics.Process.Start(templatesPath);
            }
            catch (Exception ex)
            {
                DialogBox.ShowAlert(this, ex.Message, I18nUtils.GetString("Errors", "Error"));
            }
        }
    }
}
