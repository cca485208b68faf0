/*
 * Stand-in for the Infralution Licensing System's EncryptedLicenseParameters: the product name and RSA
 * key of a licensing scheme, read from and written to an EncryptedLicenseParameters XML element. The
 * scheme's other settings (signatures, key strength, text encoding) are kept as read and written back.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Xml;

namespace Infralution.Licensing
{
    public class EncryptedLicenseParameters
    {
        private readonly Dictionary<string, string> otherSettings = new Dictionary<string, string>();
        private RSACryptoServiceProvider rsaProvider = LicenseUtilities.CreateRSACryptoServiceProvider();

        public string ProductName { get; set; }

        public RSACryptoServiceProvider RSAProvider
        {
            get { return rsaProvider; }
        }

        public virtual void Write(XmlWriter writer, bool includeGenerationParameters)
        {
            writer.WriteStartElement("EncryptedLicenseParameters");
            writer.WriteElementString("ProductName", ProductName);
            LicenseUtilities.WriteRSAParameters(rsaProvider, writer, "RSAKeyValue", includeGenerationParameters);
            foreach (KeyValuePair<string, string> setting in otherSettings)
                writer.WriteElementString(setting.Key, setting.Value);
            writer.WriteEndElement();
        }

        public virtual void Read(XmlReader reader)
        {
            reader.ReadStartElement("EncryptedLicenseParameters");
            while (reader.IsStartElement())
            {
                switch (reader.Name)
                {
                    case "ProductName":
                        ProductName = reader.ReadElementString();
                        break;
                    case "RSAKeyValue":
                        LicenseUtilities.ReadRSAParameters(rsaProvider, reader, "RSAKeyValue");
                        break;
                    default:
                        string name = reader.Name;
                        otherSettings[name] = reader.ReadElementString();
                        break;
                }
            }
            reader.ReadEndElement();
        }
    }
}
