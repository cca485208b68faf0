/*
 * Runs a modal window that installs a license key by authenticating it online in the background,
 * or by looking up the customer's purchased keys through the order web service with a username and
 * password. Either path ends in InstallLicense(string), which starts a BackgroundWorker. When the
 * work completes, its handler validates the returned license through
 * PelteDexLicense.ValidateLicense, writes it to the license file or type, and closes the
 * window. The _license field is the dialog's current license. ShowDialog seeds it and returns it,
 * and load, uninstall and authentication update it before UpdateLicenseInfo refreshes the buttons
 * and status text. SetStatus shows a progress bar and turns the inputs off while background work
 * runs. PelteDexLicenseInfo reads and writes the XML product information stored inside a key.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using Infralution.Licensing;
using Galrador;
using Galrador.UI;
using System.Collections.Generic;
using System.Linq;
using PelteDex.OrderService;
using System.Xml;
using PelteDex.Shared;
using System.Windows.Automation;

namespace PelteDex.Licensing {
    /// <summary>
    /// Dialog for installing a license key: the user can copy and paste the authentication key or
    /// there is a form for specifying authentication details when authenticating this computer
    /// If the user has a valid license key then the license is installed - otherwise we show
    /// license status details.
    /// </summary>
    public partial class AuthenticatedLicenseInstallDialog : Window
    {
        // License that we are installing
        private AuthenticatedLicense _license;

        // Helper class for handling the license file
        private AuthenticatedLicenseProvider _licenseProvider;

        // Authentication context when expecting to return a license
        protected BackgroundWorker authenticationWorker;
        /// <summary>
        /// This WinForms timer ticks every second while an authentication runs and shows the
        /// working text. It is started by InstallLicense and stopped when the worker completes.
        /// </summary>
        protected System.Windows.Forms.Timer authenticationTimer;

        // Type to license
        private Type _licenseType;

        // File for storing the license
        private string _licenseFile;



        #region Constructors

        /// <summary>
        /// Default Constructor
        /// </summary>
        public AuthenticatedLicenseInstallDialog()
        {
            this.InitializeComponent();
        }

        #endregion Constructors


        #region "Public Properties"

        /// <summary>
        /// Property gets or sets the license provider implemenation we are using
        /// </summary>
        public AuthenticatedLicenseProvider LicenseProvider
        {
            get
            {
                // The provider is created lazily on first use through the overridable
                // GetLicenseProvider, unless a caller assigned one first.
                if (_licenseProvider == null)
                {
                    _licenseProvider = GetLicenseProvider();
                }
                return _licenseProvider;
            }
            set { _licenseProvider = value; }
        }


        /// <summary>
        /// Property gets or sets the type to be licensed (defaults to null)
        /// </summary>
        public Type TypeToLicense { get; set; }

        /// <summary>
        /// Property gets or sets the license file
        /// </summary>
        public string LicenseFile { get; set; }

        /// <summary>
        /// Property gets or sets the license that is currently installed (defaults to Null which is
        /// no license installed)
        /// </summary>
        public AuthenticatedLicense InstalledLicense { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Show the dialog as a modal dialog
        /// </summary>
        public AuthenticatedLicense ShowDialog(string licenseFile, AuthenticatedLicense installedLicense)
        {
            // A null path is rejected because installing and uninstalling write to _licenseFile
            // whenever _licenseType is null.
            if (licenseFile == null)
            {
                throw new ArgumentNullException("licenseFile");
            }
            this._licenseFile = licenseFile;
            this._license = installedLicense;
            // The base WPF ShowDialog blocks until the window closes. Handlers may replace or
            // clear _license in the meantime, so the caller receives the final state rather than
            // installedLicense.
            base.ShowDialog();
            return _license;
        }

        #endregion Public Methods


        #region Settings

        /// <summary>
        /// Property determines if we allow multi line authentication keys
        /// </summary>
        public bool AllowMultilineKeys { get; set; }

        #endregion Settings


        #region Initialization and Event Handlers

        /// <summary>
        /// Initialize the controls from the license
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The worker and timer are created here, on load, not in the constructor. Install
            // commands must therefore not run before the window has loaded, or they would use null
            // references.
            UpdateLicenseInfo();
            // Create the background worker to update the license information asychronously
            authenticationWorker = new BackgroundWorker();
            authenticationWorker.WorkerSupportsCancellation = true;
            authenticationWorker.DoWork += OnAuthenticateKey;
            authenticationWorker.RunWorkerCompleted += OnAuthenticateKeyComplete;
            // Create timer to update with current license information
            authenticationTimer = new System.Windows.Forms.Timer();
            authenticationTimer.Interval = 1000;
            authenticationTimer.Tick += OnAuthenticationTimerTick;
        }

        /// <summary>
        /// Install the entered license key
        /// </summary>
        protected virtual void OnInstallButtonClick(object sender, EventArgs e)
        {
            InstallLicense(txtLicenseKey.Text);
        }

        #endregion Initialization and Event Handlers

        #region Command Handlers

        /// <summary>
        /// Event handler for introduction of an Authentication key
        /// </summary>
        protected virtual void InstallLicense(object sender, System.Windows.Input.ExecutedRoutedEventArgs executedRoutedEventArgs)
        {
            InstallLicense(txtLicenseKey.Text);
        }

        /// <summary>
        /// Save the current license to a file
        /// </summary>
        protected virtual void SaveLicense(object sender, System.Windows.Input.ExecutedRoutedEventArgs executedRoutedEventArgs)
        {
            // This saves whatever _license currently holds. btnSave is only enabled by
            // UpdateLicenseInfo when _license is non-null.
            SaveAuthenticatedLicense(this._license);
        }

        #endregion Event Handlers


        #region Overridable Methods

        /// <summary>
        /// Remove the installed license
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UninstallLicense(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Removal happens only after the user confirms with Yes. Any failure from the provider
            // is shown as an alert and leaves _license unchanged.
            if (DialogBox.Show(this, I18nUtils.GetString("Strings", "ConfirmRemoveLicense"), I18nUtils.GetString("Strings", "ConfirmRemoval"), DialogBoxType.Question, DialogBoxIcon.Critical, DialogBoxButton.YesNo) == DialogBoxButton.Yes)
            {
                try
                {
                    // The file-based overload is used unless a license type was set. The same
                    // choice is made wherever a license is installed.
                    if (this._licenseType == null)
                    {
                        LicenseProvider.UninstallLicense(this._licenseFile);
                    }
                    else
                    {
                        LicenseProvider.UninstallLicense(this._licenseType);
                    }
                    this._license = null;
                    UpdateLicenseInfo();
                }
                catch (Exception ex)
                {
                    DialogBox.ShowAlert(this, ex.Message, I18nUtils.GetString("Errors", "Error"));
                }
            }
        }

        /// <summary>
        /// Load a license from a file selected by the user
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoadLicense(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Select the license file
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.Title = I18nUtils.GetString("Strings", "Load");
            dlg.Filter = "License Files|*.lic";
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Read the license and validate it 
                AuthenticatedLicense tempLicense = LicenseProvider.ReadLicense(dlg.FileName);
                if (tempLicense != null)
                {
                    // ValidateLicense on the provider sets the license's Status. It must run
                    // before Status is read on the next line.
                    LicenseProvider.ValidateLicense(tempLicense);
                    // The file must pass both the provider's status check and the product version
                    // and expiry check before it replaces the current license. The product check
                    // shows its own alert when it fails.
                    if (tempLicense.Status == AuthenticatedLicenseStatus.Valid && ValidateLicense(tempLicense))
                    {
                        _license = tempLicense;
                        if (this._licenseType == null)
                        {
                            LicenseProvider.InstallLicense(this._licenseFile, tempLicense);
                        }
                        else
                        {
                            LicenseProvider.InstallLicense(this._licenseType, tempLicense);
                        }
                        UpdateLicenseInfo();
                    }
                    else
                    {
                        LicenseProvider.ShowInvalidStatusMessage(tempLicense);
                    }
                }
            }
        }

        /// <summary>
        /// Get the license provider implementation - this can be overridden to use a licensed
        /// version of the provider
        /// </summary>
        /// <returns></returns>
        protected virtual AuthenticatedLicenseProvider GetLicenseProvider()
        {
            return new AuthenticatedLicenseProvider();
        }

        /// <summary>
        /// Perform the authentication in the background
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAuthenticateKey(object sender, DoWorkEventArgs e)
        {
            string authenticationKey = e.Argument as string;

            try
            {
                AuthenticatedLicense license = LicenseProvider.AuthenticateKey(authenticationKey);
                e.Result = license;
            }
            catch (Exception ex)
            {
                e.Result = ex;
            }
        }

        /// <summary>
        /// Update when done - save the license if authenticated otherwise report error
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAuthenticateKeyComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            // Stopping the timer and calling SetStatus(null) first ends the busy display and turns
            // the inputs back on before any message box appears.
            authenticationTimer.Stop();
            SetStatus(null);
            this.Cursor = Cursors.Arrow;
            if (e.Result is AuthenticatedLicense)
            {
                AuthenticatedLicense license = (e.Result as AuthenticatedLicense);
                // A license the server accepts can still fail the local version or expiry check.
                // In that case ValidateLicense has already shown the reason, nothing is installed,
                // and the dialog stays open.
                if (ValidateLicense(license))
                {
                    if (this._licenseType == null)
                    {
                        LicenseProvider.InstallLicense(this._licenseFile, license);
                    }
                    else
                    {
                        LicenseProvider.InstallLicense(this._licenseType, license);
                    }
                    DialogBox.Show(this, "Thanks for registering PelteDex", "Thank You", DialogBoxType.Message, DialogBoxIcon.Info, DialogBoxButton.OK);
                    this._license = license;
                    // Closing while _license is set always takes the plain close path in
                    // CloseWindow, so a successful install never triggers the evaluation shutdown
                    // check.
                    CloseWindow(this, null);
                    txtLicenseKey.Text = string.Empty;
                }
            }
            else
            {
                if (e.Result is System.Exception)
                {
                    Exception ex = e.Result as Exception;
                    // Too many activations gets its own message, separate from connection or other
                    // errors.
                    if (e.Result is AuthenticationsExceededException)
                    {
                        DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "TooManyActivations"), I18nUtils.GetString("Errors", "AuthenticationError"));
                    }
                    else
                    {
                        string error;

                        if (ex is WebException)
                        {
                            error = string.Format(I18nUtils.GetString("Errors", "ErrorConnecting"));
                        }
                        else
                        {
                            error = string.Format(I18nUtils.GetString("Errors", "AuthenticationErrorLoadManually"), ex.Message);
                        }

                        // For other failures the user may save an unauthenticated license built
                        // from the typed key and this computer's ID, with a null authentication,
                        // to a file of their choice.
                        if (DialogBox.Show(this, error, I18nUtils.GetString("Errors", "Error"), DialogBoxType.Question, DialogBoxIcon.Error, DialogBoxButton.YesNo) == DialogBoxButton.Yes)
                        {
                            string productName = AuthenticatedLicenseProvider.Parameters.ProductName;
                            string computerID = LicenseProvider.GetComputerID();
                            AuthenticatedLicense license = new AuthenticatedLicense(productName, txtLicenseKey.Text, computerID, null);
                            this.SaveAuthenticatedLicense(license);
                        }
                    }

                }
                else
                {
                    // This branch is reached when the result is neither a license nor an
                    // exception, for example a null result from AuthenticateKey.
                    DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "InvalidLicenseKey"), I18nUtils.GetString("Errors", "AuthenticationError"));
                }
            }
            // The install controls are re-enabled on every path, whether the attempt succeeded or
            // failed, so the user can retry.
            UpdateLicenseInfo();
            grdButtons.IsEnabled = true;
            btnInstall.IsEnabled = true;
        }

        /// <summary>
        /// This returns true when PelteDexLicense.ValidateLicense reports no error message.
        /// Otherwise it shows that message in an alert and returns false, so callers need not
        /// report the failure again.
        /// </summary>
        private bool ValidateLicense(AuthenticatedLicense license)
        {
            bool valid = false;

            string error = PelteDexLicense.ValidateLicense(license);

            if (string.IsNullOrEmpty(error))
            {
                valid = true;
            }
            else
            {
                DialogBox.ShowAlert(this, error, I18nUtils.GetString("Errors", "Error"));
            }

            return valid;
        }

        /// <summary>
        /// Update the cursor when the timer ticks
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAuthenticationTimerTick(object sender, EventArgs e)
        {
            // Set the cursor to wait
            this.Cursor = Cursors.Wait;
            // The working text is selected so it stands out in the read-only status box. The tick
            // repeats every second until the worker completes.
            txtLicenseStatus.Text = I18nUtils.GetString("Strings", "Working");
            txtLicenseStatus.SelectAll();
            this.Cursor = Cursors.Wait;
        }

        /// <summary>
        /// Save the current license to a file
        /// </summary>
        private void SaveAuthenticatedLicense(AuthenticatedLicense license)
        {
            System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
            dlg.Title = I18nUtils.GetString("Strings", "Save");
            dlg.Filter = "License Files|*.lic";
            dlg.FileName = "License.lic";
            dlg.DefaultExt = "lic";
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // WriteLicense is only called when the user confirms a path. Cancelling the save
                // dialog writes nothing.
                LicenseProvider.WriteLicense(dlg.FileName, license);
            }
        }

        /// <summary>
        /// Install the specified authentication key 
        /// </summary>
        protected virtual void InstallLicense(string authenticationKey)
        {
            // Update the form
            txtLicenseStatus.Text = I18nUtils.GetString("Strings", "Working");
            // Turning off the button grid and the install button while the worker runs stops a
            // second RunWorkerAsync. Calling that on a busy BackgroundWorker throws
            // InvalidOperationException.
            this.Cursor = Cursors.Wait;
            this.grdButtons.IsEnabled = false;
            this.btnInstall.IsEnabled = false;
            authenticationTimer.Start();
            SetStatus(I18nUtils.GetString("Strings", "Working"));

            // Do the activation in the background
            this.authenticationWorker.RunWorkerAsync(authenticationKey);
        }

        /// <summary>
        /// Update the dialog controls with the current license info
        /// </summary>
        protected virtual void UpdateLicenseInfo()
        {
            // Save and Uninstall are enabled only while a license is held. With no license, the
            // computer ID comes from a new provider, not the cached LicenseProvider.
            btnSave.IsEnabled = !(_license == null);
            btnUninstall.IsEnabled = !(_license == null);
            if (_license == null)
            {
                txtLicenseStatus.Text = I18nUtils.GetString("Strings", "NoLicenseIsInstalled");
                txtComputerID.Text = GetLicenseProvider().GetComputerID();
            }
            else
            {
                txtLicenseStatus.Text = I18nUtils.GetString("Strings", "Valid");
                txtComputerID.Text = _license.ComputerID;
            }
        }

        /// <summary>
        /// Enable the install button only when a key has been entered
        /// </summary>
        protected virtual void OnAuthenticationKeyTextChanged(object sender, EventArgs e)
        {
            // Trimming means a key made only of spaces keeps Install disabled.
            btnInstall.IsEnabled = !(string.IsNullOrEmpty(txtLicenseKey.Text.Trim()));
        }

        #endregion Overridable Methods

        #region i18n
        /// <summary>
        /// This is the close handler for both the Close button and a successful install. Without a
        /// license, it shuts down the whole application when the evaluation monitor is invalid or
        /// has counted more than 30 days in use. Otherwise it only closes this window.
        /// </summary>
        private void CloseWindow(object sender, ExecutedRoutedEventArgs e)
        {
            if (_license == null)
            {
                // Using the application without a license so just shut down.
                EvaluationMonitor monitor = PelteDexLicense.GetEvaluationMonitor();

                if (monitor.Invalid || monitor.DaysInUse > 30)
                {
                    Application.Current.Shutdown();
                }
                else
                {
                    this.Close();
                }
            }
            else
            {
                // Have a valid license so it is safe to close
                this.Close();
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // This only asks the worker to cancel. Its handler does not check CancellationPending,
            // so a running authentication call still completes.
            if (authenticationWorker.IsBusy)
            {
                authenticationWorker.CancelAsync();
            }
        }
        #endregion


        #region Supporting Methods

        private void LookupLicense(object sender, ExecutedRoutedEventArgs e)
        {
            BackgroundWorker worker = new BackgroundWorker();
            string username = txtUsername.Text;
            string password = txtPassword.Password;


            // Both username and password must be non-empty before the order service is contacted.
            // Otherwise the incorrect-credentials alert is shown at once.
            if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
            {
                worker.DoWork += (s, dwe) =>
                {
                    OrderService.OrderService os = new OrderService.OrderService();
                    // This web service call sits outside the try below, so a connection failure
                    // reaches RunWorkerCompleted as rwe.Error with its own message.
                    XmlNode license = os.GetLicense(username, password);

                    List<LicenseKey> keys = new List<LicenseKey>();

                    // Parse license list from the web service
                    try
                    {
                        string xmlLicense = license.InnerXml;
                        XElement root = XElement.Parse(xmlLicense);

                        // The service reports failures as a root element named error, whose text
                        // is HTML-decoded.
                        if (root.Name == "error")
                        {
                            throw new Exception(HtmlUtils.HtmlDecode(root.Value));
                        }

                        // Each key child element of the root becomes one LicenseKey. A response
                        // with no key elements leaves the list empty, and the completed handler
                        // reports that as having no orders.
                        var elemKeys = root.Elements("key");

                        if (elemKeys.Count() > 0)
                        {
                            // Store temporary order objects in a list
                            keys.AddRange(
                                (from k in elemKeys
                                 select new LicenseKey(k)).ToList());
                        }
                    }
                    catch
                    {
                        throw new Exception(I18nUtils.GetString("Errors", "InvalidResponse"));
                    }

                    dwe.Result = keys;
                };

                worker.RunWorkerCompleted += (s, rwe) =>
                {
                    SetStatus(null);

                    // This runs on the UI thread after the worker ends. SetStatus(null) re-enables
                    // the inputs before any alert is shown.
                    if (rwe.Error != null)
                    {
                        DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
                        return;
                    }

                    IList<LicenseKey> keys = rwe.Result as IList<LicenseKey>;

                    if (keys != null)
                    {
                        if (!keys.Any())
                        {
                            DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "YouHaveNoOrders"), I18nUtils.GetString("Errors", "Error"));
                            return;
                        }

                        WinChooseKey chooseKeyDialog = new WinChooseKey(keys)
                        {
                            Owner = this
                        };

                        bool? result = chooseKeyDialog.ShowDialog();

                        // The nullable result is true only when the choose-key dialog closed with
                        // DialogResult true. In that case the chosen key goes through the same
                        // background authentication path as a typed key.
                        if (result.GetValueOrDefault() && result.HasValue)
                        {
                            InstallLicense(chooseKeyDialog.SelectedLicense.Key);
                        }
                    }
                };

                SetStatus(I18nUtils.GetString("Strings", "Working"));
                worker.RunWorkerAsync();
            }
            else
            {
                DialogBox.ShowAlert(this,
                    I18nUtils.GetString("Errors", "UsernamePasswordIncorrect"),
                    I18nUtils.GetString("Errors", "Error"));
            }
        }

        /// <summary>
        /// A null message means ready: the progress bar and label are hidden and the inputs are
        /// enabled. Any other message shows it beside the progress bar and turns the inputs off.
        /// </summary>
        private void SetStatus(string message)
        {
            bool ready;

            if (message == null)
            {
                this.prgStatus.Visibility = System.Windows.Visibility.Collapsed;
                this.lblStatus.Visibility = System.Windows.Visibility.Collapsed;
                ready = true;
            }
            else
            {
                this.prgStatus.Visibility = System.Windows.Visibility.Visible;
                this.lblStatus.Visibility = System.Windows.Visibility.Visible;
                this.lblStatus.Text = message;
                ready = false;
            }

            this.txtUsername.IsEnabled =
                this.txtPassword.IsEnabled =
                this.txtLicenseKey.IsEnabled =
                this.btnLookup.IsEnabled =
                this.btnInstall.IsEnabled = ready;
        }
        #endregion
    }

    // Stores license information from server.
    public class PelteDexLicenseInfo
    {
        /// <summary>
        /// Holds the product information stored inside a key: the licensed version, an optional
        /// expiry date and the registered user name.
        /// </summary>
        public Version LiensedProductVersion { get; set; }
        public DateTime? Expires { get; set; }
        public string RegisteredUser { get; set; }

        // Parse the contents of an AuthenticatedLicense
        public PelteDexLicenseInfo(string serializedInfo)
        {
            // Parsing throws when the text is not XML or the version or user element is missing.
            // PelteDexLicense.ValidateLicense catches that and reports the key as invalid.
            XElement elem = XElement.Parse(serializedInfo);
            LiensedProductVersion = new Version(elem.Element("version").Value);
            DateTime expires;
            XElement eExpires = elem.Element("expires");
            // An expiry element that is missing or not a valid date leaves Expires null. A null
            // Expires never compares as earlier than now, so the license does not expire.
            if (eExpires != null && DateTime.TryParse(eExpires.Value, out expires))
            {
                Expires = expires;
            }
            XElement eUser = elem.Element("user");
            RegisteredUser = HtmlUtils.HtmlDecode(eUser.Value);
        }

        public PelteDexLicenseInfo(Version licensedVersion, DateTime? expiryDate, string registeredUser)
        {
            this.LiensedProductVersion = licensedVersion;
            this.Expires = expiryDate;
            this.RegisteredUser = registeredUser;
        }

        /// <summary>
        /// Builds a data element holding the version, the HTML-encoded user name, and an expires
        /// element only when an expiry date is set.
        /// </summary>
        public virtual XElement ToXElement()
        {
            XElement root = new XElement("data",
                new XElement("version", LiensedProductVersion),
                new XElement("user", HtmlUtils.HtmlEncode(RegisteredUser)));
            if (Expires != null)
            {
                root.Add(new XElement("expires", Expires.Value));
            }
            return root;
        }
    }
}
