using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    /// <summary>
    /// A sales channel's listing on a shopping feed (Google Shopping).
    /// </summary>
    [Table("ProductListingShoppingFeed")]
    public class ProductListingShoppingFeed
    {
        [Key]
        public int ProductListingShoppingFeedId { get; set; }
        public int ShoppingFeedId { get; set; }
        public int ProductListingSalesChannelId { get; set; }
        public string GoogleProductCategory { get; set; }
        public string GoogleProductType { get; set; }
        public string Link { get; set; }
        public string ImageLink { get; set; }
        public bool Active { get; set; }

        public virtual ProductListingSalesChannel ProductListingSalesChannel { get; set; }
    }

    /// <summary>
    /// The catalog product of a listing as the shopping feeds give it (ProductListingShoppingFeedRepository.GetShoppingFeedProduct).
    /// </summary>
    public class spGetShoppingFeedProduct_Result
    {
        public string MfgName { get; set; }
        public string MfgPartNo { get; set; }
        public string Description { get; set; }
        public string Upc { get; set; }
        public decimal? CarrierShipWeight { get; set; }
    }

    /// <summary>
    /// A listing of the task's sales channel as AppEagle's repricer file gives it (IntegrationRepository.GetAppEagleExportData).
    /// </summary>
    public class spGetAppEagleExportData_Result
    {
        public string Sku { get; set; }
        public int? Inventory { get; set; }
        public long? AppEagleMarketplaceId { get; set; }
        public string Currency { get; set; }
        public decimal? MinPrice { get; set; }
        public decimal? MaxPrice { get; set; }
        public decimal? ManualPrice { get; set; }
        public decimal? MapPrice { get; set; }
        public int Managed { get; set; }
        public int StrategyId { get; set; }
    }

    /// <summary>
    /// A listing of the task's sales channel as CMAX's repricer file gives it (IntegrationRepository.GetCmaxExportData).
    /// </summary>
    public class spGetCmaxExportData_Result
    {
        public string Sku { get; set; }
        public string Upc { get; set; }
        public string Asin { get; set; }
        public decimal? Cost { get; set; }
        public decimal? MaxPrice { get; set; }
        public decimal? MAP { get; set; }
        public int RepricingModelId { get; set; }
        public int Quantity { get; set; }
    }

    /// <summary>
    /// A listing of the task's Amazon sales channel as Feedvisor's pricing file gives it (MarketplaceRepository.GetAmazonFeedvisorExportData).
    /// </summary>
    public class spGetAmazonFeedvisorExportData_Result
    {
        public string Sku { get; set; }
        public string AmazonSellerSku { get; set; }
        public string Asin { get; set; }
        public decimal? Cost { get; set; }
        public decimal? AmazonFee { get; set; }
        public decimal? ShippingCost { get; set; }
        public decimal FloorPrice { get; set; }
        public decimal CeilingPrice { get; set; }
        public int Reprice { get; set; }
        public string BuyBoxShare { get; set; }
        public int AvailableQuantity { get; set; }
        public decimal? ListedPriceOnAmazon { get; set; }
        public decimal? ShippingPriceOnAmazon { get; set; }
    }

    /// <summary>
    /// An order as ChannelAdvisor's order service last gave it, with its internal order (InternalOrderId).
    /// </summary>
    [Table("ChannelAdvisorOrder")]
    public class ChannelAdvisorOrder
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int ChannelAdvisorOrderId { get; set; }
        public string ClientOrderIdentifier { get; set; }
        public int? SalesChannelId { get; set; }
        public string ItemSaleSource { get; set; }
        public string OrderStatus { get; set; }
        public string ShippingStatus { get; set; }
        public string OrderRefundStatus { get; set; }
        public string ShippingClass { get; set; }
        public decimal? OrderTotal { get; set; }
        public DateTime? OrderDate { get; set; }
        public int? InternalOrderId { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime? ModifyDate { get; set; }
        public int? ModifyUser { get; set; }

        [ForeignKey("InternalOrderId")]
        public virtual Order Order { get; set; }
        public virtual ICollection<ChannelAdvisorOrderLine> ChannelAdvisorOrderLines { get; set; }
        public virtual ICollection<EbayTransaction> EbayTransactions { get; set; }
    }

    [Table("ChannelAdvisorOrderLine")]
    public class ChannelAdvisorOrderLine
    {
        [Key]
        public int ChannelAdvisorOrderLineId { get; set; }
        public int ChannelAdvisorOrderId { get; set; }
        public int LineItemId { get; set; }
        public string Sku { get; set; }
        public string MfgPartNo { get; set; }
        public string Title { get; set; }
        public int? Quantity { get; set; }
        public decimal? UnitPrice { get; set; }
        public decimal? EstimatedEarnings { get; set; }
    }

    /// <summary>
    /// A PayPal payment or refund of an eBay order sold through ChannelAdvisor.
    /// </summary>
    [Table("EbayTransaction")]
    public class EbayTransaction
    {
        [Key]
        public int EbayTransactionId { get; set; }
        public int ChannelAdvisorOrderId { get; set; }
        public string TransactionId { get; set; }
        public string TransactionType { get; set; }
        public decimal Amount { get; set; }
        public decimal? FeeAmount { get; set; }
        public DateTime? TransactionDate { get; set; }
        public DateTime CreateDate { get; set; }
        public int CreateUser { get; set; }
    }

    /// <summary>
    /// A staged PayPal settlement row not recorded yet (IntegrationRepository.GetPayPalTransactionUpdates), its amounts in dollars.
    /// </summary>
    public class spGetPayPalTransactionUpdates_Result
    {
        public string TransactionId { get; set; }
        public string InvoiceId { get; set; }
        public DateTime? TransactionCompletionDate { get; set; }
        public string TransactionEventcode { get; set; }
        public string Description { get; set; }
        public string TransactionCreditDebit { get; set; }
        public decimal? GrossTransactionAmount { get; set; }
        public string FeeCreditDebit { get; set; }
        public decimal? FormattedFeeAmount { get; set; }
    }
}
