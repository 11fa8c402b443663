using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Calvino.EnterpriseLibrary;
using VaultDbModel;

namespace Calvino.IntegrationLibrary.ChannelOnlineMarketplace
{
    /// <summary>
    /// ChannelOnline, the CNET quoting and ordering system (XML over HTTP at the appSetting ChannelOnlineApiUrl).
    /// </summary>
    public class ChannelOnlineWebServiceClient
    {
        private readonly string apiUrl = ConfigurationManager.AppSettings["ChannelOnlineApiUrl"].TrimEnd('/');
        private readonly string sourceApplication;

        public ChannelOnlineWebServiceClient(string processorName)
        {
            sourceApplication = processorName;
        }

        /// <summary>
        /// Creates the sales lead as a customer (POST /import_customers, version 7.5); the customers created, or null.
        /// rawResponse is ChannelOnline's answer when it holds errors or the request fails.
        /// </summary>
        public ImportCustomersResponse.import_customers_response ImportCustomerV7_5(spGetSalesLeadsForSSIS_Result lead, ref string rawResponse)
        {
            var customer = new XElement("customer", new XElement("companyName", lead.CompanyName), new XElement("firstName", lead.FirstName),
                new XElement("lastName", lead.LastName), new XElement("email", lead.Email), new XElement("phone", lead.Phone));
            string response = Send("POST", "/import_customers?version=7.5", new XElement("import_customers_request", new XElement("customers", customer)).ToString(), ref rawResponse);
            if (response == null)
                return null;
            var answer = SerializationUtil.XmlDeserialize<ImportCustomersResponse.import_customers_response>(response);
            if (answer.errors != null && answer.errors.Any())
                rawResponse = response;
            return answer;
        }

        /// <summary>
        /// The answer's body, or null with the status and body in rawResponse.
        /// </summary>
        private string Send(string method, string pathAndQuery, string xmlBody, ref string rawResponse)
        {
            var request = (HttpWebRequest)WebRequest.Create(apiUrl + pathAndQuery);
            request.Method = method;
            request.Accept = "application/xml";
            request.UserAgent = sourceApplication;
            try
            {
                if (xmlBody != null)
                {
                    request.ContentType = "application/xml";
                    byte[] body = Encoding.UTF8.GetBytes(xmlBody);
                    using (Stream stream = request.GetRequestStream())
                        stream.Write(body, 0, body.Length);
                }
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                    return reader.ReadToEnd();
            }
            catch (WebException ex)
            {
                var response = ex.Response as HttpWebResponse;
                rawResponse = response == null ? ex.Message : response.StatusDescription + ": " + new StreamReader(response.GetResponseStream()).ReadToEnd();
                return null;
            }
        }
    }
}

namespace Calvino.IntegrationLibrary.ChannelOnlineMarketplace.ImportCustomersResponse
{
    public class import_customers_response
    {
        public List<COCustomer> customers { get; set; }
        [System.Xml.Serialization.XmlArrayItem("error")]
        public List<string> errors { get; set; }
    }

    [System.Xml.Serialization.XmlType("customer")]
    public class COCustomer
    {
        public string customerNumber { get; set; }
    }
}
