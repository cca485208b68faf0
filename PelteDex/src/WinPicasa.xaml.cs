/*
 * Uploads a recipe snapshot's full-size photo to the Picasa album named in the settings (or the one
 * typed in), with the Picasa user and password from the settings, on a worker shown in a
 * WinWorkerLog dialog, and stores the address the upload returns on the snapshot; in the form of
 * WinFlickr.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

using Galrador.UI;
using Galrador.WPF;

using PelteDex.Core;
using PelteDex.DAL;
using PelteDex.Shared;

namespace PelteDex {
    public partial class WinPicasa : Window {

        private ISnapshot initialSnapshot;

        public WinPicasa(ISnapshot snapshot) {
            this.InitializeComponent();
            this.initialSnapshot = snapshot;
            this.txtAlbum.Text = Properties.Settings.Default.PicasaAlbum;
        }

        private void Save(object sender, ExecutedRoutedEventArgs e) {
            string filename = SnapshotBLL.GetFullsizePath(this.initialSnapshot.ItemID, this.initialSnapshot.ID);
            string album = this.txtAlbum.Text.Trim();
            string user = Properties.Settings.Default.PicasaUser;
            string password = Properties.Settings.Default.PicasaPassword;

            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.DoWork += delegate(object s, DoWorkEventArgs dwe) {
                StatusChangedEventHandler report = (StatusMessage message) => {
                    worker.ReportProgress(0, message);
                };
                report(new StatusMessage(I18nUtils.GetString("Strings", "UploadingFmt", filename) + "...", StatusMessage.StatusMessageType.Status));
                string address = SnapshotPublisher.PublishToPicasa(report, user, password, album, filename);
                this.initialSnapshot.PicasaUri = address;
                report(new StatusMessage(I18nUtils.GetString("Strings", "PhotoUploadedFmt", address), StatusMessage.StatusMessageType.Success));
                new SqLiteDal().EditSnapshot(this.initialSnapshot);
            };
            worker.RunWorkerCompleted += (s, rwe) => {
                if (rwe.Error != null) {
                    DialogBox.ShowAlert(this, rwe.Error, I18nUtils.GetString("Errors", "Error"));
                }
            };

            WinWorkerLog log = new WinWorkerLog(I18nUtils.GetString("Strings", "PublishingToFmt", "Picasa"), worker);
            log.Owner = this;
            log.ShowDialog();
            if (log.Success) {
                this.DialogResult = true;
            }
        }
    }
}
