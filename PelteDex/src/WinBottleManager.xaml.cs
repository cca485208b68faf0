/*
 * Edits the list of bottle shapes. Loading raises Refresh, which reloads every bottle on a
 * background worker and restores the previous list index; an empty list gets one untitled bottle
 * through New. The list's selection is bound to SelectedBottle, and the form edits its fields in
 * place. Save validates, then adds or edits through PelteDexBLL depending on whether BottleID
 * is blank, and reloads. Delete asks for confirmation, deletes and reloads. Refresh and save share
 * one worker field and pass the old worker to WPFUtils.WaitForWorker before replacing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Collections.ObjectModel;
using PelteDex.Shared;
using System.IO;
using System.ComponentModel;
using System.Windows.Threading;
using Microsoft.Win32;
using PelteDex.DAL;
using PelteDex.Properties;
using Galrador.UI;
using Galrador.WPF;

namespace PelteDex {
	public partial class WinBottleManager : Window {

		public static readonly DependencyProperty BottlesProperty =
			DependencyProperty.Register(
				"Bottles",
				typeof(ObservableCollection<IWineBottle>),
				typeof(WinBottleManager),
				new UIPropertyMetadata(new ObservableCollection<IWineBottle>())
		);

		public ObservableCollection<IWineBottle> Bottles {
			get { return GetValue(BottlesProperty) as ObservableCollection<IWineBottle>; }
			set { SetValue(BottlesProperty, value); }
		}

		public static readonly DependencyProperty SelectedBottleProperty =
			DependencyProperty.Register(
				"SelectedBottle",
				typeof(ObservableWineBottle),
				typeof(WinBottleManager),
				new UIPropertyMetadata(new ObservableWineBottle())
		);

		public ObservableWineBottle SelectedBottle {
			get { return GetValue(SelectedBottleProperty) as ObservableWineBottle; }
			set { SetValue(SelectedBottleProperty, value); }
		}

		/// <summary>
		/// Shared by RefreshBottles and Save, and replaced on each run.
		/// </summary>
		BackgroundWorker worker;

		public WinBottleManager() {
			Bottles = new ObservableCollection<IWineBottle>();
			InitializeComponent();
		}

		void Window_Loaded(object sender, RoutedEventArgs e) {
			NavigationCommands.Refresh.Execute(null, this);
		}

		private void RefreshBottles(object sender, EventArgs e) {
			// The index is kept, not the item, because the reload builds new objects and the old
			// item would no longer be in the list.
			int index = lstBottles.SelectedIndex;

			WPFUtils.WaitForWorker(worker);
			worker = new BackgroundWorker();

			List<IWineBottle> baseBottles = null;

			worker.DoWork += (s, dwe) => {
				SqLiteDal dal = new SqLiteDal();
				baseBottles = dal.GetWineBottles();
			};

			worker.RunWorkerCompleted += (s, rwe) => {
				// Re-enabled before the error check so that a failed load doesn't leave the list
				// disabled.
				lstBottles.IsEnabled = true;

				if (rwe.Error != null) {
					DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "ErrorLoading"));
					return;
				}

				// Cleared and refilled in place, so the ListBox keeps the same source collection.
				Bottles.Clear();

				baseBottles.ForEach(b => {
					ObservableWineBottle bottle = new ObservableWineBottle(b);
					Bottles.Add(bottle);
				});

				// add a new bottle if there aren't any
				if (!Bottles.Any()) {
					// Runs AddBottle, which leaves one untitled bottle selected so the form has
					// something to edit.
					ApplicationCommands.New.Execute(null, this);
				}
				
				// select the item whose index was preserved before we started 
				if (index >= 0 && index < Bottles.Count){
					// Example: item 3 was selected and a delete leaves 3 bottles, so index 3 is
					// out of range and nothing is selected. With 5 bottles left, index 3 is
					// selected again.
					lstBottles.SelectedIndex = index;
				}
			};

			// Disabled while loading so the selection can't change during the reload.
			lstBottles.IsEnabled = false;
			worker.RunWorkerAsync();
		}

		private void BrowseForPath(object sender, ExecutedRoutedEventArgs e) {

			// display a SaveFileDialog if the txtImage textbox was the 
			//  source of the mouse click
			if (e.Source == this.txtImage) {

				// Acts only when the command's source is txtImage, which the browse button sets
				// through CommandTarget.
				SaveFileDialog sfd = new SaveFileDialog();
				sfd.DefaultExt = string.Empty;
				sfd.Filter = string.Format("{0}|*.*", I18nUtils.GetString("Strings", "AllFiles"));
				sfd.FilterIndex = 1;

				// set a directory if we have one
				try {
					// Picks the current image's folder, else the last folder chosen, else the data
					// directory. A malformed path makes GetDirectoryName throw, and the catch
					// leaves the dialog's default folder.
					if (!string.IsNullOrEmpty(txtImage.Text)) {
						sfd.InitialDirectory = System.IO.Path.GetDirectoryName(txtImage.Text);

					} else if(!string.IsNullOrEmpty(Settings.Default.LastWineImagePath)){
						sfd.InitialDirectory = Settings.Default.LastWineImagePath;

					} else {
						sfd.InitialDirectory = DalConfigurationManager.DataDirectory;

					}
				} catch { /* invalid path? */ }

				// set a filename if there exists one
				sfd.FileName = txtImage.Text;

				sfd.Title = I18nUtils.GetString("Strings", "ChooseFile");
				// A save dialog is used only to choose a path. With no overwrite prompt, an
				// existing image can be picked without a warning.
				sfd.OverwritePrompt = false;

				if (sfd.ShowDialog() == true) {
					txtImage.Text = sfd.FileName;

					// Stored for the next browse that starts with an empty text box.
					Settings.Default.LastWineImagePath = System.IO.Path.GetDirectoryName(txtImage.Text);
					Settings.Default.Save();
				}
			}
		}

		private void CanAlwaysExecute(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = true;
		}

		private void AddBottle(object sender, RoutedEventArgs e) {
			ObservableWineBottle wine = new ObservableWineBottle();
			// An empty BottleID marks the bottle as new, so Save adds it instead of editing it.
			wine.BottleID = string.Empty;
			wine.Name = I18nUtils.GetString("Strings", "Untitled");
			Bottles.Add(wine);
			SelectedBottle = wine;
		}

		private void IsItemSelected(object sender, CanExecuteRoutedEventArgs e) {
			// The IsLoaded check keeps the command disabled until the window has loaded.
			e.CanExecute = (IsLoaded && lstBottles.SelectedItem != null);
		}

		private void lstBottles_KeyDown(object sender, KeyEventArgs e) {
			// handle the delete key myself since the command method breaks
			if (e.Key == Key.Delete) {
				// Passes the selected item, though DeleteBottle reads the selection itself.
				ApplicationCommands.Delete.Execute(lstBottles.SelectedItem, this);
			}
		}

		private void DeleteBottle(object sender, RoutedEventArgs e) {
			
			IWineBottle curBottle = lstBottles.SelectedItem as IWineBottle;
			if (curBottle == null) { return; }

			if (DialogBox.Show(
				this,
				I18nUtils.GetString("Strings", "DeleteBottlePrompt"),
				I18nUtils.GetString("Strings", "ConfirmRemoval"),
				DialogBoxType.YesNo,
				DialogBoxIcon.Warning,
				DialogBoxButton.No
				) == DialogBoxButton.Yes) {
				// Deletes on the UI thread, then reloads. The saved index then selects the bottle
				// that followed the deleted one, if one exists.
				PelteDexBLL.DeleteWineBottle(curBottle);
				RefreshBottles(this, EventArgs.Empty);
			}
		}

		private void Save(object sender, ExecutedRoutedEventArgs e) {
			// A blank name, a zero size or a missing image stops the save after ValidateBottle has
			// shown its message.
			if (SelectedBottle == null || !ValidateBottle()) { return; }

			WPFUtils.WaitForWorker(worker);
			worker = new BackgroundWorker();

			// Captured on the UI thread. DoWork replaces it with the bottle that the add or edit
			// call returns.
			IWineBottle bottle = SelectedBottle;

			worker.DoWork += (s, dwe) => {
				if (string.IsNullOrWhiteSpace(bottle.BottleID)) {
					bottle = PelteDexBLL.AddWineBottle(bottle);
				} else {
					bottle = PelteDexBLL.EditWineBottle(bottle);
				}
			};

			worker.RunWorkerCompleted += (s, rwe) => {
				if (rwe.Error != null) {
					DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ErrorSaving", rwe.Error.Message), I18nUtils.GetString("Errors", "Error"));

				} else {
					// Replaces the selection with a wrapper around the returned bottle.
					Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => SelectedBottle = new ObservableWineBottle(bottle)));

				}

				// Reloads after failure too, so edits from a failed save are replaced by the
				// stored values.
				RefreshBottles(this, null);
			};

			worker.RunWorkerAsync();
		}

		private bool ValidateBottle() {
			bool valid = true;

			// Checks stop at the first failure, which shows its message and moves focus to the
			// field. A width or height of 0 fails, and so does an empty image name.
			if (string.IsNullOrEmpty(SelectedBottle.Name)) {
				DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "NameIsRequired"), I18nUtils.GetString("Errors", "Error"));
				txtName.Focus();
				valid = false;

			} else if (SelectedBottle.Width <= 0 || SelectedBottle.Height <= 0) {
				DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "WidthHeightIntegersGtFmt", "0"), I18nUtils.GetString("Errors", "Error"));
				txtWidth.Focus();
				valid = false;

			} else if (string.IsNullOrEmpty(SelectedBottle.ImageName)) {
				DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ImageIsRequired"), I18nUtils.GetString("Errors", "Error"));
				txtImage.Focus();
				valid = false;
			}

			return valid;
		}

		private void ShowHelp(object sender, RoutedEventArgs e) {
			WPFUtils.OpenHelp("Wine.Botttles.html");
		}
	}
}
