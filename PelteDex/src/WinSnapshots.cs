/*
 * Shows the saved dish snapshots and lets the user reload the list, recaption or delete a
 * snapshot, open its recipe, or send it to Flickr or Picasa. Every database call runs on the
 * shared worker field. Each operation first waits for the previous worker to finish, then replaces
 * it with a new one. The DoWork handler runs off the UI thread, while completion handlers update
 * controls and call CommandManager.InvalidateRequerySuggested so that command buttons re-check
 * whether they are enabled. The list is first filled by the Refresh command that Window_Loaded
 * raises.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using PelteDex.DAL;
using Galrador.UI;
using Galrador.WPF;

namespace PelteDex
{
	/// <summary>
	/// Interaction logic for WinSnapshots.xaml
	/// </summary>
	public partial class WinSnapshots : Window
	{
		/// <summary>
		/// GoToRecipe raises this with the selected snapshot's ItemID so that the host can open the
		/// linked recipe.
		/// </summary>
		public event RequestNavigateEventHandler RequestNavigate;

		/// <summary>
		/// Holds the most recent background job; null until the first refresh starts.
		/// </summary>
		private BackgroundWorker worker;

		public WinSnapshots()
		{
			InitializeComponent();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// The first data load happens here, not in the constructor, so it runs once the
			// window's controls and command bindings are live.
			NavigationCommands.Refresh.Execute(null, this);
		}

		private void CanAlwaysExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		/// <summary>
		/// Before the window has loaded, the selection-based commands stay disabled.
		/// </summary>
		private void IsSnapshotSelected(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = this.IsLoaded && lstSnapshots.SelectedItem != null;
		}

		/// <summary>
		/// Refresh stays disabled while any job, including a save or delete, is running on the
		/// shared worker.
		/// </summary>
		private void IsWorkerBusy(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = this.IsLoaded && (worker == null || !worker.IsBusy);
		}

		/// <summary>
		/// Reloads every snapshot from the database, replacing the list's ItemsSource on success.
		/// </summary>
		private void RefreshSnapshots(object sender, ExecutedRoutedEventArgs e)
		{
			// Wait for the worker to finish up if necessary
			WPFUtils.WaitForWorker(worker);

			// Perform background data reload
			worker = new BackgroundWorker();
			// Runs on a pool thread, so it only builds a plain list and touches no controls.
			worker.DoWork += new DoWorkEventHandler((s, dwe) =>
			{
                List<ObservableSnapshot> snaps = new List<ObservableSnapshot>();

                SqLiteDal dal = new SqLiteDal();
                IEnumerable<PelteDex.Shared.ISnapshot> snapshotsFromDb = dal.GetSnapshots();
                foreach (PelteDex.Shared.ISnapshot eachSnapshot in snapshotsFromDb) {
                    snaps.Add(new ObservableSnapshot(eachSnapshot));
                }

                // Passed to RunWorkerCompleted through Result rather than assigned to the list
                // directly.
                dwe.Result = snaps;
			});

			// Runs on the UI thread that started the worker, so it may update controls.
			worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler((s, rwe) =>
			{
				// A null status hides both the label and the progress bar, whether loading
				// succeeded or not.
				SetStatus(null);

				if (rwe.Error != null)
				{
					DialogBox.ShowAlert(this, rwe.Error.Message, Shared.I18nUtils.GetString("Errors", "Error"));
				}
				else
				{
					// The count shown in the status bar comes from the list just loaded, for
					// example 12 snapshots gives the formatted "NumSnapshotsFmt" text with "12".
					List<ObservableSnapshot> snaps = rwe.Result as List<ObservableSnapshot>;

					if (snaps != null)
						lstSnapshots.ItemsSource = snaps;

					lstSnapshots.IsEnabled = true;

					RecordCountChanged(snaps.Count());
				}

				CommandManager.InvalidateRequerySuggested();
			});

			// Disabled until the load completes, so the user cannot act on stale items meanwhile.
			lstSnapshots.IsEnabled = false;
			SetStatus(Shared.I18nUtils.GetString("Strings", "Loading"));

			worker.RunWorkerAsync();
		}

		/// <summary>
		/// Double-clicking an item goes through the Open command, which GoToRecipe handles.
		/// </summary>
		private void lstSnapshots_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			ApplicationCommands.Open.Execute(null, this);
		}

		/// <summary>
		/// Without a subscriber, nothing happens.
		/// </summary>
		private void GoToRecipe(object sender, ExecutedRoutedEventArgs e)
		{
			if (lstSnapshots.SelectedItem is ObservableSnapshot selectedSnapshot)
			{
				if (RequestNavigate != null)
					RequestNavigate(this, Shared.PairingTypes.Recipe, selectedSnapshot.ItemID);
			}
		}

		private void EditCaption(object sender, ExecutedRoutedEventArgs e)
		{
			if (lstSnapshots.SelectedItem is not ObservableSnapshot selectedSnapshot)
				return;

			// The dialog is pre-filled with the current caption.
			WinInputDialog captionDialog = new(Shared.I18nUtils.GetString("Strings", "Caption"), string.Empty)
			{
				Owner = this,
				UserInput = selectedSnapshot.Caption
			};

			// Only an OK result saves; cancel or closing leaves the caption untouched.
			bool? dialogResult = captionDialog.ShowDialog();

			if (dialogResult.GetValueOrDefault() && dialogResult.HasValue)
			{
				// The caption is set on the in-memory object before the background save, which
				// then writes that same object.
				selectedSnapshot.Caption = captionDialog.UserInput;

				// Wait for the worker to finish up if necessary
				WPFUtils.WaitForWorker(worker);

				// Waiting above keeps two writes from running on the database at once.
				worker = new BackgroundWorker();

				worker.DoWork += new DoWorkEventHandler((s, dwe) =>
				{
					SqLiteDal dal = new SqLiteDal();
					dal.EditSnapshot(selectedSnapshot);
				});

				worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler((s, rwe) =>
				{
					if (rwe.Error != null)
						DialogBox.ShowAlert(this, rwe.Error.Message,Shared.I18nUtils.GetString("Errors", "ErrorSaving"));

					CommandManager.InvalidateRequerySuggested();
				});

				worker.RunWorkerAsync();
			}
		}

		/// <summary>
		/// Asks for confirmation, deletes on the worker, then reloads the list.
		/// </summary>
		private void DeleteSnapshot(object sender, ExecutedRoutedEventArgs e)
		{
			if (lstSnapshots.SelectedItem is not ObservableSnapshot selectedSnapshot)
				return;

			if (DialogBox.Show(this, Shared.I18nUtils.GetString("Strings", "DeleteSnapshotPrompt"), Shared.I18nUtils.GetString("Strings",
				"ConfirmDeletion"), DialogBoxType.YesNo, DialogBoxIcon.Question) == DialogBoxButton.Yes)
			{
				// Wait for the worker to finish up if necessary
				WPFUtils.WaitForWorker(worker);

				worker = new BackgroundWorker();

				worker.DoWork += new DoWorkEventHandler((s, dwe) =>
				{
					SqLiteDal dal = new SqLiteDal();
					dal.DeleteSnapshot(selectedSnapshot);
					Core.SnapshotBLL.DeleteSnapshot(selectedSnapshot.ItemID, selectedSnapshot.ID);
				});

				worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler((s, rwe) =>
				{
					if (rwe.Error != null)
						DialogBox.ShowAlert(this, Shared.I18nUtils.GetString("Errors", "ErrorDeletingFmt", rwe.Error.Message), Shared.I18nUtils.GetString("Errors",
							"Error"));

					// The list is reloaded even if the delete failed, so it always reflects what
					// the database holds.
					NavigationCommands.Refresh.Execute(null, this);

					CommandManager.InvalidateRequerySuggested();
				});

				worker.RunWorkerAsync();
			}
		}

		/// <summary>
		/// An upload needs a stored Flickr token; without one, the user is offered the options
		/// window instead.
		/// </summary>
		private void ToFlickr(object sender, ExecutedRoutedEventArgs e)
		{
			if (lstSnapshots.SelectedItem is not ObservableSnapshot selectedSnapshot)
			{
				DialogBox.ShowAlert(this, Shared.I18nUtils.GetString("Errors", "NoSnapshotSelected"), Shared.I18nUtils.GetString("Errors", "Error"));
			}
			else
			{
				if (Properties.Settings.Default.FlickrToken.Length == 0)
				{
					if (DialogBox.Show(this, Shared.I18nUtils.GetString("Strings", "FlickrAuthRequiredPrompt"), Shared.I18nUtils.GetString(
						"Strings", "AuthenticationRequired"), DialogBoxType.YesNo, DialogBoxIcon.Warning, DialogBoxButton.Yes) == DialogBoxButton.Yes)
					{
						PelteDexCommands.Options.Execute(null, this);
					}
					
					// Returns even after the options window, so the user has to invoke the upload
					// again once authorised.
					return;
				}

				new WinFlickr(selectedSnapshot) { Owner = this }.ShowDialog();
			}
		}

		private void ToPicasa(object sender, ExecutedRoutedEventArgs e)
		{
			if (lstSnapshots.SelectedItem is not ObservableSnapshot selectedSnapshot)
			{
				DialogBox.ShowAlert(this, Shared.I18nUtils.GetString("Errors", "NoSnapshotSelected"), Shared.I18nUtils.GetString("Errors", "Error"));
			}
			else
			{
				new WinPicasa(selectedSnapshot) { Owner = this }.ShowDialog();
			}
		}

        /// <summary>
        /// Accepting the options reloads the settings from storage and refreshes the list.
        /// </summary>
        private void ShowOptions(object sender, ExecutedRoutedEventArgs e)
		{
			WinOptions winOptions = new WinOptions
			{
				Owner = this
			};

			if (winOptions.ShowDialog().GetValueOrDefault())
			{
                // Reload settings
                Properties.Settings.Default.Reload();

				NavigationCommands.Refresh.Execute(null, this);
			}
		}

		/// <summary>
		/// Null hides the label and progress bar; any other string shows both, with the text in the
		/// label.
		/// </summary>
		private void SetStatus(string message)
		{
			if (message == null)
			{
				prgStatus.Visibility = Visibility.Hidden;
				lblStatus.Visibility = Visibility.Hidden;
			}
			else
			{
				prgStatus.Visibility = Visibility.Visible;
				lblStatus.Visibility = Visibility.Visible;
				lblStatus.Text = message;
			}
		}

		/// <summary>
		/// A negative count hides the label; zero still shows it.
		/// </summary>
		private void RecordCountChanged(int count)
		{
			if (count >= 0)
			{
				lblRecordCount.Text = Shared.I18nUtils.GetString("Strings", "NumSnapshotsFmt", count.ToString());
				lblRecordCount.Visibility = Visibility.Visible;
			}
			else
			{
				lblRecordCount.Visibility = Visibility.Hidden;
			}
		}

		private void CloseWindow(object sender, ExecutedRoutedEventArgs e)
		{
			Close();
		}
	}
}
