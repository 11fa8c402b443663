/*
 * Holds the column titles for two Rakuten feeds, a new-product feed and an inventory feed, as
 * static readonly strings. Unlike the Newegg definitions, no header row is assembled here, so
 * column order is left to whatever code writes the file.
 */
using System;

namespace SyteFen.MarketplaceProcessor.Rakuten
{
    /// <summary>
    /// New-product feed titles are lowercase and hyphenated, except ColorHeader and SizeHeader,
    /// which keep a capital letter. Any code that writes or matches them must use the strings
    /// exactly as declared.
    /// </summary>
    public static class RakutenNewProductFileDefinition
    {
        public static readonly String SellerIdHeader = "seller-id";
        public static readonly String GtinHeader = "gtin";
        public static readonly String MfgNameHeader = "mfg-name";
        public static readonly String MfgPartNoHeader = "mfg-part-number";
        public static readonly String AsinHeader = "asin";
        public static readonly String SellerSkuHeader = "seller-sku";
        public static readonly String TitleHeader = "title";
        public static readonly String DescriptionHeader = "description";
        public static readonly String MainImageHeader = "main-image";
        public static readonly String AdditionalImagesHeader = "additional-images";
        public static readonly String WeightHeader = "weight";
        public static readonly String FeaturesHeader = "features";
        public static readonly String ListingPriceHeader = "listing-price";
        public static readonly String MsrpHeader = "msrp";
        public static readonly String CategoryIdHeader = "category-id";

        public static readonly String IsbnHeader = "isbn";
        public static readonly String KeywordsHeader = "keywords";
        public static readonly String ProductSetIdHeader = "product-set-id";
        public static readonly String ColorHeader = "Color";
        public static readonly String SizeHeader = "Size";


    }

    /// <summary>
    /// Inventory feed titles are joined words with no separators, such as ShippingRateTwoDay. Each
    /// Offer...Shipping flag has a matching ShippingRate... column, except
    /// OfferLocalDeliveryShippingRates, which has no rate column of its own.
    /// </summary>
    public static class RakutenInventoryFileDefinition
    {
        public static readonly String ListingIdHeader = "ListingId";
        public static readonly String ProductIdHeader = "ProductId";
        public static readonly String ProductIdTypeHeader = "ProductIdType";
        public static readonly String ItemConditionHeader = "ItemCondition";
        public static readonly String PriceHeader = "Price";
        public static readonly String MapHeader = "MAP";
        public static readonly String MapTypeHeader = "MAPType";
        public static readonly String QuantityHeader = "Quantity";
        public static readonly String OfferExpeditedShippingHeader = "OfferExpeditedShipping";
        public static readonly String DescriptionHeader = "Description";
        public static readonly String ShippingRateStandardHeader = "ShippingRateStandard";
        public static readonly String ShippingRateExpeditedHeader = "ShippingRateExpedited";
        public static readonly String ShippingLeadTimeHeader = "ShippingLeadTime";
        public static readonly String OfferTwoDayShippingHeader = "OfferTwoDayShipping";
        public static readonly String ShippingRateTwoDayHeader = "ShippingRateTwoDay";
        public static readonly String OfferOneDayShippingHeader = "OfferOneDayShipping";
        public static readonly String ShippingRateOneDayHeader = "ShippingRateOneDay";
        public static readonly String OfferSameDayShippingHeader = "OfferSameDayShipping";
        public static readonly String ShippingRateSameDayHeader = "ShippingRateSameDay";
        public static readonly String OfferLocalDeliveryShippingRatesHeader = "OfferLocalDeliveryShippingRates";
        /// <summary>
        /// ReferenceId and ExportCountry follow the shipping columns and are the only titles here
        /// not tied to price, quantity or shipping.
        /// </summary>
        public static readonly String ReferenceIdHeader = "ReferenceId";
        public static readonly String ExportCountryHeader = "ExportCountry";
    }
}
