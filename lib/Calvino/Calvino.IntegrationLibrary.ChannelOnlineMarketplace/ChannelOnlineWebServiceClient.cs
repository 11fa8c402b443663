/*
 * Sends XML over HTTP: each public method builds a path and query, plus an XElement body for
 * POSTs, and sends it through Send. Reads are turned from reply text into one of the response
 * classes below. Send returns the reply body, or null with error text in the caller's string; Get
 * wraps it for GET calls, and methods without an error parameter return a bare null on failure.
 * The base URL is read from configuration when an instance is built, and the name given to the
 * constructor travels as each request's User-Agent. Response classes, each in its own namespace,
 * map element names directly onto their lowercase properties.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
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
        /// <summary>
        /// The trailing slash is trimmed because every path begins with "/"; a missing setting
        /// throws while the instance is being built.
        /// </summary>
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
            // XElement ignores null content, so a lead with no phone is sent as an empty phone
            // element.
            var customer = new XElement("customer", new XElement("companyName", lead.CompanyName), new XElement("firstName", lead.FirstName),
                new XElement("lastName", lead.LastName), new XElement("email", lead.Email), new XElement("phone", lead.Phone));
            string response = Send("POST", "/import_customers?version=7.5", new XElement("import_customers_request", new XElement("customers", customer)).ToString(), ref rawResponse);
            // Null means the request failed and Send has already put the error text in
            // rawResponse.
            if (response == null)
                return null;
            var answer = SerializationUtil.XmlDeserialize<ImportCustomersResponse.import_customers_response>(response);
            // The errors are recorded by keeping the raw reply, yet the parsed answer is still
            // returned with any customers that were created.
            if (answer.errors != null && answer.errors.Any())
                rawResponse = response;
            return answer;
        }

        public ListSalespersonsResponse.list_salespersons_response GetSalespersons()
        {
            string error = null;
            // The error text is discarded, so a failure shows only as null.
            return Get<ListSalespersonsResponse.list_salespersons_response>("/list_salespersons", out error);
        }

        /// <summary>
        /// The quotes and orders changed between the dates (only those not exported yet when asked), or null with the error.
        /// </summary>
        public ExportDocumentResponseV6_3.export_documents_response GetDocumentUpdatesV6_3(DateTime start, DateTime end, bool onlyUnexported, out string error)
        {
            // bool.ToString gives "True" or "False", and lowering it sends "onlyUnexported=true"
            // or "onlyUnexported=false".
            return Get<ExportDocumentResponseV6_3.export_documents_response>("/export_documents?version=6.3&" + Period(start, end) + "&onlyUnexported=" + onlyUnexported.ToString().ToLower(), out error);
        }

        public ExportDocumentResponseV6_3.export_documents_response GetDocumentV6_3(string documentNumber, out string error)
        {
            // Escaping keeps a space or "&" in the number from breaking the query; for example, "Q
            // 1&2" becomes "Q%201%262".
            return Get<ExportDocumentResponseV6_3.export_documents_response>("/export_documents?version=6.3&documentNumber=" + Uri.EscapeDataString(documentNumber), out error);
        }

        public ExportPosResponse.export_pos_response GetPurchaseOrderUpdates(DateTime start, DateTime end)
        {
            string error = null;
            return Get<ExportPosResponse.export_pos_response>("/export_pos?" + Period(start, end), out error);
        }

        public ExportCustomersResponse.export_customers_response GetCustomerUpdates(DateTime start, DateTime end)
        {
            string error = null;
            return Get<ExportCustomersResponse.export_customers_response>("/export_customers?" + Period(start, end), out error);
        }

        /// <summary>
        /// Gives the customer the credit limit and balance that QuickBooks has; error is ChannelOnline's answer when it fails.
        /// </summary>
        public void UpdateCustomerCreditLimit(string customerNo, decimal? creditLimit, decimal outstandingBalance, out string error)
        {
            // The out parameter must be assigned before it is passed by ref; it stays null when
            // the call succeeds.
            error = null;
            // XElement writes a non-null decimal culture-invariantly and a null creditLimit as an
            // empty element; outstandingBalance is formatted with InvariantCulture so that 1234.5
            // is always sent as "1234.5" and never with a comma.
            var customer = new XElement("customer", new XElement("customerNumber", customerNo), new XElement("creditLimit", creditLimit),
                new XElement("outstandingBalance", outstandingBalance.ToString(CultureInfo.InvariantCulture)));
            // The body is a bare customer element, and the reply body is ignored.
            Send("POST", "/update_customer_credit", customer.ToString(), ref error);
        }

        private T Get<T>(string pathAndQuery, out string error) where T : class
        {
            error = null;
            string response = Send("GET", pathAndQuery, null, ref error);
            // Parsing happens only after a successful reply.
            return response == null ? null : SerializationUtil.XmlDeserialize<T>(response);
        }

        private static string Period(DateTime start, DateTime end)
        {
            // The "s" format, yyyy-MM-ddTHH:mm:ss, has no offset and ignores DateTime.Kind, so
            // callers must pass times in the zone the service expects.
            return "start=" + start.ToString("s") + "&end=" + end.ToString("s");
        }

        /// <summary>
        /// The answer's body, or null with the status and body in rawResponse.
        /// </summary>
        private string Send(string method, string pathAndQuery, string xmlBody, ref string rawResponse)
        {
            var request = (HttpWebRequest)WebRequest.Create(apiUrl + pathAndQuery);
            request.Method = method;
            request.Accept = "application/xml";
            // Each request identifies its processor by the User-Agent header.
            request.UserAgent = sourceApplication;
            try
            {
                // Writing the body happens inside the try block so that a WebException raised
                // while sending is caught as well; other exception types propagate.
                WebRequestUtil.WriteBody(request, "application/xml", xmlBody);
                // An error status makes GetResponse throw WebException, which the catch turns into
                // null.
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                    return reader.ReadToEnd();
            }
            catch (WebException ex)
            {
                // rawResponse is written only here, so on success it keeps whatever value the
                // caller passed in.
                rawResponse = WebRequestUtil.ErrorText(ex);
                return null;
            }
        }
    }
}

namespace Calvino.IntegrationLibrary.ChannelOnlineMarketplace.ImportCustomersResponse
{
    /// <summary>
    /// With no XmlRoot attribute, the root element must carry the class name,
    /// import_customers_response.
    /// </summary>
    public class import_customers_response
    {
        /// <summary>
        /// List items are read from the customer elements named by COCustomer's XmlType.
        /// </summary>
        public List<COCustomer> customers { get; set; }
        /// <summary>
        /// Each message is an error element inside an errors wrapper; when the wrapper is absent,
        /// the list stays null.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItem("error")]
        public List<string> errors { get; set; }
    }

    [System.Xml.Serialization.XmlType("customer")]
    public class COCustomer
    {
        public string customerNumber { get; set; }
    }
}

namespace Calvino.IntegrationLibrary.ChannelOnlineMarketplace.ListSalespersonsResponse
{
    public class list_salespersons_response
    {
        public List<COSalesPerson> salesPersons { get; set; }
    }

    [System.Xml.Serialization.XmlType("salesPerson")]
    public class COSalesPerson
    {
        /// <summary>
        /// The id is matched against CODocument.salespersonId.
        /// </summary>
        public int id { get; set; }
        public string description { get; set; }
        public string email { get; set; }
    }
}

namespace Calvino.IntegrationLibrary.ChannelOnlineMarketplace.ExportDocumentResponseV6_3
{
    public class export_documents_response
    {
        /// <summary>
        /// Each item is a document element, as named by CODocument's XmlType.
        /// </summary>
        public List<CODocument> documents { get; set; }
    }

    /// <summary>
    /// A quote or sales order (documentType QUOTE, SALESORDER).
    /// </summary>
    [System.Xml.Serialization.XmlType("document")]
    public class CODocument
    {
        public int documentId { get; set; }
        public string documentNumber { get; set; }
        public string documentType { get; set; }
        public string customerNumber { get; set; }
        public int salespersonId { get; set; }
        public decimal total { get; set; }
        /// <summary>
        /// xs:boolean accepts only true, false, 1 or 0; any other text fails to parse.
        /// </summary>
        public bool invoiced { get; set; }
        public bool deleted { get; set; }
        /// <summary>
        /// Being non-nullable, a missing element leaves DateTime.MinValue.
        /// </summary>
        public DateTime modifyDate { get; set; }
    }
}

namespace Calvino.IntegrationLibrary.ChannelOnlineMarketplace.ExportPosResponse
{
    public class export_pos_response
    {
        public List<COPurchaseOrder> purchaseOrders { get; set; }
    }

    [System.Xml.Serialization.XmlType("purchaseOrder")]
    public class COPurchaseOrder
    {
        public int purchaseOrderId { get; set; }
        public string purchaseOrderNumber { get; set; }
        /// <summary>
        /// documentId links the purchase order to a CODocument.documentId.
        /// </summary>
        public int documentId { get; set; }
        public string trackingNumber { get; set; }
    }
}

namespace Calvino.IntegrationLibrary.ChannelOnlineMarketplace.ExportCustomersResponse
{
    public class export_customers_response
    {
        /// <summary>
        /// Each item is a customer element, read into COCustomerDetail.
        /// </summary>
        public List<COCustomerDetail> customers { get; set; }
    }

    [System.Xml.Serialization.XmlType("customer")]
    public class COCustomerDetail
    {
        public string customerNumber { get; set; }
        public string companyName { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
    }
}
