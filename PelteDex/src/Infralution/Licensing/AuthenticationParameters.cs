/*
 * Keeps the online-authentication settings (password, server URL, maximum count and a separate
 * server RSA key) on top of the encrypted-licence settings from the base class. Write and
 * WriteToString emit an AuthenticatedLicenseParameters element that wraps the base element, and
 * Read restores it. ConfigureServerSettings uses WriteToString to add or replace one Product entry
 * in a server settings file, matched by product name. Signing always uses the server key, while
 * verifying tries the server key first and then the base class's licence key.
 */
using System;
using System.IO;
using System.Xml;
using System.Security;
using System.Text;
using System.Security.Cryptography;
using System.Runtime.Serialization;
namespace Infralution.Licensing
{
    /// <summary>
    /// A class representing the parameters that are used to
    /// generate an AuthenticatedLicense.
    /// </summary>
    public class AuthenticatedLicenseParameters : EncryptedLicenseParameters
    {
        #region Members
        private string _authenticationPassword;
        private string _authenticationServerUrl;
        /// <summary>
        /// The server key pair is made when the object is built, so a new object can sign before
        /// anything is read; Read later loads a stored key into this same provider.
        /// </summary>
        private RSACryptoServiceProvider _serverRsaProvider = LicenseUtilities.CreateRSACryptoServiceProvider();
        /// <summary>
        /// Stays 1 unless set or read from a MaxAuthentications element.
        /// </summary>
        private int _maxAuthentications = 1;
        #endregion

        #region Public Properties
        /// <summary>
        /// The password that license servers must provide to authenticate the serial number
        /// of an authenticated license.   If you are using the default authentication mechanism then
        /// you should not need to set this, as it will be generated randomly and sent to clients
        /// when they register.
        /// </summary>
        public string AuthenticationPassword
        {
            get
            {
                return _authenticationPassword;
            }
            set
            {
                // Setting the same password again keeps the current server key, so earlier
                // signatures still verify against ServerRSAProvider; a different password discards
                // the key pair for a new one.
                if (value != _authenticationPassword)
                {
                    _authenticationPassword = value;
                    // create a new server key for the changed password
                    _serverRsaProvider = LicenseUtilities.CreateRSACryptoServiceProvider();
                }
            }
        }

        /// <summary>
        /// The URL of a WSDL that provides license authentication methods.  If you are using
        /// a 3rd party authentication mechanism then you need to specify the URL here.  The
        /// license's serial number (only) will be passed to the GetAuthenticationInfo
        /// method of the server as a string.  The result of this method must be an xml string
        /// that contains the authenticated license password.
        /// </summary>
        public string AuthenticationServerURL
        {
            get
            {
                return _authenticationServerUrl;
            }
            set
            {
                _authenticationServerUrl = value;
            }
        }

        /// <summary>
        /// The maximum number of times an authenticated license can be authenticated
        /// by the software developer's license server
        /// </summary>
        public int MaxAuthentications
        {
            get
            {
                return _maxAuthentications;
            }
            set
            {
                _maxAuthentications = value;
            }
        }
        #endregion

        #region XML Serialisation
        /// <summary>
        /// Write this object out as an XML string
        /// </summary>
        /// <param name="writer">The writer to write the XML to</param>
        /// <param name="includeGenerationParameters">include the parameters needed to generate licenses
        /// (public and private keys)</param>
        public override void Write(XmlWriter writer, bool includeGenerationParameters)
        {
            // One flag drives both levels, so true writes the password, count and server private
            // key as well as the base class's generation parameters.
            Write(writer, includeGenerationParameters, includeGenerationParameters);
        }


        /// <summary>
        /// Restore this object from XML
        /// </summary>
        /// <param name="reader">The reader to restore from</param>
        public override void Read(XmlReader reader)
        {
            // The reader must be on the AuthenticatedLicenseParameters start element; children may
            // come in any order, and any element that is absent leaves its current value in place.
            reader.ReadStartElement("AuthenticatedLicenseParameters");
            while (reader.IsStartElement())
            {
                switch (reader.Name)
                {
                    case "AuthenticationPassword":
                        // Assigns the field rather than the property, so reading a password never
                        // replaces a server key already loaded from this element.
                        _authenticationPassword = reader.ReadElementString();
                        break;
                    case "AuthenticationServerURL":
                        _authenticationServerUrl = reader.ReadElementString();
                        break;
                    case "MaxAuthentications":
                        // Throws if the element's content is not an integer.
                        _maxAuthentications = reader.ReadElementContentAsInt();
                        break;
                    case "ServerRSAKeyValue":
                        // Loads the stored key into the existing provider instead of creating a
                        // new one.
                        LicenseUtilities.ReadRSAParameters(_serverRsaProvider, reader, "ServerRSAKeyValue");
                        break;
                    case "EncryptedLicenseParameters":
                        base.Read(reader);
                        break;
                    default:
                        string message = "Unexpected XML Element: {0}";
                        // Any unknown child stops the read with an exception that names the
                        // element.
                        throw new XmlSyntaxException(string.Format(message, reader.Name));
                }
            }
            // Consumes the closing tag, so the reader ends up after this element.
            reader.ReadEndElement();
        }

        #endregion

