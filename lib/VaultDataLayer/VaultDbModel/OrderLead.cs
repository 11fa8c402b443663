/*
 * Maps scored leads to the OrderLead table and order line items to the vwOrderLineItem view. It
 * also defines plain shapes for the rows a lead step reads: orders to score, orders to send as
 * leads, users, and a single lead score. The input shapes use looser types than OrderLead, with
 * nullable totals, scores and ids and a string business flag, so building or reading a lead needs
 * conversions and a choice for nulls.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    /// <summary>
    /// An order scored as a Salesforce lead, and its export.
    /// </summary>
    [Table("OrderLead")]
    public class OrderLead
    {
        [Key]
        public int OrderLeadId { get; set; }
        /// <summary>
        /// MarketplaceId is nullable while OrderId is required, so a lead always belongs to an
        /// order but may lack a marketplace.
        /// </summary>
        public int? MarketplaceId { get; set; }
        public string MarketplaceOrderId { get; set; }
        public int OrderId { get; set; }
        public bool IsBusinessOrder { get; set; }
        public string AddressType { get; set; }
        public decimal OrderTotal { get; set; }
        public int UnitsOrdered { get; set; }
        public int ProductCategoryScore { get; set; }
        public int LeadScore { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime ModifyDate { get; set; }

        [NotMapped]
        public ObjectState ObjectState { get; set; }
    }

    [Table("vwOrderLineItem")]
    public class vwOrderLineItem
    {
        [Key]
        public int OrderLineId { get; set; }
        public int OrderId { get; set; }
        public int? ProductId { get; set; }
        public string Vendor { get; set; }
        /// <summary>
        /// Both IncludeInAnalytics flags are nullable, and a null flag is neither true nor false,
        /// so any filter must decide how to treat it.
        /// </summary>
        public bool? OrderLineItemStatusIncludeInAnalytics { get; set; }
        public bool? VendorPurchasOrderStatusIncludeInAnalytics { get; set; }
    }

    /// <summary>
    /// The lead score of a product's category.
    /// </summary>
    public class ProductLeadScore
    {
        public int LeadScore { get; set; }
    }

    /// <summary>
    /// Unlike OrderLead, IsBusinessOrder here is a string and OrderTotal and UnitsOrdered are
    /// nullable, so making a lead from this row needs a conversion and a default for nulls.
    /// </summary>
    public class spGetOrdersForLeadScoring_Result
    {
        public int? InternalOrderId { get; set; }
        public int? MarketplaceId { get; set; }
        public string MarketplaceOrderId { get; set; }
        public string IsBusinessOrder { get; set; }
        public string AddressType { get; set; }
        public decimal? OrderTotal { get; set; }
        public int? UnitsOrdered { get; set; }
    }

    public class spGetMarketplaceOrdersForSalesforceLeads_Result
    {
        public int OrderLeadId { get; set; }
        public int OrderId { get; set; }
        /// <summary>
        /// LeadScore is nullable here though OrderLead.LeadScore is not, so read it with a null
        /// check.
        /// </summary>
        public int? LeadScore { get; set; }
        public string LeadRating { get; set; }
        public string MarketplaceName { get; set; }
        public string MarketplaceOrderId { get; set; }
        public int? SalesChannelId { get; set; }
        public DateTime? PurchaseDate { get; set; }
        public decimal? OrderTotal { get; set; }
        public bool IsBusinessOrder { get; set; }
    }

    /// <summary>
    /// Holds only a user's id and name.
    /// </summary>
    public class spGetSalesRepsForLeadAssignment_Result
    {
        public int UserId { get; set; }
        public string UserName { get; set; }
    }
}
