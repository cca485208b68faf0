/*
 * Stand-in for the Infralution Licensing System's EncryptedLicenseProvider. It reads and stores keys in
 * licence files, but it has no decoder for the real key scheme: no key ever validates, so GetLicense
 * and ValidateLicenseKey always give null. A licence installed for a type is kept in a file named after
 * the type under the user's local application data.
 * The licence type, EncryptedLicense, is one of the program's own files (PelteDex/src/Infralution), which this
 * assembly can't name: the provider gives its licences as dynamic (always null here) and takes them as
 * System.ComponentModel.License, so callers assign and pass EncryptedLicense as with the real provider
 * (the calling project references Microsoft.CSharp for that).
 */
using System;
using System.ComponentModel;
using System.IO;

namespace Infralution.Licensing
{
    public class EncryptedLicenseProvider
    {
        public dynamic GetLicense(string licenseParameters, string licenseFile)
        {
            if (!File.Exists(licenseFile))
                return null;
            return ValidateLicenseKey(File.ReadAllText(licenseFile).Trim());
        }

        public dynamic ValidateLicenseKey(string licenseKey)
        {
            return null;
        }

        public void InstallLicense(string licenseFile, License license)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(licenseFile)));
            File.WriteAllText(licenseFile, license.LicenseKey);
        }

        public void InstallLicense(Type type, License license)
        {
            InstallLicense(LicenseFiles.ForType(type), license);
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

    internal static class LicenseFiles
    {
        public static string Folder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Infralution"); }
        }

        public static string ForType(Type type)
        {
            return Path.Combine(Folder, "Licenses", type.FullName + ".lic");
        }
    }
}
