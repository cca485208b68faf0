/*
 * A first-run wizard with a start tab and a finish tab. Next on the start tab saves settings
 * derived from the chosen folder, reloads configuration, and asks before replacing an existing
 * database. It then builds a new database with sample recipes on a background worker and creates
 * the snapshots and icons folders before moving to the finish tab. Finish closes the wizard with a
 * true result. Any exception on the start step shows an alert and leaves the wizard on that tab.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.ComponentModel;
using System.Diagnostics;
using System.Security.Principal;

using Galrador.UI;
using Galrador.WPF;
using Importer;

using PelteDex;
using PelteDex.Core;
using PelteDex.DAL;
using PelteDex.Shared;

namespace PelteDex {
	public partial class WinInstaller {

		public WinInstaller() {
			this.InitializeComponent();
			// The default folder sits under the user's roaming application data.
			this.txtDBPath.Text = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PelteDex");
		}

		private void BrowseForDBFile(object sender, RoutedEventArgs e) {
			FolderBrowserDialog dlg = new FolderBrowserDialog();
			dlg.ShowNewFolderButton = true;
			// Opens the browser at the folder currently typed in.
			dlg.SelectedPath = this.txtDBPath.Text;
			dlg.Description = I18nUtils.GetString("Strings", "ChooseFolder");
			if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
				this.txtDBPath.Text = dlg.SelectedPath;
			}
		}

		protected void btnPrevious_Click(object sender, RoutedEventArgs e) {
			// Tab names are lowercased, so the cases match the x:Name values no matter how they
			// are capitalised.
			switch((this.tabWizard.SelectedItem as TabItem).Name.ToLower()) {
				case "tbdb":
					this.tbStart.IsSelected = true;
					// The start tab is the first tab, so Previous is hidden there.
					this.btnPrevious.Visibility = Visibility.Hidden;
					break;
				case "tbfinish":
					this.tbStart.IsSelected = true;
					this.btnPrevious.Visibility = Visibility.Hidden;
					break;
			}
			// Puts back the Next label, which the finish step replaced with Finish.
			this.btnNext.Content = I18nUtils.GetString("Strings", "NextMnemonic");
		}

		protected void btnNext_Click(object sender, RoutedEventArgs e) {
			switch((this.tabWizard.SelectedItem as TabItem).Name.ToLower()) {
				case "tbstart":
					try {
						
						// All three paths come from the chosen folder: C:\Data gives
						// C:\Data\recipes.db3, C:\Data\snapshots and C:\Data\icons.
						string dbPath = Path.Combine(this.txtDBPath.Text, "recipes.db3");
						string snapshotsPath = Path.Combine(this.txtDBPath.Text, "snapshots");
						string iconsPath = Path.Combine(this.txtDBPath.Text, "icons");

						Properties.Settings.Default.DatabasePath = dbPath;
						Properties.Settings.Default.SnapshotsPath = snapshotsPath;
						Properties.Settings.Default.DefaultAuthor = WindowsIdentity.GetCurrent().Name;
						Properties.Settings.Default.Save();

						// database location has changed, must reinitialize
						WPFConfiguration.LoadConfiguration();

						// Set to true only when a new database must be built. If the user keeps an
						// existing file, creation is skipped but the folders are still made.
						bool setStatement = false;
						if (File.Exists(dbPath)) {
							DialogBoxButton result = DialogBox.Show(this, I18nUtils.GetString("Strings", "FileExistsOverWriteFmt", dbPath), 
								I18nUtils.GetString("Strings", "DatabaseExists"), DialogBoxType.Question, DialogBoxIcon.Exclamation, DialogBoxButton.No | DialogBoxButton.Yes);
							if (result == DialogBoxButton.Yes) {
								// The old file is deleted before CreateDatabase runs, so the new
								// database replaces it.
								File.Delete(dbPath);
								setStatement = true;
							}
						}
						else {
							setStatement = true;
						}

						// create the database and sample data
						if (setStatement) {
							BackgroundWorker bw = new BackgroundWorker();
							ILogProvider logger = new BackgroundWorkerLogger(bw);
							bw.WorkerReportsProgress = true;
							bw.DoWork += (s, dwe) => {
								SqLiteDal service = new SqLiteDal();
								service.CreateDatabase(true);
								
								string iconDir = PelteDexBLL.GetCustomIconsBaseDirectory();
								if (!Directory.Exists(iconDir)) {
									Directory.CreateDirectory(iconDir);
								}

								string appPath = WPFUtils.GetApplicationPath();
								// The sample archive is named by its path inside the application
								// folder.
								ImportFile[] files = new ImportFile[] {  
										new ImportFile { FileContents = string.Empty, FileName = Path.Combine(appPath, "sampledata.zip"), FileType = Constants.DataType.Zip }
									};
								Importer.Importer.ImportXml(files, true, true, logger);
							};
							bw.RunWorkerCompleted += (s, rwe) => {
								// Runs whether the worker failed or not, so the status is always
								// cleared and Next re-enabled.
								SetStatus(null);
								this.btnNext.IsEnabled = true;
								if (rwe.Error != null) {
									throw rwe.Error;
								}
							};

							SetStatus(I18nUtils.GetString("Strings", "Working"));
							// Disabled so Next cannot start the step again while the worker runs.
							this.btnNext.IsEnabled = false;
							bw.RunWorkerAsync();
							// The folder creation and the tab change below run only after this
							// call returns.
							WPFUtils.WaitForWorker(bw);
						}

						// Made whether or not the database was rebuilt. Folders that already exist
						// are left alone.
						if (!Directory.Exists(snapshotsPath)) { Directory.CreateDirectory(snapshotsPath); }

						// let's use cusotm icons!
						if (!Directory.Exists(iconsPath)) { Directory.CreateDirectory(iconsPath); }

						// The next click on the button, now labelled Finish, closes the wizard.
						this.tbFinish.IsSelected = true;
						this.btnNext.Content = I18nUtils.GetString("Strings", "FinishMnemonic");
						this.btnPrevious.Visibility = Visibility.Visible;

					}
					catch (Exception ex) {
						// An exception thrown before the tab change skips it, so the user stays on
						// the start tab and can try again.
						DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ErrorCreatingDBFmt", ex.Message), I18nUtils.GetString("Errors", "Error"));
					}
					break;
				case "tbfinish":
					this.DialogResult = true;
					break;
			}
		}
		/// <summary>
		/// One handler serves all the link buttons and picks the action by which button raised the
		/// event.
		/// </summary>
		private void btnClick(object sender, RoutedEventArgs e) {
			if (sender == this.btnWiki) {
				Process.Start("http://wiki.recipe-maker.example/index.php?title=PelteDex");
			}
			else if (sender == this.btnMoreRecipes) {
				Process.Start("http://www.recipe-site.example/page/recipes.aspx");
			}
			else if (sender == this.btnRecipeCloud) {
				Process.Start("http://recipe-site.example/MyRecipes.aspx");
			}
			else if (sender == this.btnHelpFile) {
				// Sends help through the Help command, so the window's command binding handles it
				// the same way as the keyboard shortcut.
				ApplicationCommands.Help.Execute(null, this);
			}
		}
		private void ShowHelp(object sender, ExecutedRoutedEventArgs e) {
			WPFUtils.OpenHelp(null);
		}
		/// <summary>
		/// A null message hides both the progress bar and the label; any other message shows both
		/// with that text.
		/// </summary>
		private void SetStatus(string message) {
			if (message == null) {
				this.prgStatus.Visibility = Visibility.Collapsed;
				this.lblStatus.Visibility = Visibility.Collapsed;
			}
			else {
				this.prgStatus.Visibility = Visibility.Visible;
				this.lblStatus.Visibility = Visibility.Visible;
				this.lblStatus.Text = message;
			}
		}
	}
}
