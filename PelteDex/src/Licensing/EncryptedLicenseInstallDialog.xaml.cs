/*
 * Installs, verifies and removes a licence key in a modal window, and returns whatever licence is
 * installed when the window closes. ShowDialog stores the licence file and the current licence.
 * Window_Loaded builds a BackgroundWorker and a one-second timer. InstallLicense passes the typed
 * or chosen key to that worker, and its completion handler validates and installs the licence, or
 * reports why it could not. LookupLicense runs a separate one-off worker that asks the order
 * service for the user's keys and passes the chosen key back into InstallLicense, while SetStatus
 * and UpdateLicenseInfo keep the controls in step with whatever is running.
 */
using Infralution.Licensing;
using System.Windows;
using System.Windows.Input;
using PelteDex.Shared;
using System.ComponentModel;
using System;
using Galrador.UI;
using Galrador;
using System.Collections.Generic;
using System.Linq;

namespace PelteDex.Licensing
{
    /// <summary>
    /// Interaction logic for EncryptedLicenseInstallDialog.xaml
    /// </summary>
    public partial class EncryptedLicenseInstallDialog : Window
    {
        /// <summary>
        /// The licence the dialog treats as installed; ShowDialog returns it, so clearing it on
        /// uninstall or setting it after a successful install is what the caller receives.
        /// </summary>
        private EncryptedLicense _license;
        private EncryptedLicenseProvider _licenseProvider;
        /// <summary>
        /// When null, install and uninstall calls use _licenseFile instead of a type.
        /// </summary>
        private Type _licenseType;
        private string _licenseFile;
        /// <summary>
        /// Both the timer and the worker are created in Window_Loaded, so a key can only be
        /// submitted once the window has loaded.
        /// </summary>
        protected System.Windows.Forms.Timer authenticationTimer;
        protected BackgroundWorker authenticationWorker;

        /// <summary>
        /// Gets or sets the license provider this dialog will use to install and validate licenses.
        /// </summary>
        public EncryptedLicenseProvider LicenseProvider
        {
            get
            {
                // Created on first read through the virtual GetLicenseProvider, so a value
                // assigned beforehand or a subclass override takes precedence; the first read may
                // happen on the worker thread in OnAuthenticateKey.
                if (_licenseProvider == null)
                    _licenseProvider = GetLicenseProvider();

                return _licenseProvider;
            }
            set { _licenseProvider = value; }
        }

        /// <summary>
        /// The type to install a license for.
        /// </summary>
        public Type TypeToLicense { get; set; }
        /// <summary>
        /// The file to install a license for.
        /// </summary>
        public string LicenseFile { get; set; }
        /// <summary>
        /// The currently installed license (null if there is none).
        /// </summary>
        public EncryptedLicense InstalledLicense { get; set; }
        /// <summary>
        /// Gets or sets whether the user is able to paste multi-line keys (not necessary).
        /// </summary>
        public bool AllowMultilineKeys { get; set; }

        /// <summary>
        /// Creates a new instance with the default license provider.
        /// </summary>
        public EncryptedLicenseInstallDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Display the license information. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateLicenseInfo();

            // The worker takes the key as its argument and puts a licence, an exception or null
            // into e.Result, which OnAuthenticateKeyComplete tells apart by type.
            authenticationWorker = new BackgroundWorker();
            authenticationWorker.DoWork += OnAuthenticateKey;
            authenticationWorker.RunWorkerCompleted += OnAuthenticateKeyComplete;

            authenticationTimer = new System.Windows.Forms.Timer();
            // A Windows Forms timer raises Tick on the UI thread, here every 1000 ms while a key
            // is verified; OnAuthenticateKeyComplete stops it.
            authenticationTimer.Interval = 1000;
            authenticationTimer.Tick += OnAuthenticationTimerTick;
        }

        /// <summary>
        /// Installs the license for the specified license file.
        /// </summary>
        protected virtual void OnInstallButtonClick(object sender, EventArgs e)
        {
            // The button click and the command handler below both route to the same string
            // overload.
            InstallLicense(txtLicenseKey.Text);
        }

        /// <summary>
        /// Installs the license for the specified license file.
        /// </summary>
        protected virtual void InstallLicense(object sender, ExecutedRoutedEventArgs executedRoutedEventArgs)
        {
            InstallLicense(txtLicenseKey.Text);
        }

