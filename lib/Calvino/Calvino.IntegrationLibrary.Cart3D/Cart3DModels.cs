/*
 * Holds the data shapes of the 3dCart store's REST API, split by namespace into orders, products
 * and manufacturers. Cart3dWebServiceClient reads them from the store's JSON with Json.NET and,
 * for products and manufacturers, sends them back with default settings, so every property travels
 * under its own name. Nested lists and objects (shipments, items, transactions, SKU, categories)
 * come from the matching JSON arrays and objects. When the JSON lacks a member, its property keeps
 * the C# default: null for strings, lists and nullables, zero for numbers, and DateTime.MinValue
 * for dates.
 */
using System;
using System.Collections.Generic;

namespace Calvino.IntegrationLibrary.Cart3D.Order
{
    /// <summary>
    /// A 3dCart store order, as the store's REST API gives it (JSON).
    /// </summary>
    public class Order
    {
        public int OrderID { get; set; }
        public int InvoiceNumber { get; set; }
        public DateTime OrderDate { get; set; }
        /// <summary>
        /// A key of Cart3dWebServiceClient.OrderStatuses; for example 4 is the status that
        /// UpdateOrderShipment sets, "Shipped".
        /// </summary>
        public int OrderStatusID { get; set; }
        public int CustomerID { get; set; }
        public string BillingFirstName { get; set; }
        public string BillingLastName { get; set; }
        public string BillingAddress { get; set; }
        public string BillingAddress2 { get; set; }
        public string BillingCity { get; set; }
        public string BillingState { get; set; }
        public string BillingZipCode { get; set; }
        public string BillingPhoneNumber { get; set; }
        public string BillingEmail { get; set; }
        public string BillingPaymentMethod { get; set; }
        public string CardName { get; set; }
        public string CardNumber { get; set; }
        /// <summary>
        /// Nullable, so an order without a card leaves the month and year null rather than 0.
        /// </summary>
        public int? CardExpirationMonth { get; set; }
        public int? CardExpirationYear { get; set; }
        public string IP { get; set; }
        public string SalesPerson { get; set; }
        public decimal OrderAmount { get; set; }
        /// <summary>
        /// These lists are null, not empty, when the store's JSON carries no such array.
        /// </summary>
        public List<Shipment> ShipmentList { get; set; }
        public List<OrderItem> OrderItemList { get; set; }
        public List<Transaction> TransactionList { get; set; }
    }

    /// <summary>
    /// UpdateOrderShipment addresses a shipment by an id passed to it, not by one of these fields.
    /// </summary>
    public class Shipment
    {
        public string ShipmentFirstName { get; set; }
        public string ShipmentLastName { get; set; }
        public string ShipmentAddress { get; set; }
        public string ShipmentAddress2 { get; set; }
        public string ShipmentCity { get; set; }
        public string ShipmentState { get; set; }
        public string ShipmentZipCode { get; set; }
    }

    public class OrderItem
    {
        /// <summary>
        /// The same catalog id that GetSkuInfoByCatalogId and GetProduct take.
        /// </summary>
        public int CatalogID { get; set; }
        public string ItemID { get; set; }
        public string ItemDescription { get; set; }
        public int ItemQuantity { get; set; }
        public decimal ItemUnitPrice { get; set; }
    }

    public class Transaction
    {
        public string TransactionID { get; set; }
        public string TransactionType { get; set; }
        public string TransactionMethod { get; set; }
        public string TransactionAVS { get; set; }
        public string TransactionCVV2 { get; set; }
    }
}

namespace Calvino.IntegrationLibrary.Cart3D.Product
{
    /// <summary>
    /// A product of the 3dCart store, as its REST API gives and takes it (JSON).
    /// </summary>
    public class Product
    {
        /// <summary>
        /// UpdateProduct and UpdateProductsToUseDefaultRMA build the product's URL from
        /// SKUInfo.CatalogID, so this must be set before a product is sent back.
        /// </summary>
        public SKUInfo SKUInfo { get; set; }
        public string MFGID { get; set; }
        public int ManufacturerID { get; set; }
        public List<Category> CategoryList { get; set; }
        public string ShortDescription { get; set; }
        public string Description { get; set; }
        public string MainImageFile { get; set; }
        public string MainImageCaption { get; set; }
        public string ThumbnailFile { get; set; }
        public string GTIN { get; set; }
        public int InventoryControl { get; set; }
        public double Weight { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
        public double Depth { get; set; }
        public bool FreeShipping { get; set; }
        public bool Hide { get; set; }
        public bool NotForSale { get; set; }
        /// <summary>
        /// GetProductsWithNoRedeemRewards counts null here as 0, so a product with null or 0 is
        /// both kept.
        /// </summary>
        public int? RedeemPoints { get; set; }
        public string DisplayText { get; set; }
        /// <summary>
        /// Any non-empty value is cleared to "" by UpdateProductsToUseDefaultRMA.
        /// </summary>
        public string RMAMaxPeriod { get; set; }
        public string ExtraField2 { get; set; }
        public string ExtraField6 { get; set; }
        public string ExtraField7 { get; set; }
        public string ExtraField8 { get; set; }
        public string ExtraField12 { get; set; }
        public string ExtraField13 { get; set; }
        public string Title { get; set; }
        public string CustomFileName { get; set; }
        public string MetaTags { get; set; }
        /// <summary>
        /// Not nullable, so a product built in code and serialized for InsertProduct sends
        /// DateTime.MinValue unless set.
        /// </summary>
        public DateTime DateCreated { get; set; }
        public DateTime LastUpdate { get; set; }
        public int UserID { get; set; }
    }

    public class SKUInfo
    {
        /// <summary>
        /// GetCatalogIdByProductListingId compares this text with the listing id's decimal string;
        /// for example, listing 1234 matches only the SKU "1234".
        /// </summary>
        public string SKU { get; set; }
        public string Name { get; set; }
        public int CatalogID { get; set; }
        public double Price { get; set; }
        public double RetailPrice { get; set; }
        public double SalePrice { get; set; }
        public bool OnSale { get; set; }
        public double Stock { get; set; }
    }

    public class Category
    {
        public int CategoryID { get; set; }
        public string CategoryName { get; set; }
    }
}

namespace Calvino.IntegrationLibrary.Cart3D.Manufacturer
{
    public class Manufacturer
    {
        public int ManufacturerID { get; set; }
        /// <summary>
        /// GetMfgIdByName matches this ignoring case, so "acme" finds "ACME".
        /// </summary>
        public string ManufacturerName { get; set; }
        /// <summary>
        /// UpdateManufacturersWithoutWebsites fills a null or empty website with the store's search
        /// page for the manufacturer name.
        /// </summary>
        public string Website { get; set; }
        public DateTime LastUpdate { get; set; }
    }
}
