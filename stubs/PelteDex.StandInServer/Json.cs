using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Xml;
using System.Xml.Linq;

namespace PelteDex.StandInServer
{
    /// <summary>
    /// Writes JSON answers from the XML view of JSON that JsonReaderWriterFactory reads and writes: an
    /// element with type="object" is an object whose child elements are its members, type="array" an array
    /// of "item" elements, type="number" a number; other elements are strings.
    /// </summary>
    public static class Json
    {
        public static XElement Object(string name, params object[] members)
        {
            return new XElement(name, new XAttribute("type", "object"), members);
        }

        public static XElement Array(string name, params object[] items)
        {
            return new XElement(name, new XAttribute("type", "array"), items);
        }

        public static XElement Number(string name, object value)
        {
            return new XElement(name, new XAttribute("type", "number"), value);
        }

        public static void Write(HttpListenerContext context, int status, XElement root)
        {
            using (var stream = new MemoryStream())
            {
                using (XmlDictionaryWriter writer = JsonReaderWriterFactory.CreateJsonWriter(stream))
                {
                    root.WriteTo(writer);
                    writer.Flush();
                }
                StandInServer.Write(context, status, "application/json", stream.ToArray());
            }
        }
    }
}
