/*
 * Uploads a recipe snapshot's full-size photo with a title, description, tags and privacy flags,
 * then stores the returned photo ID on the snapshot in the database. The constructor seeds the
 * description from the snapshot caption. On load, a background worker fetches the recipe so its
 * name fills the title. Save reads every field on the UI thread, then runs the upload and the
 * database update on a worker that is handed to a WinWorkerLog dialog.
 */
using System; 
using System.Text; 
using System.Windows; 
using System.Windows.Input;
using System.Windows.Controls;
using System.ComponentModel;
using System.Xml.XPath;

using Galrador.UI;
using Galrador.WPF;

using PelteDex;
using PelteDex.DAL;
using PelteDex.Core;
using PelteDex.Shared;

namespace PelteDex {
	public partial class WinFlickr {

		private ISnapshot initialSnapshot;

		public WinFlickr (ISnapshot snapshot) {
			this.InitializeComponent(); 
			this.initialSnapshot = snapshot;
			this.txtDescription.Text = snapshot.Caption;
		}

		/// <summary>
		/// Any load error, or a result that is not a RecipeBase, leaves the title box as it was.
		/// </summary>
		private void Window_Loaded (object sender, RoutedEventArgs e) {
			BackgroundWorker bw = new BackgroundWorker();
			bw.DoWork += (s, dwe) => {
				SqLiteDal service = new SqLiteDal();
				dwe.Result = service.GetRecipe(this.initialSnapshot.ItemID);
			};
			bw.RunWorkerCompleted += (s, rwe) => {
				if (rwe.Error == null) {
					RecipeBase recipe = rwe.Result as RecipeBase;
					if (recipe != null) {
						this.txtTitle.Text = recipe.Name;
					}
				}
			};
			bw.RunWorkerAsync();
		}

		private void Save (object sender, ExecutedRoutedEventArgs e) {
			string filename = SnapshotBLL.GetFullsizePath(this.initialSnapshot.ItemID, this.initialSnapshot.ID);
			string title = this.txtTitle.Text.Trim();
			string description = this.txtDescription.Text.Trim();
			string tags = this.txtTags.Text.Trim();
			// IsChecked is null for an indeterminate box, so null counts as unchecked.
			bool isPublic = (this.chkPublic.IsChecked ?? false) == true;
			bool isFamily = (this.chkFamily.IsChecked ?? false) == true;
			bool isFriends = (this.chkFriends.IsChecked ?? false) == true;

			BackgroundWorker worker = new BackgroundWorker();
			worker.WorkerReportsProgress = true;
			// Runs off the UI thread, so it uses only the values captured above and never reads
			// the controls.
			worker.DoWork += delegate(object s, DoWorkEventArgs dwe) {
				// Sends each status message through ReportProgress, so ProgressChanged listeners
				// receive it.
				StatusChangedEventHandler report = (StatusMessage message) => {
					worker.ReportProgress(0, message);
				};

				report(new StatusMessage(I18nUtils.GetString("Strings", "UploadingFmt", filename) + "...", StatusMessage.StatusMessageType.Status));
				// If the upload throws, the worker stops here and nothing is saved; the error
				// reaches RunWorkerCompleted through rwe.Error.
				string flickrId = SnapshotPublisher.PublishToFlickr(report, filename, title, description, tags, isPublic, isFamily, isFriends);
				// The ID is set on the snapshot object first, so EditSnapshot below persists it.
				this.initialSnapshot.FlickrID = flickrId;
				report(new StatusMessage(I18nUtils.GetString("Strings", "PhotoUploadedFmt", flickrId), StatusMessage.StatusMessageType.Success));	
				
				report(new StatusMessage(I18nUtils.GetString("Strings", "SavingID") + "...", StatusMessage.StatusMessageType.Status));
				try {
					SqLiteDal service = new SqLiteDal();
					service.EditSnapshot(this.initialSnapshot);
					report(new StatusMessage(I18nUtils.GetString("Strings", "Done"), StatusMessage.StatusMessageType.Success));	
				}
				catch (Exception ex) {
					report(new StatusMessage(ex.Message, StatusMessage.StatusMessageType.Error));	
				}
			};
			worker.RunWorkerCompleted += (s, rwe) => {
				if (rwe.Error != null) {
					DialogBox.ShowAlert(this, rwe.Error, I18nUtils.GetString("Errors", "Error"));
				}
			};

			WinWorkerLog log = new WinWorkerLog(I18nUtils.GetString("Strings", "PublishingToFmt", "Flickr"), worker);
			log.Owner = this;
			log.ShowDialog();
			// The dialog closes with a true result only when the log window reports success.
			if (log.Success) {
				this.DialogResult = true;
			}
		}
	}
}
