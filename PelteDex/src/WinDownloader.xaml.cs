/*
 * Shows a progress dialog while a WebClient downloads one URI to a local file, and lets the user
 * abort it. The download starts when the window loads. Progress events update the bar and byte
 * counts, and the completion event records whether it succeeded. Abort and Close are routed
 * commands whose availability follows client.IsBusy. The outcome is returned through DialogResult,
 * so the window must be opened with ShowDialog.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Net;
using Galrador;
using Galrador.UI;
using PelteDex.Shared;
using Utils = PelteDex.Shared.Utils;

namespace PelteDex {
    /// <summary>
    /// Interaction logic for WinDownloader.xaml
    /// </summary>
    public partial class WinDownloader : Window {
        /// <summary>
        /// When true, the window closes itself as soon as the download finishes, whether it
        /// succeeded, failed or was cancelled.
        /// </summary>
        public static readonly DependencyProperty AutoCloseProperty =
            DependencyProperty.Register("AutoClose", typeof(bool), typeof(WinDownloader), new PropertyMetadata(true));

        private WebClient client;
        /// <summary>
        /// True only after a completion that was neither cancelled nor failed. It stays false if
        /// the window closes earlier.
        /// </summary>
        private bool downloadSuccessful;
        private string fileName;
        private Uri uri;

        public bool AutoClose {
            get { return (bool)GetValue(AutoCloseProperty); }
            set { SetValue(AutoCloseProperty, value); }
        }

        public WinDownloader(Uri uri, string fileName) {
            InitializeComponent();

            this.uri = uri;
            this.fileName = fileName;

            txtFilename.Text = uri.AbsoluteUri;
            client = new WebClient();
            client.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(client_DownloadFileCompleted);
            client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            // Closing by any route, including the title-bar button, reports the recorded outcome
            // to the caller.
            DialogResult = downloadSuccessful;
            if (client != null && client.IsBusy) {
                client.DownloadFileCompleted -= client_DownloadFileCompleted;
                client.DownloadProgressChanged -= client_DownloadProgressChanged;
                client.CancelAsync();
            }
        }

        private void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e) {
            prgProgress.Value = e.ProgressPercentage;
            txtDownloaded.Text = Utils.PrettyFileSize(e.BytesReceived);
            txtRemaining.Text = Utils.PrettyFileSize(e.TotalBytesToReceive - e.BytesReceived);
            txtTotalSize.Text = Utils.PrettyFileSize(e.TotalBytesToReceive);
        }

        private void client_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e) {
            prgProgress.Value = prgProgress.Maximum;
            // An abort ends here with Cancelled set, so an aborted download reports false.
            downloadSuccessful = !e.Cancelled && e.Error == null;

            // close the window
            if (AutoClose) {
                // Setting DialogResult on a dialog also closes it, which runs Window_Closing.
                DialogResult = downloadSuccessful;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            try {
                // Runs asynchronously, so only errors raised while starting the download reach
                // this catch. Later failures arrive in the completion event through e.Error.
                client.DownloadFileAsync(uri, fileName);
            }
            catch (Exception ex) {
                DialogBox.ShowAlert(this, ex.Message, I18nUtils.GetString("Errors", "Error"));
            }
        }

        private void CanExecuteAbort(object sender, CanExecuteRoutedEventArgs e) {
            // Abort is available only while a transfer is running. Close is its opposite, so
            // exactly one of the two buttons is enabled once the window has loaded.
            e.CanExecute = (IsLoaded && client != null && client.IsBusy);
        }

        private void AbortDownload(object sender, ExecutedRoutedEventArgs e) {
            if (client != null && client.IsBusy) {
                client.CancelAsync();
            }
        }

        private void CanExecuteCloseWindow(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = (IsLoaded && (client == null || !client.IsBusy));
        }

        private void CloseWindow(object sender, ExecutedRoutedEventArgs e) {
            DialogResult = downloadSuccessful;
            Close();
        }
    }
}
