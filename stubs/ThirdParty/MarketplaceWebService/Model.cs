// Part of the replacement of the Amazon MWS Feeds and Reports client library: its requests and the XML answers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace MarketplaceWebService.Model
{
    internal static class Xmlns
    {
        public const string MWS = "http://mws.amazonaws.com/doc/2009-01-01/";
    }

    public class IdList
    {
        public IdList()
        {
            Id = new List<string>();
        }

        public List<string> Id { get; set; }
    }

    public class TypeList
    {
        public TypeList()
        {
            Type = new List<string>();
        }

        public List<string> Type { get; set; }
    }

    public class SubmitFeedRequest
    {
        public string Merchant { get; set; }
        public IdList MarketplaceIdList { get; set; }
        public Stream FeedContent { get; set; }
        public string ContentMD5 { get; set; }
        public string FeedType { get; set; }
    }

    public class GetFeedSubmissionListRequest
    {
        public string Merchant { get; set; }
        public IdList FeedSubmissionIdList { get; set; }
    }

    public class GetFeedSubmissionResultRequest
    {
        public string Merchant { get; set; }
        public string FeedSubmissionId { get; set; }
        public Stream FeedSubmissionResult { get; set; }
    }

    /// <summary>
    /// Empty here; the library's response carries a result with the answer's ContentMD5 and the
    /// response metadata.
    /// </summary>
    public class GetFeedSubmissionResultResponse
    {
    }

    public class RequestReportRequest
    {
        public string Merchant { get; set; }
        public string ReportType { get; set; }
    }

    public class GetReportRequestListRequest
    {
        public string Merchant { get; set; }
        public IdList ReportRequestIdList { get; set; }
    }

    public class GetReportRequest
    {
        public string Merchant { get; set; }
        public string ReportId { get; set; }
        public Stream Report { get; set; }
    }

    /// <summary>
    /// Empty here; the library's GetReportResponse carries a GetReportResult with the report's
    /// ContentMD5 and the response metadata.
    /// </summary>
    public class GetReportResponse
    {
    }

    public class GetReportListRequest
    {
        public string Merchant { get; set; }
        public TypeList ReportTypeList { get; set; }
        /// <summary>
        /// A plain DateTime here, so an unset date can't be told from a set one and the client
        /// always sends it; the library records whether it was set (IsSetAvailableFromDate).
        /// </summary>
        public DateTime AvailableFromDate { get; set; }
    }

    [XmlRoot(Namespace = Xmlns.MWS)]
    public class SubmitFeedResponse
    {
        public SubmitFeedResult SubmitFeedResult { get; set; }

        public bool IsSetSubmitFeedResult()
        {
            return SubmitFeedResult != null;
        }
    }

    [XmlType(Namespace = Xmlns.MWS)]
    public class SubmitFeedResult
    {
        public FeedSubmissionInfo FeedSubmissionInfo { get; set; }
    }

    [XmlType(Namespace = Xmlns.MWS)]
    public class FeedSubmissionInfo
    {
        public string FeedSubmissionId { get; set; }
        public string FeedType { get; set; }
        public string FeedProcessingStatus { get; set; }
        public DateTime StartedProcessingDate { get; set; }
        public DateTime CompletedProcessingDate { get; set; }

        public bool IsSetFeedSubmissionId()
        {
            return FeedSubmissionId != null;
        }
    }

    [XmlRoot(Namespace = Xmlns.MWS)]
    public class GetFeedSubmissionListResponse
    {
        public GetFeedSubmissionListResult GetFeedSubmissionListResult { get; set; }

        public bool IsSetGetFeedSubmissionListResult()
        {
            return GetFeedSubmissionListResult != null;
        }

        public string ToXML()
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(GetFeedSubmissionListResponse)).Serialize(writer, this);
                return writer.ToString();
            }
        }
    }

    [XmlType(Namespace = Xmlns.MWS)]
    public class GetFeedSubmissionListResult
    {
        [XmlElement("FeedSubmissionInfo")]
        public List<FeedSubmissionInfo> FeedSubmissionInfo { get; set; }
    }

    [XmlRoot(Namespace = Xmlns.MWS)]
    public class RequestReportResponse
    {
        public RequestReportResult RequestReportResult { get; set; }

        public bool IsSetRequestReportResult()
        {
            return RequestReportResult != null;
        }
    }

    [XmlType(Namespace = Xmlns.MWS)]
    public class RequestReportResult
    {
        public ReportRequestInfo ReportRequestInfo { get; set; }
    }

    [XmlType(Namespace = Xmlns.MWS)]
    public class ReportRequestInfo
    {
        public string ReportRequestId { get; set; }
        public string ReportProcessingStatus { get; set; }
        public string GeneratedReportId { get; set; }

        public bool IsSetReportRequestId()
        {
            return ReportRequestId != null;
        }

        public bool IsSetReportProcessingStatus()
        {
            return ReportProcessingStatus != null;
        }

        public bool IsSetGeneratedReportId()
        {
            return GeneratedReportId != null;
        }
    }

    [XmlRoot(Namespace = Xmlns.MWS)]
    public class GetReportRequestListResponse
    {
        public GetReportRequestListResult GetReportRequestListResult { get; set; }

        public bool IsSetGetReportRequestListResult()
        {
            return GetReportRequestListResult != null;
        }
    }

    [XmlType(Namespace = Xmlns.MWS)]
    public class GetReportRequestListResult
    {
        [XmlElement("ReportRequestInfo")]
        public List<ReportRequestInfo> ReportRequestInfo { get; set; }
    }

    [XmlRoot(Namespace = Xmlns.MWS)]
    public class GetReportListResponse
    {
        public GetReportListResult GetReportListResult { get; set; }

        public bool IsSetGetReportListResult()
        {
            return GetReportListResult != null;
        }
    }

    [XmlType(Namespace = Xmlns.MWS)]
    public class GetReportListResult
    {
        [XmlElement("ReportInfo")]
        public List<ReportInfo> ReportInfo { get; set; }
    }

    [XmlType(Namespace = Xmlns.MWS)]
    public class ReportInfo
    {
        public string ReportId { get; set; }

        public bool IsSetReportId()
        {
            return ReportId != null;
        }
    }
}
