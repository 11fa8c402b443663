using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    /// <summary>
    /// A Sears purchase order as Sears gives it, with its lines and the company's order (InternalOrderId).
    /// </summary>
    [Table("SearsOrder")]
    public class SearsOrder
    {
        public SearsOrder()
        {
            SearsOrderLines = new List<SearsOrderLine>();
        }

        [Key]
        public int SearsOrderId { get; set; }
        public string PoNo { get; set; }
        public string PoNoWithDate { get; set; }
        public string PoStatus { get; set; }
        public DateTime PoOrderDate { get; set; }
        public string PoOrderTime { get; set; }
        public int? InternalOrderId { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime ModifyDate { get; set; }
        public int ModifyUser { get; set; }

        [ForeignKey("InternalOrderId")]
        public virtual Order Order { get; set; }
        public virtual ICollection<SearsOrderLine> SearsOrderLines { get; set; }
    }

    [Table("SearsOrderLine")]
    public class SearsOrderLine
    {
        [Key]
        public int SearsOrderLineId { get; set; }
        public int SearsOrderId { get; set; }
        public int LineNo { get; set; }
        public string ItemId { get; set; }
        public string MfgPartNo { get; set; }
        public int OrderQty { get; set; }
        public decimal UnitPrice { get; set; }
    }

    /// <summary>
    /// A feed sent to Sears (DocumentId: Sears' document id) and what Sears' processing report said of it.
    /// </summary>
    [Table("SearsFeed")]
    public class SearsFeed
    {
        [Key]
        public int SearsFeedId { get; set; }
        public string FeedType { get; set; }
        public string DocumentId { get; set; }
        public string Status { get; set; }
        public DateTime SubmissionDate { get; set; }
        public int? RecordCount { get; set; }
        public int? RecordWarningCount { get; set; }
        public int? RecordErrorCount { get; set; }
        public int? RecordAcceptedCount { get; set; }
        public DateTime ModifyDate { get; set; }
        public int ModifyUser { get; set; }
    }

    /// <summary>
    /// A marketplace's carrier and service for a vendor's carrier code (MarketplaceRepository.FindMarketplaceCarriersByVendorCarrier).
    /// </summary>
    public class spGetMarketplaceCarrierByVendorCode_Result
    {
        public string MarketplaceCarrierCode { get; set; }
        public string MarketplaceCarrierService { get; set; }
    }

    /// <summary>
    /// A listing of the Sears sales channel new since a date, with its product (SalesChannelRespository.GetNewSearsProductListings).
    /// </summary>
    public class spGetNewSearsProductListings_Result
    {
        public int ProductListingId { get; set; }
        public string MarketplaceSku { get; set; }
        public string Upc { get; set; }
        public string BrandName { get; set; }
        public string MfgPartNo { get; set; }
        public int? PackageQty { get; set; }
        public int Quantity { get; set; }
        public decimal ListPrice { get; set; }
        public decimal? Map { get; set; }
        public decimal? Msrp { get; set; }
    }
}
