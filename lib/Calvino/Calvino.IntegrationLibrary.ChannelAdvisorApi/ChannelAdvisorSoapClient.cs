/*
 * Builds a SOAP 1.1 envelope by hand with an XmlWriter, serializes the credentials into its header
 * and each non-null parameter into the operation element, and posts it to a URL that is fixed when
 * the instance is built. It then finds the first "<operation>Result" element in the reply and
 * deserializes that element into the caller's type. Subclasses pass their service page to the
 * constructor and call Invoke once per operation. Every element, whether request or result, is
 * qualified with Namespace.
 */
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Calvino.EnterpriseLibrary;

namespace Calvino.IntegrationLibrary.ChannelAdvisorApi
{
    /// <summary>
    /// The SOAP 1.1 calls of ChannelAdvisor's web services: an operation's envelope, with the APICredentials header,
    /// posted to the setting ChannelAdvisorApiUrl + the service's page, and the operation's result read from the answer.
    /// </summary>
    public abstract class ChannelAdvisorSoapClient
    {
        /// <summary>
        /// Used for the operation element, every serialized parameter, the SOAPAction header and
        /// the result lookup; the data classes' XmlType attributes use it too, so their child
        /// elements match.
        /// </summary>
        public const string Namespace = "http://api.channeladvisor.com/webservices/";
        private readonly string url;

        protected ChannelAdvisorSoapClient(string servicePage)
        {
            url = ConfigurationManager.AppSettings["ChannelAdvisorApiUrl"].TrimEnd('/') + "/" + servicePage;
        }

        /// <summary>
        /// Calls the operation with the parameters (names and values; a null value is left out) and reads its result.
        /// </summary>
        protected TResult Invoke<TResult>(string operation, object credentials, params object[] namesAndValues)
        {
            // A writer over a StringBuilder would declare utf-16, which is why the declaration is
            // omitted from a body sent as utf-8; the using block must close before body.ToString()
            // so that the writer has flushed.
            var body = new StringBuilder();
            using (var writer = XmlWriter.Create(body, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("soap", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
                // A null namespace with the "soap" prefix resolves to the envelope namespace that
                // is already in scope.
                writer.WriteStartElement("soap", "Header", null);
                // The header is written on every call, so credentials must not be null, because
                // Serialize calls GetType on the value.
                Serialize(writer, "APICredentials", credentials);
                writer.WriteEndElement();
                writer.WriteStartElement("soap", "Body", null);
                writer.WriteStartElement(operation, Namespace);
                // namesAndValues alternates name and value, and the pair order becomes the element
                // order; an odd length throws IndexOutOfRangeException at i + 1.
                for (int i = 0; i < namesAndValues.Length; i += 2)
                {
                    // A null value leaves its element out entirely, so ("accountID", "a",
                    // "orderIDList", null) writes only accountID; boxed value types are never
                    // null, so they are always sent.
                    if (namesAndValues[i + 1] != null)
                        Serialize(writer, (string)namesAndValues[i], namesAndValues[i + 1]);
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
            }

            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.Headers.Add("SOAPAction", "\"" + Namespace + operation + "\"");
            WebRequestUtil.WriteBody(request, "text/xml; charset=utf-8", body.ToString());

            // GetResponse throws WebException on an error status, so a failed call surfaces as an
            // exception rather than as a result.
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                // The search runs over the whole reply; if no such element exists, First throws
                // InvalidOperationException.
                XElement result = XDocument.Load(reader).Descendants(XName.Get(operation + "Result", Namespace)).First();
                // The root override lets the serializer accept an element named after the
                // operation rather than after TResult.
                var serializer = new XmlSerializer(typeof(TResult), new XmlRootAttribute(operation + "Result") { Namespace = Namespace });
                using (XmlReader resultReader = result.CreateReader())
                    return (TResult)serializer.Deserialize(resultReader);
            }
        }

        private static void Serialize(XmlWriter writer, string name, object value)
        {
            // Binding the empty prefix to Namespace makes it the default namespace and suppresses
            // the usual xsi and xsd declarations.
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add("", Namespace);
            // The runtime type and the root name let any value go under its parameter's name; for
            // example, an int[] is written as "orderIDList" with one "int" child per element.
            new XmlSerializer(value.GetType(), new XmlRootAttribute(name) { Namespace = Namespace }).Serialize(writer, value, namespaces);
        }
    }
}
