/*
 * One licence key of the user's orders, read from a key element of the order service's answer.
 */
using System.Xml.Linq;

namespace PelteDex.Licensing
{
    public class LicenseKey
    {
        /// <summary>
        /// The key text to install.
        /// </summary>
        public string Key { get; set; }

        public LicenseKey(XElement element)
        {
            Key = element.Value.Trim();
        }

        public override string ToString()
        {
            return Key;
        }
    }
}
