using System.Collections.Generic;
using System.Linq;
using VaultDbModel;

namespace Calvino.ProductLibrary
{
    /// <summary>
    /// Reading Etilize's product attributes.
    /// </summary>
    public static class EtilizeUtil
    {
        // the attributes a product description gives apart, not in its list of specifications
        private static readonly string[] GeneralAttributes = { "Product Name", "Product Type", "Manufacturer", "Brand Name", "Marketing Information", "Manufacturer Part Number" };

        /// <summary>
        /// The display value of the attribute under the header, or null.
        /// </summary>
        public static string GetAttributeValue(List<vEtilizeProductAttribute> atts, string headerName, string attributeName)
        {
            return atts.Where(a => a.headername == headerName && a.attributename == attributeName).Select(a => a.displayvalue).FirstOrDefault();
        }

        /// <summary>
        /// Whether the attribute belongs in the specifications of a Flxpoint description: it has a value, and is not a
        /// general one the description gives apart (in the detailed specifications only the marketing text is left out).
        /// </summary>
        public static bool ValidFlxpointDescriptionDisplayAttribute(vEtilizeProductAttribute a, bool isSpecDetails)
        {
            if (string.IsNullOrEmpty(a.displayvalue))
                return false;
            return isSpecDetails ? a.attributename != "Marketing Information" : !(a.headername == "General Information" && GeneralAttributes.Contains(a.attributename));
        }
    }
}
