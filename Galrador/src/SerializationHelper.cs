using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Galrador
{
    /// <summary>
    /// Turns objects into JSON text and back, with the data contract JSON serializer.
    /// </summary>
    public class SerializationHelper
    {
        /// <summary>
        /// Serializes the object, as its own type, to JSON.
        /// </summary>
        /// <param name="obj">The object to serialize.</param>
        /// <returns>The JSON text.</returns>
        public static string Serialize(object obj)
        {
            var serializer = new DataContractJsonSerializer(obj.GetType());
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, obj);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>
        /// Reads an object of type T from JSON made by Serialize.
        /// </summary>
        /// <param name="json">The JSON text.</param>
        /// <returns>The object read.</returns>
        public static T Deserialise<T>(string json)
        {
            var serializer = new DataContractJsonSerializer(typeof(T));
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                return (T)serializer.ReadObject(stream);
            }
        }
    }
}
