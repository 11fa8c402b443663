// Small working replacement of the Amazon MWS Feeds and Reports (2009-01-01) client library, which can't be had: the
// calls and the members the program uses, sent to the ServiceURL it is given and read from the XML answers (a report
// or feed result is copied into the request's stream).
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using AmazonMws;
using MarketplaceWebService.Model;

namespace MarketplaceWebService
{
    public interface MarketplaceWebService
    {
        SubmitFeedResponse SubmitFeed(SubmitFeedRequest request);
        GetFeedSubmissionListResponse GetFeedSubmissionList(GetFeedSubmissionListRequest request);
        GetFeedSubmissionResultResponse GetFeedSubmissionResult(GetFeedSubmissionResultRequest request);
        RequestReportResponse RequestReport(RequestReportRequest request);
        GetReportRequestListResponse GetReportRequestList(GetReportRequestListRequest request);
        GetReportResponse GetReport(GetReportRequest request);
        GetReportListResponse GetReportList(GetReportListRequest request);
    }

    public class MarketplaceWebServiceConfig
    {
        public string ServiceURL { get; set; }
        internal string UserAgent { get; private set; }

        public void SetUserAgentHeader(string applicationName, string applicationVersion, string programmingLanguage, params string[] additionalNameValuePairs)
        {
            // Only the application, version and language go into the header, and
            // additionalNameValuePairs is ignored; the library adds each name=value pair inside
            // the parentheses.
            UserAgent = applicationName + "/" + applicationVersion + " (Language=" + programmingLanguage + ")";
        }
    }

    public class MarketplaceWebServiceException : Exception, IMwsException
    {
        public MarketplaceWebServiceException(string message, string errorCode)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        public string ErrorCode { get; private set; }
        public string ErrorType { get; set; }
        public string RequestId { get; set; }
        public int StatusCode { get; set; }
        public string XML { get; set; }
        public object ResponseHeaderMetadata { get; set; }
    }

    public class MarketplaceWebServiceClient : MarketplaceWebService
    {
        private const string VERSION = "2009-01-01";
        private readonly string accessKeyId;
        private readonly string secretAccessKey;
        private readonly MarketplaceWebServiceConfig config;

        public MarketplaceWebServiceClient(string accessKeyId, string secretAccessKey, MarketplaceWebServiceConfig config)
        {
            this.accessKeyId = accessKeyId;
            this.secretAccessKey = secretAccessKey;
            this.config = config;
        }

        /// <summary>
        /// The base64 MD5 of the stream's content, which is read from its start and left there.
        /// </summary>
        public static string CalculateContentMD5(Stream content)
        {
            content.Position = 0;
            using (var md5 = MD5.Create())
            {
                string hash = Convert.ToBase64String(md5.ComputeHash(content));
                content.Position = 0;
                return hash;
            }
        }

        public SubmitFeedResponse SubmitFeed(SubmitFeedRequest request)
        {
            var fields = new Dictionary<string, string> { { "Merchant", request.Merchant }, { "FeedType", request.FeedType } };
            AddList(fields, "MarketplaceIdList.Id.", request.MarketplaceIdList == null ? null : request.MarketplaceIdList.Id);
            var content = new MemoryStream();
            request.FeedContent.CopyTo(content);
            return MwsConnection.Parse<SubmitFeedResponse>(Call("SubmitFeed", fields, content.ToArray(), request.ContentMD5));
        }

        public GetFeedSubmissionListResponse GetFeedSubmissionList(GetFeedSubmissionListRequest request)
        {
            var fields = new Dictionary<string, string> { { "Merchant", request.Merchant } };
            AddList(fields, "FeedSubmissionIdList.Id.", request.FeedSubmissionIdList == null ? null : request.FeedSubmissionIdList.Id);
            return MwsConnection.Parse<GetFeedSubmissionListResponse>(Call("GetFeedSubmissionList", fields));
        }

        public GetFeedSubmissionResultResponse GetFeedSubmissionResult(GetFeedSubmissionResultRequest request)
        {
            // The answer is written to FeedSubmissionResult as it comes, with no Content-MD5
            // check, and the response is empty; the library checks the body against the answer's
            // Content-MD5 and returns that checksum in the response.
            byte[] result = Call("GetFeedSubmissionResult", new Dictionary<string, string> { { "Merchant", request.Merchant }, { "FeedSubmissionId", request.FeedSubmissionId } });
            request.FeedSubmissionResult.Write(result, 0, result.Length);
            return new GetFeedSubmissionResultResponse();
        }

        public RequestReportResponse RequestReport(RequestReportRequest request)
        {
            return MwsConnection.Parse<RequestReportResponse>(Call("RequestReport", new Dictionary<string, string> { { "Merchant", request.Merchant }, { "ReportType", request.ReportType } }));
        }

        public GetReportRequestListResponse GetReportRequestList(GetReportRequestListRequest request)
        {
            var fields = new Dictionary<string, string> { { "Merchant", request.Merchant } };
            AddList(fields, "ReportRequestIdList.Id.", request.ReportRequestIdList == null ? null : request.ReportRequestIdList.Id);
            return MwsConnection.Parse<GetReportRequestListResponse>(Call("GetReportRequestList", fields));
        }

        public GetReportResponse GetReport(GetReportRequest request)
        {
            // The report is written to request.Report as it comes, with no Content-MD5 check, and
            // the response is empty; the library throws when the body does not match the answer's
            // Content-MD5 and returns that checksum in GetReportResult.
            byte[] report = Call("GetReport", new Dictionary<string, string> { { "Merchant", request.Merchant }, { "ReportId", request.ReportId } });
            request.Report.Write(report, 0, report.Length);
            return new GetReportResponse();
        }

        public GetReportListResponse GetReportList(GetReportListRequest request)
        {
            // AvailableFromDate is always sent, even when it was never set; the library sends it
            // only when it was set.
            var fields = new Dictionary<string, string> { { "Merchant", request.Merchant }, { "AvailableFromDate", MwsConnection.Date(request.AvailableFromDate) } };
            AddList(fields, "ReportTypeList.Type.", request.ReportTypeList == null ? null : request.ReportTypeList.Type);
            return MwsConnection.Parse<GetReportListResponse>(Call("GetReportList", fields));
        }

        private static void AddList(Dictionary<string, string> fields, string prefix, List<string> values)
        {
            for (int i = 0; values != null && i < values.Count; i++)
                fields.Add(prefix + (i + 1), values[i]);
        }

        private byte[] Call(string action, Dictionary<string, string> fields, byte[] content = null, string contentMd5 = null)
        {
            return new MwsConnection(accessKeyId, secretAccessKey, config.UserAgent ?? "MarketplaceWebService").Call(config.ServiceURL, "/", VERSION, action, fields,
                (message, code) => new MarketplaceWebServiceException(message, code), content, contentMd5);
        }
    }
}
