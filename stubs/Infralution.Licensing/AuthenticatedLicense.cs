/*
 * Stand-in for the Infralution Licensing System's authenticated licences: a licence key tied to a
 * computer, valid only with authentication data from the licence server. The stand-in's licence server
 * always refuses (AuthenticateKey gives null), and no stored authentication data is ever accepted, so
 * no authenticated licence becomes Valid. Licences are written to and read from XML licence files.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Xml.Linq;

namespace Infralution.Licensing
{
    public enum AuthenticatedLicenseStatus
    {
        Unauthenticated,
        InvalidComputer,
        Invalid,
        Valid
    }

    public class AuthenticatedLicense : License
    {
        private readonly string key;

        public AuthenticatedLicense(string productName, string authenticationKey, string computerID, string authenticationData)
        {
            ProductName = productName;
            key = authenticationKey;
            ComputerID = computerID;
            AuthenticationData = authenticationData;
            Status = AuthenticatedLicenseStatus.Unauthenticated;
        }

        public override string LicenseKey
        {
            get { return key; }
        }

        internal string ProductName { get; private set; }

        public string ComputerID { get; private set; }

        internal string AuthenticationData { get; private set; }

        public string ProductInfo { get; internal set; }

        public AuthenticatedLicenseStatus Status { get; internal set; }

        public override void Dispose()
        {
        }
    }

    public class AuthenticatedLicenseProvider
    {
        static AuthenticatedLicenseProvider()
        {
            Parameters = new EncryptedLicenseParameters();
        }

        public static EncryptedLicenseParameters Parameters { get; set; }

        /// <summary>
        /// Asks the licence server to authenticate the key. The stand-in's server refuses every key.
        /// </summary>
        public AuthenticatedLicense AuthenticateKey(string authenticationKey)
        {
            return null;
        }

        /// <summary>
        /// An identifier of this computer and user, the same on every call.
        /// </summary>
        public string GetComputerID()
        {
            string identity = Environment.MachineName + "|" + Environment.UserName + "|" + Environment.ProcessorCount;
            using (SHA1 sha = SHA1.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(identity));
                return string.Join("-", Enumerable.Range(0, 4).Select(i => BitConverter.ToString(hash, i * 2, 2).Replace("-", "")));
            }
        }

        /// <summary>
        /// Sets and returns the licence's status: without authentication data it is unauthenticated,
        /// made for another computer it is InvalidComputer, and authentication data is never accepted.
        /// </summary>
        public AuthenticatedLicenseStatus ValidateLicense(AuthenticatedLicense license)
        {
            if (string.IsNullOrEmpty(license.AuthenticationData))
                license.Status = AuthenticatedLicenseStatus.Unauthenticated;
            else if (license.ComputerID != GetComputerID())
                license.Status = AuthenticatedLicenseStatus.InvalidComputer;
            else
                license.Status = AuthenticatedLicenseStatus.Invalid;
            return license.Status;
        }

        public void ShowInvalidStatusMessage(AuthenticatedLicense license)
        {
            string message;
            switch (license.Status)
            {
                case AuthenticatedLicenseStatus.Unauthenticated:
                    message = "The license has not been authenticated.";
                    break;
                case AuthenticatedLicenseStatus.InvalidComputer:
                    message = "The license was authenticated for a different computer.";
                    break;
                default:
                    message = "The license is not valid.";
                    break;
            }
            MessageBox.Show(message, "License", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public AuthenticatedLicense ReadLicense(string licenseFile)
        {
            XElement root = XElement.Load(licenseFile);
            if (root.Name != "AuthenticatedLicense")
                return null;
            AuthenticatedLicense license = new AuthenticatedLicense((string)root.Element("ProductName"),
                (string)root.Element("AuthenticationKey"), (string)root.Element("ComputerID"),
                (string)root.Element("AuthenticationData"));
            license.ProductInfo = (string)root.Element("ProductInfo");
            return license;
        }

        public void WriteLicense(string licenseFile, AuthenticatedLicense license)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(licenseFile)));
            new XElement("AuthenticatedLicense",
                new XElement("ProductName", license.ProductName),
                new XElement("AuthenticationKey", license.LicenseKey),
                new XElement("ComputerID", license.ComputerID),
                new XElement("AuthenticationData", license.AuthenticationData),
                new XElement("ProductInfo", license.ProductInfo)).Save(licenseFile);
        }

        public void InstallLicense(string licenseFile, AuthenticatedLicense license)
        {
            WriteLicense(licenseFile, license);
        }

        public void InstallLicense(Type type, AuthenticatedLicense license)
        {
            WriteLicense(LicenseFiles.ForType(type), license);
        }

        public void UninstallLicense(string licenseFile)
        {
            if (File.Exists(licenseFile))
                File.Delete(licenseFile);
        }

        public void UninstallLicense(Type type)
        {
            UninstallLicense(LicenseFiles.ForType(type));
        }
    }
}
