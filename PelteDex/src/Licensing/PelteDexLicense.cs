/*
 * Finds the installed license key on startup, validates it against a minimum product version and
 * an expiry date, and keeps asking the user until a usable license exists or they choose to
 * evaluate or exit. CheckLicense loads the key from LicenseFile into the shared static License
 * field, then checks it with ValidateLicense. While the license is missing or invalid, it shows
 * the evaluation dialog with a registry-backed evaluation monitor. Choosing to install runs
 * InstallLicense, which replaces License. The loop then checks the new value again.
 */
using System;
using System.Linq;
using System.Text;
using Infralution.Licensing;
using System.Windows;
using PelteDex.Shared;
using System.Windows.Controls;

namespace PelteDex.Licensing
{
    public class PelteDexLicense
    {
        /// <summary>
        /// The per-user license file sits in a PelteDex folder under the local application data
        /// folder, so each Windows user has their own key; CheckLicense reads this path and
        /// InstallLicense writes it.
        /// </summary>
        public static string LicenseFile = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\PelteDex\PelteDex.lic";

        /// <summary>
        /// The lowest licensed product version ValidateLicense accepts: a key whose version element
        /// is lower than 1.7.5 is rejected as incompatible.
        /// </summary>
        public static Version CompatibilityVersion = new Version(1, 7, 5);

        /// <summary>
        /// The delay is 500 milliseconds, since the TimeSpan arguments are days, hours, minutes,
        /// seconds and milliseconds.
        /// </summary>
        public static TimeSpan ExtendedTrialDelay = new TimeSpan(0, 0, 0, 0, 500);

        /// <summary>
        /// The settable defaults for TrialDays, ExtendedTrialDays and ProductName are assigned in
        /// the static constructor, not by field initializers.
        /// </summary>
        public static int TrialDays { get; set; }

        public static int ExtendedTrialDays { get; set; }

        public static string ProductName { get; set; }

        /// <summary>
        /// This holds the current license, shared by all callers. It is null when no key could be
        /// read or the install dialog returned none, and CheckLicense treats null the same as a key
        /// that fails validation.
        /// </summary>
        public static EncryptedLicense License;

        /// <summary>
        /// The provider uses these parameters to decode and verify keys: the RSA public key, the
        /// signatures, the key strength and the Base32 text encoding. Keys made with different
        /// parameters do not load.
        /// </summary>
        private const string LICENSE_PARAMETERS =
        @"<EncryptedLicenseParameters>
	  <ProductName>PelteDex 1.92</ProductName>
	  <RSAKeyValue>
	    <Modulus>sRU92HKlqvsxc63Z7Ok1g55f+HuzSI/u6FIpKKHkNWwLsNktA6N0+Fv5KAApcmY+NEPMHgEBBLsXBG2VWdoL2PbrVkVAZi2dzsOaVPROIADXA8qvzNY/bnDAohGsVC0V/9pnIYkaKOTmSijsjt+jubvi0Jfr6eIjg947RS0MVSM=</Modulus>
	    <Exponent>AQAB</Exponent>
	  </RSAKeyValue>
	  <DesignSignature>I2SNi4CaZcvXnKPm0pD+JXr0egCJKVp+7L5nivpESHXDk5OJwi4EpMc84HVD4h1YO1ivg4wTPzxMjVQA6dBPqo9eaz8x36fcWyNOpAMKwiIqMwPzR2RLA2l60yBeZhA3wvxHFnUelEeL4BZArKC9vpDpoiJ1Rak2+AqNlKiEZTE=</DesignSignature>
	  <RuntimeSignature>WkvetP7/X0RWNlLoQ9yiUkN/u+8efMpje5/nxzCZZdOoTZ8wZGB7mlx9LU02WIVRHU9ZU1bQVS41iYRD9F8c1RzsxBE6j1sO0mAa3UHNypKeRGevNhPQxdkxup/7plMMykk46MKw9Fh9oWVifyaAiKcDM6kD3ZHkHr1uLNP7mgI=</RuntimeSignature>
	  <KeyStrength>18</KeyStrength>
	  <TextEncoding>Base32</TextEncoding>
	</EncryptedLicenseParameters>";

        /// <summary>
        /// The static constructor runs once, before the first use of any static member, so the
        /// defaults are set before CheckLicense runs.
        /// </summary>
        static PelteDexLicense()
        {
            TrialDays = 30;
            ExtendedTrialDays = 30;
            ProductName = "PelteDex";
        }

