using System.IO;
using System.Xml.Serialization;

namespace LanvoDor.Common.Library.Public
{
    /// <summary>
    /// XML text to and from objects, with System.Xml.Serialization.
    /// </summary>
    public static class SerializerXml
    {
        public static string SerializeObject<T>(T value)
        {
            using (var writer = new StringWriter())
            {
                // typeof(T), not the runtime type, picks the serializer, so a derived object fails
                // unless T declares it as included.
                new XmlSerializer(typeof(T)).Serialize(writer, value);
                // StringWriter writes UTF-16, so the XML declaration says utf-16.
                return writer.ToString();
            }
        }

        public static T DeserializeObject<T>(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
