/*
 * Holds one decoded key: the key text, its serial number and the product information string, which
 * PelteDexLicense.ValidateLicense parses through PelteDexLicenseInfo. The three values are
 * set once in the constructor and are read-only afterwards.
 */
using System.ComponentModel;
using PelteDex.Shared;

namespace Infralution.Licensing
{
    /// <summary>
    /// This class represents a runtime license for an encrypted licensing scheme.
    /// It holds the license key, serial number and product information.
    /// </summary>
    public class EncryptedLicense : License
    {
        // Private instance fields
        private string _key;
        private int _serialNo;
        private string _productInfo;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="key"></param>
        /// <param name="serialNo"></param>
        /// <param name="productInfo"></param>
        public EncryptedLicense(string key, int serialNo, string productInfo)
        {
            // The values are stored as given. A null productInfo makes PelteDexLicenseInfo's
            // parse throw, and validation then reports the key as invalid.
            _key = key;
            _serialNo = serialNo;
            _productInfo = productInfo;
        }

        /// <summary>
        /// Property returns the license key
        /// </summary>
        public override string LicenseKey
        {
            get { return _key; }
        }

        /// <summary>
        /// Property returns the product information
        /// </summary>
        public string ProductInfo
        {
            get { return _productInfo; }
        }

        /// <summary>
        /// Property returns the serial number
        /// </summary>
        public int SerialNo
        {
            get { return _serialNo; }
        }

        /// <summary>
        /// Dispose of the license - nothing to do here
        /// </summary>
        public override void Dispose()
        {
        }
    }
}
