using System.Collections.Generic;
using System.Linq;

namespace Calvino.IntegrationLibrary.Fedex
{
    /// <summary>
    /// FedEx tracking, through the company's integration service.
    /// </summary>
    public class FedexWebServiceClient
    {
        /// <summary>
        /// The package's tracking reply (weight and dimensions), or null with the error.
        /// </summary>
        public object GetTrackingReply(int userId, string trackingNo, out string error)
        {
            var errors = new List<string>();
            var reply = new WebServiceClient().GetCarrierPackage("FEDEX", trackingNo, errors);
            error = errors.Any() ? string.Join("; ", errors) : null;
            return error == null ? reply : null;
        }
    }
}