        /// <summary>
        /// Write the license server settings to a file.  License servers
        /// can hold a collection of product settings.
        /// </summary>
        public void ConfigureServerSettings(string settingsFile)
        {
            // Open the settings file and locate the element with the product name as an attribute.
            // If the element does not exist we create it
            XmlDocument doc = new XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities.
            doc.XmlResolver = null;
            doc.Load(settingsFile);
            // A path without a leading slash, taken from the document, matches only a root element
            // with this name; any other root is rejected.
            XmlNode root = doc.SelectSingleNode("AuthenticationServerSettings");
            if (root == null)
            {
                throw new XmlException("Not a valid AuthenticationServerSettings file");
            }
            string xpath = "Product[AuthenticatedLicenseParameters/EncryptedLicenseParameters/ProductName='{0}']";
            // For example, a ProductName of Widget gives
            // Product[AuthenticatedLicenseParameters/EncryptedLicenseParameters/ProductName='Widget'],
            // which finds an entry written earlier for the same product.
            string name = String.Format(xpath, ProductName);
            XmlNode node = root.SelectSingleNode(name);
            if (node == null)
            {
                // append new product node
                node = doc.CreateElement("Product");
                // A product with no entry yet gets a new Product element at the end of the root.
                root.AppendChild(node);
            }
            // Writes with (true, false): the server gets the password, count and server private
            // key, but the base class writes without its generation parameters.
            string xml = WriteToString(true, false);
            // Replacing InnerXml overwrites an existing entry completely, so configuring again
            // does not merge with old settings.
            node.InnerXml = xml;
            // save the settings file
            doc.Save(settingsFile);            
        }


        #region Digital Signature Methods
        /// <summary>
        /// Generate a signature for a block of text based
        /// on the server private key
        /// </summary>
        /// <param name="text">The text to sign</param>
        /// <returns>The base64 encoded bytes of the signature</returns>
        public string SignText(string text)
        {
            // UTF-8 is used here and in VerifyText, so the same text always gives the same bytes
            // to sign and check.
            byte[] data = Encoding.UTF8.GetBytes(text);
            byte[] sig = LicenseUtilities.SignData(ServerRSAProvider, data);
            return Convert.ToBase64String(sig);
        }

        /// <summary>
        /// Verify a signature for a block of text using the
        /// server public or private keys
        /// </summary>
        /// <param name="text">the text to verify</param>
        /// <param name="signature">the signature to verify</param>
        /// <returns>true if the signature is OK</returns>
        public bool VerifyText(string text, string signature)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            // A signature that is not valid base64 throws FormatException instead of returning
            // false.
            byte[] signatureBytes = Convert.FromBase64String(signature);
            return VerifyData(data, signatureBytes);
        }

        /// <summary>
        /// Generate a signature for a block of data based
        /// on the server private key
        /// </summary>
        /// <param name="data">The data to sign</param>
        /// <returns>The bytes of the signature</returns>
        public byte[] SignData(byte[] data)
        {
            return LicenseUtilities.SignData(ServerRSAProvider, data);
        }

        /// <summary>
        /// Verify a signature for data using the server key,
        /// falling back to the license key
        /// </summary>
        /// <param name="data">the data to verify</param>
        /// <param name="signature">the signature to verify</param>
        /// <returns>true if the signature is OK</returns>
        public bool VerifyData(byte[] data, byte[] signature)
        {
            // Returns true if either key verifies the signature, so data signed with the licence
            // key is also accepted; it is false only when both keys fail.
            bool ok = LicenseUtilities.VerifyData(ServerRSAProvider, data, signature);
            if (!ok)
            {
                // license key used to sign data
                ok = LicenseUtilities.VerifyData(RSAProvider, data, signature);
            }
            return ok;
        }
        #endregion

        #region Internal Properties
        /// <summary>
        /// The RSA provider used to sign or verify data for communicating
        /// with the license server itself.
        /// </summary>
        public RSACryptoServiceProvider ServerRSAProvider
        {
            get
            {
                return _serverRsaProvider;
            }
        }
        #endregion
        
        #region Private Methods
        /// <summary>
        /// The element opens with the base parameters, then the password and count (only when
        /// includeAuthenticationParameters is true), then the URL and the server key, which are
        /// always written. The same flag is passed on for the server key.
        /// </summary>
        protected virtual void Write(XmlWriter writer, bool includeAuthenticationParameters, bool includeGenerationParameters)
        {
            writer.WriteStartElement("AuthenticatedLicenseParameters");
            // the encrypted serial parameters
            base.Write(writer, includeGenerationParameters);
            // the authentication parameters
            if (includeAuthenticationParameters)
            {
                writer.WriteElementString("AuthenticationPassword", AuthenticationPassword);
                writer.WriteElementString("MaxAuthentications", MaxAuthentications.ToString());
            }
            writer.WriteElementString("AuthenticationServerURL", AuthenticationServerURL);
            LicenseUtilities.WriteRSAParameters(ServerRSAProvider, writer, "ServerRSAKeyValue", includeAuthenticationParameters);
            writer.WriteEndElement();
        }

        public virtual string WriteToString(bool includeAuthenticationPrivateParameters, bool includeEncryptedLicensePrivateParameters)
        {
            StringWriter xmlString = new StringWriter();
            // The writer has to be closed before the StringWriter is read at 263, so that all
            // buffered output is in the string. No document declaration is written, so the result
            // can be placed as InnerXml.
            XmlTextWriter writer = new XmlTextWriter(xmlString);
            Write(writer, includeAuthenticationPrivateParameters, includeEncryptedLicensePrivateParameters);
            writer.Close();
            string result = xmlString.ToString();
            xmlString.Close();
            return result;
        }

        #endregion
    }

    /// <summary>
    /// Exception that is thrown when the maximum number of authentications is exceeded
    /// </summary>
    public class AuthenticationsExceededException : ApplicationException
    {
        /// <summary>
        /// Always uses this fixed message.
        /// </summary>
        public AuthenticationsExceededException() : base("Allowed authentications exceeded")
        {
        }
        /// <summary>
        /// Has the signature that runtime serialization uses to rebuild the exception from its
        /// stored data.
        /// </summary>
        public AuthenticationsExceededException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

    }
}