        /// <summary>
        /// If the license is currently installed ask and confirm before uninstalling
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UninstallLicense(object sender, ExecutedRoutedEventArgs e)
        {
            // The removal only proceeds on Yes, and No is the default button; if removal throws,
            // the message is shown and _license keeps its value.
            if (DialogBox.Show(this, I18nUtils.GetString("Strings", "ConfirmRemoveLicense"),
                I18nUtils.GetString("Strings", "ConfirmRemoval"), DialogBoxType.YesNo,
                DialogBoxIcon.Question, DialogBoxButton.No) == DialogBoxButton.Yes)
            {
                try
                {
                    if (_licenseType == null)
                        LicenseProvider.UninstallLicense(_licenseFile);
                    else
                        LicenseProvider.UninstallLicense(_licenseType);
                    // Clearing _license makes ShowDialog return null, and UpdateLicenseInfo then
                    // disables the uninstall button.
                    _license = null;
                    UpdateLicenseInfo();
                }
                catch (Exception ex)
                {
                    DialogBox.ShowAlert(this, ex.Message, I18nUtils.GetString("Errors", "Error"));
                }
            }
        }

        /// <summary>
        /// Opens the license key dialog for the specified licensing file and (optional) installed license.
        /// </summary>
        /// <param name="licenseFile">The license file.</param>
        /// <param name="installedLicense">The installed license.</param>
        /// <returns>The installed license or null if there is none.</returns>
        public EncryptedLicense ShowDialog(string licenseFile, EncryptedLicense installedLicense)
        {
            if (licenseFile == null)
                throw new ArgumentNullException("licenseFile");

            _licenseFile = licenseFile;

            _license = installedLicense;

            // Blocks until the window closes, so _license at that moment is the result: null after
            // an uninstall, the new licence after a successful install.
            base.ShowDialog();

            return _license;
        }

        /// <summary>
        /// Returns a new license provider
        /// </summary>
        /// <returns></returns>
        protected virtual EncryptedLicenseProvider GetLicenseProvider()
        {
            return new EncryptedLicenseProvider();
        }

        /// <summary>
        /// Install the license key on a background thread
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnAuthenticateKey(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread, so no controls are touched here. Exceptions are stored as
            // the result rather than thrown, which leaves RunWorkerCompleted's Error empty and
            // lets the completion handler inspect Result instead.
            string key = e.Argument as string;
            try
            {
                EncryptedLicense license = LicenseProvider.ValidateLicenseKey(key);
                e.Result = license;
            }
            catch (Exception ex)
            {
                e.Result = ex;
            }
        }

