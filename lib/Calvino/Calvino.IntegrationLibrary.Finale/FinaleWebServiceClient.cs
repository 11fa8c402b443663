using System.Configuration;
using System.Net;
using System.Text;

namespace Calvino.IntegrationLibrary.Finale
{
    /// <summary>
    /// The warehouse's inventory system, Finale (HTTP at the appSetting FinaleApiUrl).
    /// </summary>
    public class FinaleWebServiceClient
    {
        private readonly string apiUrl = ConfigurationManager.AppSettings["FinaleApiUrl"].TrimEnd('/');

        /// <summary>
        /// The report of the name as CSV text (GET /report/{name}?format=csv); a failed request throws.
        /// </summary>
        public string GetReport(string reportName)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                return client.DownloadString(apiUrl + "/report/" + reportName + "?format=csv");
            }
        }
    }
}
