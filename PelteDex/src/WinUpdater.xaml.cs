/*
 * Checks a web update feed for a newer PelteDex build, downloads it and hands it off for
 * installation. Loading the window sends a background GET request carrying the running version,
 * then parses the XML reply on the UI thread. If the listed version is higher and the user agrees,
 * a WebClient download into a temp file begins. The client's events update the progress display
 * and set downloadSuccessful, which the command handlers read to enable Abort, Close and Install.
 */
using System;
using System.Net;
using System.IO;
using System.Xml;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Documents;
using System.Windows.Markup;
using System.ComponentModel;
using Galrador;
using Galrador.UI;
using Galrador.WPF;
using PelteDex.Core;
using PelteDex.Shared;
using PelteDex.Properties;
using PelteDex.Controls;
using Utils = PelteDex.Core.Utils;

namespace PelteDex {
    /// <summary>
    /// Interaction logic for WinUpdater.xaml
    /// </summary>
    public partial class WinUpdater : Window {
        /// <summary>
        /// Single client for the whole window; the constructor wires its events once, and Abort,
        /// Closing and the CanExecute handlers all check its IsBusy state.
        /// </summary>
        private readonly WebClient client;
        /// <summary>
        /// Set by DownloadNewVersion and read by LaunchInstall, which moves this file; it stays
        /// empty if no download was started.
        /// </summary>
        private string _tempFilename = string.Empty;
        /// <summary>
        /// False until a download completes without error or cancellation; it gates the Install
        /// command and becomes the window's DialogResult.
        /// </summary>
        private bool downloadSuccessful;

        Version latestVersion;

        public WinUpdater() {
            InitializeComponent();
            this.client = new WebClient();
            this.client.DownloadFileCompleted += new AsyncCompletedEventHandler(this.client_DownloadFileCompleted);
            this.client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(this.client_DownloadProgressChanged);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            // get the version info for PelteDex
            BackgroundWorker bw = new BackgroundWorker();
            Version currentVersion = Shared.Constants.GetVersion();

            bw.DoWork += delegate(object s, DoWorkEventArgs dwe) {
                // Runs off the UI thread, so it only makes the request; the query carries the app
                // name and the four-part running version, e.g. version=2.0.5.0.
                dwe.Result = HttpRequestUtility.MakeGetRequest(Settings.Default.UpdateURL, "?app=peltedex&version=" + currentVersion.ToString(4));
            };
            bw.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs rwe) {
                this.txtProgress.Text = string.Empty;
                if (rwe.Error != null) {
                    DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
                    return;
                }

                try {
                    string strResult = Convert.ToString(rwe.Result);
                    XmlDocument appcast = new XmlDocument();
                    // With no resolver, LoadXml does not fetch external DTDs or entities named in
                    // the response.
                    appcast.XmlResolver = null;
                    appcast.LoadXml(strResult);

                    XmlNode appcastItem = appcast.SelectSingleNode("/applications/application[@name='PelteDex']");
                    if (appcastItem != null) {
                        // Missing child elements fall back to this empty element, so they read as
                        // empty strings rather than null.
                        var dummy = appcast.CreateElement("dummy");
                        // An absent or malformed latest value makes the Version constructor throw,
                        // which lands in the catch below and shows the error text.
                        latestVersion = new Version((appcastItem.SelectSingleNode("latest") ?? dummy).InnerText);
                        var linkNode = (appcastItem.SelectSingleNode("link") ?? dummy).InnerText;
                        var infoNode = (appcastItem.SelectSingleNode("info") ?? dummy).InnerText;
                        var releaseNotes = (appcastItem.SelectSingleNode("notes") ?? dummy).InnerXml;

                        if (latestVersion > currentVersion) {
                            if (DialogBox.Show(this,
                                I18nUtils.GetString("Strings", "VersionAvailableDownloadPromptFmt", new[] { latestVersion.ToString() }),
                                I18nUtils.GetString("Strings", "NewVersionAvailable"),
                                DialogBoxType.YesNo, DialogBoxIcon.Question, DialogBoxButton.Yes)
                                == DialogBoxButton.Yes)
                            {
                                this.DownloadNewVersion(linkNode, infoNode, releaseNotes);
                            }
                        }
                        else {
                            DialogBox.Show(this,
                                I18nUtils.GetString("Strings", "YouHaveTheLatestVersion"),
                                I18nUtils.GetString("Strings", "Information"),
                                DialogBoxType.Ok, DialogBoxIcon.Information);
                            // Ends the check with a false result once the user has been told there
                            // is nothing newer.
                            this.DialogResult = false;
                        }
                    }
                }
                catch (Exception ex) {
                    this.txtProgress.Text = string.Format("Invalid response: {0}", ex.Message);
                }
            };
            this.txtProgress.Text = I18nUtils.GetString("Strings", "Downloading");
            bw.RunWorkerAsync();
        }


