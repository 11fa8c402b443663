/*
 * Declares the NeweggFeed entity, mapped to its table by attribute with an int key, and five plain
 * classes with no key or table attribute. Those classes hold Newegg listing, listing-update,
 * inventory-export, volume-pricing and inventory-report rows. They share many columns (Currency,
 * CheckoutMap, Msrp, Map) but differ in naming and nullability, so values cannot be copied between
 * them by name alone. Non-nullable prices and quantities mean every row carries a value there,
 * while Msrp, Map and the change flags may be null.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    /// <summary>
    /// A datafeed submitted to Newegg (FeedId: Newegg's request id) and how Newegg last said it went.
    /// </summary>
    [Table("NeweggFeed")]
    public class NeweggFeed
    {
        [Key]
        public int NeweggFeedId { get; set; }
        public int SalesChannelId { get; set; }
        /// <summary>
        /// FeedId is a string separate from the int NeweggFeedId key, so a lookup by the
        /// marketplace's id must query this column, not the key.
        /// </summary>
        public string FeedId { get; set; }
        public string FeedType { get; set; }
        /// <summary>
        /// The status is free text with no fixed set of values in this class, so comparisons depend
        /// on the exact wording stored.
        /// </summary>
        public string FeedProcessingStatus { get; set; }
    }

    /// <summary>
    /// A Newegg listing of the inventory export's sales channel, with what changed since the task's last run.
    /// </summary>
    public class spGetNeweggProductListingUpdates_Result
    {
        public string SellerSku { get; set; }
        public string MarketplaceSku { get; set; }
        public string Currency { get; set; }
        public string CheckoutMap { get; set; }
        public string FulfillmentOption { get; set; }
        public string Shipping { get; set; }
        public string ActivationMark { get; set; }
        public string WarehouseLocation { get; set; }
        public string MfgName { get; set; }
        public string MfgPartNo { get; set; }
        public string Upc { get; set; }
        public string ItemCondition { get; set; }
        /// <summary>
        /// ListPrice and ListQuantity are non-nullable, unlike Msrp and Map, so each update row
        /// always yields a price and a quantity.
        /// </summary>
        public decimal ListPrice { get; set; }
        public int ListQuantity { get; set; }
        public decimal? Msrp { get; set; }
        public decimal? Map { get; set; }
        /// <summary>
        /// The three Export flags are nullable bools, and null is neither true nor false, so test
        /// them with == true; a plain cast to bool throws on null.
        /// </summary>
        public bool? ExportQuantityChange { get; set; }
        public bool? ExportPriceChange { get; set; }
        public bool? ExportItemCreation { get; set; }
    }

    /// <summary>
    /// Carries the same listing data as the update shape, but with NeweggSku in place of SellerSku,
    /// a nullable ListPrice, and no change flags or fulfillment fields.
    /// </summary>
    public class spGetNeweggProductListings_Result
    {
        public string NeweggSku { get; set; }
        public string MarketplaceSku { get; set; }
        public string Currency { get; set; }
        public string CheckoutMap { get; set; }
        public string ActivationMark { get; set; }
        public string MfgName { get; set; }
        public string MfgPartNo { get; set; }
        public string Upc { get; set; }
        public string Shipping { get; set; }
        public string ItemCondition { get; set; }
        public decimal? Msrp { get; set; }
        public decimal? Map { get; set; }
        public decimal? ListPrice { get; set; }
        public int ListQuantity { get; set; }
    }

    /// <summary>
    /// The names differ again here (SellerPartNbr, NewEggItemNbr, UPC, SellingPrice, Inventory), so
    /// mapping from the other shapes must go by meaning, not by name.
    /// </summary>
    public class spGetNeweggInventoryExportData_Result
    {
        public string SellerPartNbr { get; set; }
        public string NewEggItemNbr { get; set; }
        public string Currency { get; set; }
        public string CheckoutMap { get; set; }
        public string ActivationMark { get; set; }
        public string MfgName { get; set; }
        public string MfgPartNo { get; set; }
        public string UPC { get; set; }
        public string Shipping { get; set; }
        public string ItemCondition { get; set; }
        public decimal? Msrp { get; set; }
        public decimal? Map { get; set; }
        public decimal SellingPrice { get; set; }
        public int Inventory { get; set; }
    }

    /// <summary>
    /// A listing whose volume discount is sent to Newegg: up to three quantity tiers, each with its price and shipping.
    /// </summary>
    public class spGetNeweggVolumePricingExport_Result
    {
        public string SellerSku { get; set; }
        public string MarketplaceSku { get; set; }
        public string VolumeActivation { get; set; }
        /// <summary>
        /// Tier n is made of QtynLowerBound, QtynListPrice and QtynShipping, and each may be null
        /// on its own, so check all three together before treating a tier as present.
        /// </summary>
        public int? Qty1LowerBound { get; set; }
        public int? Qty2LowerBound { get; set; }
        public int? Qty3LowerBound { get; set; }
        public decimal? Qty1ListPrice { get; set; }
        public decimal? Qty2ListPrice { get; set; }
        public decimal? Qty3ListPrice { get; set; }
        public string Qty1Shipping { get; set; }
        public string Qty2Shipping { get; set; }
        public string Qty3Shipping { get; set; }
    }

    /// <summary>
    /// A listing whose stock or price on Newegg (its daily inventory report) differs from the listing's.
    /// </summary>
    public class spGetNeweggInventoryReportUpdates_Result
    {
        /// <summary>
        /// UpdateInventory pairs with ExportQty and UpdatePrice with ExportPrice; a row may carry
        /// either or both, so check each flag before reading its value.
        /// </summary>
        public string SellerPartNumber { get; set; }
        public bool? UpdateInventory { get; set; }
        public bool? UpdatePrice { get; set; }
        public int? ExportQty { get; set; }
        public decimal? ExportPrice { get; set; }
        public decimal? ExportMsrp { get; set; }
        public decimal? ExportMap { get; set; }
        public string ExportCheckoutMap { get; set; }
    }
}
