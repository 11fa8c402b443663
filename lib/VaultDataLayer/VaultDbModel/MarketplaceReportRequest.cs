using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    /// <summary>
    /// A marketplace report that is fetched on a schedule (Frequency DAILY: DailyRunMinutes after midnight, within
    /// DailyRunWindow; INTERVAL: every IntervalMinutes), with its pending request and its timing.
    /// </summary>
    [Table("MarketplaceReportRequest")]
    public class MarketplaceReportRequest
    {
        [Key]
        public int MarketplaceReportRequestId { get; set; }
        public int MarketplaceId { get; set; }
        public bool Active { get; set; }
        public string ReportType { get; set; }
        public string BaseFileName { get; set; }
        public string Frequency { get; set; }
        public int DailyRunMinutes { get; set; }
        public int DailyRunWindow { get; set; }
        public int IntervalMinutes { get; set; }
        public string RequestStatus { get; set; }
        public string RequestId { get; set; }
        public DateTime? RequestDate { get; set; }
        public string ReportId { get; set; }
        public DateTime? ReceiveDate { get; set; }
        public string LastMarketplaceStatus { get; set; }
        public DateTime? LastMarketplaceStatusCheckDate { get; set; }
        public int ElapsedProcessMinutes { get; set; }
        public int RequestCount { get; set; }
        public int MaxProcessMinutes { get; set; }
        public int MinProcessMinutes { get; set; }

        [NotMapped]
        public ObjectState ObjectState { get; set; }
    }

    /// <summary>
    /// A feed submitted to Amazon (FeedId: its feed submission id) and how Amazon last said it went.
    /// </summary>
    [Table("AmazonFeed")]
    public class AmazonFeed
    {
        [Key]
        public int AmazonFeedId { get; set; }
        public string FeedId { get; set; }
        public string FeedType { get; set; }
        public string FeedProcessingStatus { get; set; }
        public string LocalFileName { get; set; }
        public DateTime? SubmittedDate { get; set; }
        public DateTime? ProcessedDate { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime? ModifyDate { get; set; }
        public int ModifyUser { get; set; }
    }
}