        private void DownloadNewVersion(string linkUrl, string moreInfoUrl, string releaseNotes) {
            try {
                // get a temporary file name to save the download
                this._tempFilename = Path.GetTempFileName();

                // set up Visual Studio-esque links
                if (!string.IsNullOrEmpty(moreInfoUrl)) {
                    this.lnkMoreInfo.Visibility = System.Windows.Visibility.Visible;
                    this.lnkMoreInfo.NavigateUrl = moreInfoUrl;
                }

                // parse the release notes from HTML into WPF
                if (!string.IsNullOrEmpty(releaseNotes)) {
                    string relNotes = Galrador.HtmlXaml.HtmlToXamlConverter.ConvertHtmlToXaml(releaseNotes, true);
                    var relNotesFlow = System.Windows.Markup.XamlReader.Parse(relNotes) as FlowDocument;
                    relNotesFlow.FontFamily = new System.Windows.Media.FontFamily("Segoe UI");
                    this.txtReleaseNotes.Document = relNotesFlow;
                    this.txtReleaseNotes.Visibility = System.Windows.Visibility.Visible;
                    // Grows the notes box from height 0 to 250 over half a second.
                    this.txtReleaseNotes.BeginAnimation(HeightProperty, new DoubleAnimation(0, 250, new Duration(TimeSpan.FromMilliseconds(500))));
                }

                // download the file
                this.txtProgress.Text = I18nUtils.GetString("Strings", "Downloading");
                // Returns at once; progress and the result arrive through the handlers wired in
                // the constructor, while a malformed link throws here and lands in the catch.
                this.client.DownloadFileAsync(new Uri(linkUrl), this._tempFilename);
            }
            catch (Exception ex) {
                this.txtProgress.Text = string.Format("Invalid response: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Invoked on Window.Close(), effectively when the user clicks the OK button
        /// Sets the dialog result
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e) {
            // Closing during a transfer cancels it, and the result reports whether a complete file
            // was obtained.
            this.DialogResult = this.downloadSuccessful;
            if (this.client.IsBusy) {
                this.client.CancelAsync();
            }
        }

        private void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e) {
            // update progressbar and download metrics
            this.prgProgress.Value = e.ProgressPercentage;
            this.txtDownloaded.Text = Utils.PrettyFileSize(e.BytesReceived);
            // Remaining size is total minus received, e.g. 10,000,000 total with 4,000,000
            // received passes 6,000,000.
            this.txtRemaining.Text = Utils.PrettyFileSize(e.TotalBytesToReceive - e.BytesReceived);
            this.txtTotalSize.Text = Utils.PrettyFileSize(e.TotalBytesToReceive);
        }

        /// <summary>
        /// Ends by asking WPF to re-run CanExecute, so Abort, Close and Install reflect the new
        /// state without waiting for user input.
        /// </summary>
        private void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e) {
            this.prgProgress.Value = this.prgProgress.Maximum;
            if (e.Cancelled || e.Error != null) {
                this.downloadSuccessful = false;
                // A cancelled download clears the status text, and only a real error shows its
                // message.
                this.txtProgress.Text = e.Error != null && !e.Cancelled ? string.Format("Invalid response: {0}", e.Error.Message) : string.Empty;
            }
            else {
                this.downloadSuccessful = true;
                this.txtProgress.Text = I18nUtils.GetString("Strings", "Done");
            }

            // update the toolbar
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        private void CanExecuteAbort(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e) {
            // Abort is offered only while the client is transferring.
            e.CanExecute = this.IsLoaded && (this.client != null && this.client.IsBusy);
        }
        private void AbortDownload(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
            if (this.client != null && this.client.IsBusy) {
                this.client.CancelAsync();
            }
        }

        private void CanExecuteCloseWindow(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e) {
            // Close is blocked during a transfer, so a download must finish or be aborted first.
            e.CanExecute = this.IsLoaded && (this.client == null || !this.client.IsBusy);
        }
        private void CloseWindow(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
            this.DialogResult = this.downloadSuccessful;
        }

        private void CanExecuteInstall(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e) {
            e.CanExecute = this.IsLoaded && this.downloadSuccessful;
        }
        private void LaunchInstall(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
            DialogBox.Show(this, I18nUtils.GetString("Strings", "CloseInstallNewVersionFmt", new[] { "PelteDex" }), 
                I18nUtils.GetString("Strings", "RestartNeeded"), DialogBoxType.Ok, DialogBoxIcon.Information);
            try {
                var appDir = WPFUtils.GetApplicationPath();
                var filename = Path.Combine(appDir, string.Format("PelteDex-{0}-{1:MM-dd-HHmm}.zip", this.latestVersion == null ? string.Empty : this.latestVersion.ToString(), DateTime.Now));

                // Move throws if the target already exists or the temp file is gone; the catch
                // then shows the message and the application keeps running.
                System.IO.File.Move(this._tempFilename, filename);
                System.Diagnostics.Process.Start(filename);
                // Shutdown comes only after the package was opened, so a failed move or launch
                // leaves the application open.
                System.Windows.Application.Current.Shutdown();
            }
            catch (Exception ex) {
                DialogBox.Show(this, ex.Message, I18nUtils.GetString("Errors", "Error"));
            }
        }
    }
}
