using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Calvino.IntegrationLibrary.Walmart
{
    /// <summary>
    /// Checks a message before it goes to Walmart: well-formed XML whose root element is the named one, within the
    /// size limit when there is one.
    /// </summary>
    public class WalmartXMLValidator
    {
        public bool ValidateXML(string xml, string rootTypeName, ref string message, int? maxSizeBytes)
        {
            int size = Encoding.UTF8.GetByteCount(xml);
            if (maxSizeBytes.HasValue && size > maxSizeBytes.Value)
            {
                message = "The message has " + size + " bytes, more than " + maxSizeBytes.Value + ".";
                return false;
            }

            try
            {
                string root = XDocument.Parse(xml).Root.Name.LocalName;
                message = root == rootTypeName ? null : "The root element is " + root + ", not " + rootTypeName + ".";
            }
            catch (XmlException ex)
            {
                message = ex.Message;
            }
            return message == null;
        }
    }
}
