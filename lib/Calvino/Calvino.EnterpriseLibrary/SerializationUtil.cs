using System.IO;
using System.Xml.Serialization;

namespace Calvino.EnterpriseLibrary
{
    public static class SerializationUtil
    {
        public static string XmlSerialize<T>(T value)
        {
            using (var writer = new Utf8StringWriter())
            {
                new XmlSerializer(typeof(T)).Serialize(writer, value);
                return writer.ToString();
            }
        }

        internal static T XmlDeserialize<T>(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        // the XML declaration says utf-8, as it is sent
        private class Utf8StringWriter : StringWriter
        {
            public override System.Text.Encoding Encoding
            {
                get { return System.Text.Encoding.UTF8; }
            }
        }
    }
}
