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
                // a root of no namespace is written bare, without xsi/xsd declarations (the Sears callers add theirs to it)
                var root = (XmlRootAttribute)System.Attribute.GetCustomAttribute(typeof(T), typeof(XmlRootAttribute));
                var namespaces = new XmlSerializerNamespaces();
                if (root != null && string.IsNullOrEmpty(root.Namespace))
                    namespaces.Add("", "");
                new XmlSerializer(typeof(T)).Serialize(writer, value, namespaces);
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