        /// <summary>
        /// Processes the results of license verification.  Key is valid if result is a 
        /// valid license object.
        /// </summary>
        void OnAuthenticateKeyComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            // Back on the UI thread, the timer is stopped first so that a later tick cannot
            // restore the wait cursor and status text after they are reset.
            authenticationTimer.Stop();
            SetStatus(null);
            Cursor = Cursors.Arrow;
            // There are three outcomes: a licence goes on to the extra checks and is installed; an
            // exception gets a message chosen by its type; anything else, including a null result,
            // is reported as an invalid key.
            if (e.Result is EncryptedLicense)
            {
                EncryptedLicense newLicense = e.Result as EncryptedLicense;
                // A licence that fails the extra checks is neither installed nor kept, and
                // ValidateLicense has already shown the reason.
                if (ValidateLicense(newLicense))
                {
                    if (_licenseType == null)
                        LicenseProvider.InstallLicense(_licenseFile, newLicense);
                    else
                        LicenseProvider.InstallLicense(_licenseType, newLicense);
                    DialogBox.Show(this, 
                        "Thanks for registering PelteDex", "Thank You",
                        DialogBoxType.OKOnly, DialogBoxIcon.Information);
                    _license = newLicense;
                    // Because _license is already set, CloseWindow skips the trial check and
                    // simply closes.
                    CloseWindow(this, null);
                    txtLicenseKey.Text = string.Empty;
                }
            }
            else if (e.Result is Exception) // something went wrong
            {
                Exception ex = e.Result as Exception;
                // Too many activations gets its own message, a WebException is reported as a
                // connection problem, and any other exception has its message embedded in the
                // error text.
                if (e.Result is AuthenticationsExceededException)
                    DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "TooManyActivations"), I18nUtils.GetString("Errors", "AuthenticationError"));
                else
                {
                    string errorMessage;
                    if (ex is System.Net.WebException)
                        errorMessage = string.Format(I18nUtils.GetString("Errors", "ErrorConnecting"));
                    else
                        errorMessage = string.Format(I18nUtils.GetString("Errors", "AuthenticationErrorLoadManually"), ex.Message);
                    DialogBox.Show(this, errorMessage, I18nUtils.GetString("Errors", "Error"));
                }
            }
            else
                DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "InvalidLicenseKey"), I18nUtils.GetString("Errors", "AuthenticationError"));           

            // Reached on every outcome, and re-enables the buttons that InstallLicense disabled.
            UpdateLicenseInfo();
            grdButtons.IsEnabled = true;
            btnInstall.IsEnabled = true;
        }

        /// <summary>
        /// Performs addtional validation on the supplied license
        /// </summary>
        /// <param name="license"></param>
        /// <returns></returns>
        private bool ValidateLicense(EncryptedLicense license)
        {
            bool isValid = false;
            // A null or empty string from the shared licence check means the licence passes; any
            // other text is shown to the user as the reason it failed.
            string validationResult = PelteDexLicense.ValidateLicense(license);
            if (string.IsNullOrEmpty(validationResult))
                isValid = true;
            else
                DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "Error"), validationResult);

            return isValid;
        }

        /// <summary>
        /// Shows the working status while the key is being authenticated
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnAuthenticationTimerTick(object sender, EventArgs e)
        {
            // Reapplied on each tick so that the wait cursor and the working text stay in place
            // while the worker runs.
            Cursor = System.Windows.Input.Cursors.Wait;
            txtLicenseStatus.Text = I18nUtils.GetString("Strings", "Working");
            // this updates the control's UI
            txtLicenseStatus.SelectAll();
            Cursor = System.Windows.Input.Cursors.Wait;
        }

        /// <summary>
        /// Launches the worker thread to authenticate the key
        /// </summary>
        protected virtual void InstallLicense(string authenticationKey)
        {
            // The buttons are disabled before the worker starts so a second key cannot be
            // submitted mid-verification; RunWorkerAsync throws if the worker is already busy.
            txtLicenseStatus.Text = I18nUtils.GetString("Strings", "Working");
            Cursor = Cursors.Wait;

            grdButtons.IsEnabled = false;
            btnInstall.IsEnabled = false;

            authenticationTimer.Start();
            // SetStatus also disables the text boxes, the lookup button and the install button;
            // the completion handler calls SetStatus(null) to undo this.
            SetStatus(I18nUtils.GetString("Strings", "Working"));
            authenticationWorker.RunWorkerAsync(authenticationKey);
        }

        /// <summary>
        /// Update the license status and version information controls
        /// </summary>
        protected virtual void UpdateLicenseInfo()
        {
            // The uninstall button and the status text both follow whether _license is set.
            btnUninstall.IsEnabled = _license != null;
            if (_license == null)
                txtLicenseStatus.Text = I18nUtils.GetString("Strings", "NoLicenseIsInstalled");
            else
                txtLicenseStatus.Text = I18nUtils.GetString("Strings", "Valid");
        }

        /// <summary>
        /// Update the status of the license purchase button
        /// </summary>
        protected virtual void OnAuthenticationKeyTextChanged(object sender, EventArgs e)
        {
            // The key is trimmed first, so a whitespace-only entry such as "   " leaves Install
            // disabled.
            btnInstall.IsEnabled = !string.IsNullOrEmpty(txtLicenseKey.Text.Trim());
        }

        /// <summary>
        /// Closes the window, or shuts down the application if no license is installed and the trial has ended
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseWindow(object sender, ExecutedRoutedEventArgs e)
        {
            // Check trial status
            if (_license == null)
            {
                // With no licence, the trial counts as ended when the monitor reports Invalid or
                // more than 30 days in use; for example, 31 days shuts the application down, while
                // 30 days just closes the window.
                EvaluationMonitor evalMon = PelteDexLicense.GetEvaluationMonitor();
                if (evalMon.Invalid || evalMon.DaysInUse > 30)
                {
                    Application.Current.Shutdown(); 
                    return;
                }
            }
            Close();

        }

        void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Only requests cancellation of a verification that is still running.
            if (authenticationWorker.IsBusy)
                authenticationWorker.CancelAsync();
        }

        /// <summary>
        /// Backgound thread to look up a license at the server
        /// </summary>
        private void LookupLicense(object sender, ExecutedRoutedEventArgs e)
        {
            // A new worker is created for each lookup. The credentials are read here on the UI
            // thread because DoWork cannot read controls.
            BackgroundWorker licenseLookup = new BackgroundWorker();
            string username = txtUsername.Text;
            string password = txtPassword.Password;
            // An empty username or password stops the lookup before any request is made.
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "UsernamePasswordIncorrect"), I18nUtils.GetString("Errors", "Error"));
                return;
            }

            licenseLookup.DoWork += (s, dwe) =>
                {
                    // Runs on the worker thread; an exception from the service call itself
                    // surfaces as rwe.Error in the completion handler.
                    OrderService.OrderService service = new global::PelteDex.OrderService.OrderService();
                    System.Xml.XmlNode licenseResponse = service.GetLicense(username, password);

                    List<LicenseKey> licenses = new List<LicenseKey>();
                    // Any failure while reading the response, including the error-element
                    // exception thrown below, is rethrown as the single invalid-response message.
                    try
                    {
                        string licenseXML = licenseResponse.InnerXml;
                        System.Xml.Linq.XElement licenseData = System.Xml.Linq.XElement.Parse(licenseXML);
                        // A root element named "error" carries an HTML-encoded message from the
                        // server.
                        if (licenseData.Name == "error")
                            throw new Exception(HtmlUtils.HtmlDecode(licenseData.Value));

                        // Each key element becomes a LicenseKey; a response with no key elements
                        // yields an empty list.
                        var keys = licenseData.Elements("key");
                        if (keys.Count() > 0)
                            licenses.AddRange(keys.Select(k => new LicenseKey(k)));
                    }
                    catch
                        {
                            throw new Exception(I18nUtils.GetString("Errors", "InvalidResponse"));
                        }
                    dwe.Result = licenses;
                };

            licenseLookup.RunWorkerCompleted += (s, rwe) =>
                {
                    // Runs on the UI thread, and SetStatus(null) re-enables the inputs whatever
                    // the outcome.
                    SetStatus(null);
                    if (rwe.Error != null)
                    {
                        DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
                        return;
                    }

                    var licenses = rwe.Result as IList<LicenseKey>;
                    if (licenses != null)
                    {
                        // An empty list means the account has no orders, so no chooser window is
                        // opened.
                        if (!licenses.Any())
                        {
                            DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "YouHaveNoOrders"), I18nUtils.GetString("Errors", "Error"));
                            return;
                        }
                        
                        WinChooseKey win = new WinChooseKey(licenses) { Owner = this };
                        // ShowDialog returns a nullable bool, and only true installs the selected
                        // key, which then goes through the same verification path as a typed key.
                        if (win.ShowDialog() ?? false)
                            InstallLicense(win.SelectedLicense.Key);
                    }
                };

            SetStatus(I18nUtils.GetString("Strings", "Working"));
            licenseLookup.RunWorkerAsync();
        }

        /// <summary>
        /// A null message hides the progress bar and label and enables the inputs; any other
        /// string, including an empty one, is shown and disables them.
        /// </summary>
        private void SetStatus(string message)
        {
            bool enabled;
            if (message == null)
            {
                prgStatus.Visibility = Visibility.Hidden;
                lblStatus.Visibility = Visibility.Hidden;
                enabled = true;
            }
            else
            {
                prgStatus.Visibility = Visibility.Visible;
                lblStatus.Visibility = Visibility.Visible;
                lblStatus.Text = message;
                enabled = false;
            }

            // One flag drives all five inputs together.
            txtUsername.IsEnabled = txtPassword.IsEnabled = txtLicenseKey.IsEnabled = btnLookup.IsEnabled = btnInstall.IsEnabled = enabled;
        }
    }
}
