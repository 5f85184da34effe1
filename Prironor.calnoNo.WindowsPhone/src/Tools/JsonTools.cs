/*
 * Converts objects to and from UTF-8 JSON text with DataContractJsonSerializer, so member names
 * and inclusion follow DataContract rules.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Prironor.calnoNo.WindowsPhone.Tools
{
    /// <summary>
    /// Json 序列化工具(DataContract)
    /// </summary>
    public class JsonTools
    {
        public static string Serialization<T>(T _obj)
        {
            DataContractJsonSerializer _serializer = new DataContractJsonSerializer(typeof(T));
            using (MemoryStream _ms = new MemoryStream())
            {
                _serializer.WriteObject(_ms, _obj);
                return Encoding.UTF8.GetString(_ms.ToArray());
            }
        }

        public static T DeSerialize<T>(string _json)
        {
            DataContractJsonSerializer _serializer = new DataContractJsonSerializer(typeof(T));
            using (MemoryStream _ms = new MemoryStream(Encoding.UTF8.GetBytes(_json)))
            {
                // Malformed JSON throws a SerializationException, while members absent from the
                // JSON keep their default values.
                return (T)_serializer.ReadObject(_ms);
            }
        }
    }
}
