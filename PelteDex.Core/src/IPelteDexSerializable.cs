using System.Xml.Linq;
 
namespace PelteDex.Core
{
    /// <summary>
    /// Defines whereby XML serialisation can occur.
    /// </summary>
    public interface IPelteDexSerializable
    {
        /// <summary>
        /// Serialises object to an XML element.
        /// </summary>
        /// <returns></returns>
        XElement ToXElement();
    }
}
