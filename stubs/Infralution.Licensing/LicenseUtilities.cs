/*
 * Stand-in for the Infralution Licensing System's LicenseUtilities: RSA key creation, reading and
 * writing an RSA key as XML under a given element name, and signing and verifying data (SHA-1).
 */
using System.Linq;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Linq;

namespace Infralution.Licensing
{
    public static class LicenseUtilities
    {
        public static RSACryptoServiceProvider CreateRSACryptoServiceProvider()
        {
            RSACryptoServiceProvider provider = new RSACryptoServiceProvider(1024);
            provider.PersistKeyInCsp = false;
            return provider;
        }

        /// <summary>
        /// Loads the key held by the element the reader is on (Modulus, Exponent and, when present,
        /// the private parts) and leaves the reader after that element.
        /// </summary>
        public static void ReadRSAParameters(RSACryptoServiceProvider provider, XmlReader reader, string elementName)
        {
            XElement element = XElement.Parse(reader.ReadOuterXml());
            if (element.Name.LocalName != elementName)
                throw new XmlException("Expected element " + elementName);
            XElement key = new XElement("RSAKeyValue", element.Elements().Select(e => new XElement(e.Name.LocalName, e.Value)));
            provider.FromXmlString(key.ToString());
        }

        public static void WriteRSAParameters(RSACryptoServiceProvider provider, XmlWriter writer, string elementName, bool includePrivateParameters)
        {
            XElement key = XElement.Parse(provider.ToXmlString(includePrivateParameters));
            writer.WriteStartElement(elementName);
            foreach (XElement part in key.Elements())
                writer.WriteElementString(part.Name.LocalName, part.Value);
            writer.WriteEndElement();
        }

        public static byte[] SignData(RSACryptoServiceProvider provider, byte[] data)
        {
            return provider.SignData(data, new SHA1CryptoServiceProvider());
        }

        public static bool VerifyData(RSACryptoServiceProvider provider, byte[] data, byte[] signature)
        {
            try
            {
                return provider.VerifyData(data, new SHA1CryptoServiceProvider(), signature);
            }
            catch (CryptographicException)
            {
                return false;
            }
        }
    }
}