        // Checks that a valid license is installed for the license product, otherwise displays an install license
        // or evaluation dialog
        public static void CheckLicense(Window owner)
        {
            EncryptedLicenseProvider keyValidator = new EncryptedLicenseProvider();
            // GetLicense reads and decodes the key stored in LicenseFile using the parameters
            // above. The loop below treats a null result as no license.
            License = keyValidator.GetLicense(LICENSE_PARAMETERS, LicenseFile);
            // The loop repeats until License is non-null and ValidateLicense returns no error
            // message, or until the user picks Continue or Exit and the method returns.
            while (License == null || ValidateLicense(License) != null)
            {
                EvaluationMonitor monitor = GetEvaluationMonitor();
                EvaluationDialog dlg = new EvaluationDialog(monitor);
                if (owner != null)
                {
                    dlg.Owner = owner;
                }
                // An unrecognised result goes through the default label to the same branch as
                // InstallLicense. Installing then loops back, so a cancelled or invalid install
                // shows the evaluation dialog again.
                EvaluationDialog.EvaluationDialogResult result = dlg.ShowDialog();
                switch (result)
                {
                    case EvaluationDialog.EvaluationDialogResult.InstallLicense:
                    default:
                        // Install a new license
                        InstallLicense();
                        break;
                    case EvaluationDialog.EvaluationDialogResult.Continue:
                        // Continue evaluation
                        return;
                    case EvaluationDialog.EvaluationDialogResult.Exit:
                        // Close the application
                        Application.Current.Shutdown();
                        return;
                }
            }
        }


        /// <summary>
        /// This overload is marked obsolete but runs the same version and expiry checks as the
        /// EncryptedLicense overload. The install dialog still calls it for authenticated keys.
        /// </summary>
        [Obsolete("Use EncryptedLicense instead")]
        public static string ValidateLicense(AuthenticatedLicense license)
        {
            string errorMessage = null;

            try
            {
                // Extract our custom license information from the license
                PelteDexLicenseInfo licenseInfo = new PelteDexLicenseInfo(license.ProductInfo);
                if (licenseInfo.LiensedProductVersion < CompatibilityVersion)
                {
                   errorMessage = I18nUtils.GetString("Errors", "IncompatibleVersion");
                } 
                else if (licenseInfo.Expires < DateTime.Now)
                {
                    errorMessage = I18nUtils.GetString("Errors", "IncompatibleVersion");
                }

            }
            catch
            {
                errorMessage = I18nUtils.GetString("Errors", "InvalidLicenseKey");
            }
            return errorMessage;
        }

        // Validates that the license contains the required information i.e. the license
        // is for the current version of the product
        public static string ValidateLicense(EncryptedLicense license)
        {
            string errorMessage = null;

            // Any exception while parsing the product information, such as malformed XML or a
            // missing version or user element, is caught below and reported as an invalid key
            // rather than escaping.
            try
            {
                // Extract our custom license information from the license
                PelteDexLicenseInfo licenseInfo = new PelteDexLicenseInfo(license.ProductInfo);
                // For example, a licensed version of 1.7.4 is lower than 1.7.5 and fails, while
                // 1.9.2 passes. Expires is nullable, so when the key has no expiry date the lifted
                // comparison is false and the key never expires.
                if (licenseInfo.LiensedProductVersion < CompatibilityVersion)
                {
                    errorMessage = I18nUtils.GetString("Errors", "IncompatibleVersion");
                }
                else if (licenseInfo.Expires < DateTime.Now)
                {
                    errorMessage = I18nUtils.GetString("Errors", "IncompatibleVersion");
                }

            }
            catch
            {
                errorMessage = I18nUtils.GetString("Errors", "InvalidLicenseKey");
            }
            return errorMessage;
        }

        // Displays the license installation dialog so the user can enter the license
        public static void InstallLicense()
        {
            // Display the default license install dialog
            EncryptedLicenseInstallDialog dlg = new EncryptedLicenseInstallDialog();
            // The install dialog writes the entered key to LicenseFile and returns the resulting
            // license, or null. This replaces the shared License, which CheckLicense's loop then
            // checks again.
            License = dlg.ShowDialog(LicenseFile, null);
        }


        // The Evaluation Monitor keeps track of the number of days and executions for use in evaluation 
        // versions of the product.
        public static EvaluationMonitor GetEvaluationMonitor()
        {
            // A new monitor is built on each call, but every one uses this same fixed key. All
            // callers, including the install dialog's close check, therefore read the same
            // recorded evaluation state.
            string evaluationKey = "PelteDex_155618127";
            return new Infralution.Licensing.RegistryEvaluationMonitor(evaluationKey);
        }


    }
}
