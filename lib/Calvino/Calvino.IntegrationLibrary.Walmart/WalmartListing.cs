/*
 * Turns one listing row into the feed entries for a single mode, leaving the other modes'
 * properties null. The constructor sets WalmartSku first, picks the branch by the mode string,
 * fills that mode's property and sets Initialized. An unrecognized mode fills nothing and leaves
 * Initialized false. Prices, Price and Item all read the shared WalmartSku. Each entry carries
 * IsValid and, when a rule fails, a Message naming the SKU, so callers can report a bad row
 * instead of sending it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using VaultDbModel;

namespace Calvino.IntegrationLibrary.Walmart
{
    /// <summary>
    /// A listing's entries in the Walmart feeds, for one mode: "QuantityOnly" (its stock), "PriceOnly" (its price, and a
    /// promotional price when it is under the higher of its MAP and MSRP) or "Product" (the item). The listing's Walmart
    /// SKU is its product listing id.
    /// </summary>
    public class WalmartListing
    {
        /// <summary>
        /// False after construction for an unrecognized mode, or for "Product" when the name, brand
        /// or UPC is empty; true in every other case.
        /// </summary>
        public bool Initialized { get; private set; }
        public string WalmartSku { get; private set; }
        public WalmartFeedInventory WalmartFeedInventory { get; private set; }
        public IEnumerable<WalmartFeedPrice> WalmartFeedPrices { get; private set; }
        public WalmartFeedItem WalmartFeedItem { get; private set; }

        public WalmartListing(spGetWalmartProductListings_Result listing, string mode, int userId, DateTime runDate)
        {
            // Set before the switch because Prices, Price and Item all read WalmartSku while
            // building their entries.
            WalmartSku = listing.ProductListingId.ToString();
            switch (mode)
            {
                case "QuantityOnly":
                    // Negative stock is sent as zero: a quantity of -3 gives amount 0, while 5
                    // stays 5. This entry is always valid and always has a fulfillment lag time of
                    // 1.
                    WalmartFeedInventory = new WalmartFeedInventory
                    {
                        IsValid = true,
                        WalmartInventoryObject = new inventory { sku = WalmartSku, quantity = new inventoryQuantity { unit = "EACH", amount = Math.Max(listing.Quantity, 0) }, fulfillmentLagTime = 1 }
                    };
                    Initialized = true;
                    break;
                case "PriceOnly":
                    // "PriceOnly" counts as initialized even without a price. A missing price
                    // shows up as an invalid entry in the list instead.
                    WalmartFeedPrices = Prices(listing, runDate);
                    Initialized = true;
                    break;
                case "Product":
                    // without these details there is no item to send
                    Initialized = !string.IsNullOrEmpty(listing.ProductName) && !string.IsNullOrEmpty(listing.Brand) && !string.IsNullOrEmpty(listing.Upc);
                    if (Initialized)
                        WalmartFeedItem = Item(listing);
                    break;
            }
        }

        /// <summary>
        /// When the list price is not positive, the result is a single invalid entry with a
        /// message. Otherwise the first entry is the base price, and a promo entry follows when the
        /// list price is under the comparison price. Example: ListPrice 80, Map 90, Msrp null gives
        /// a comparison of 90 and two entries. ListPrice 100, Map 90, Msrp 95 gives one entry.
        /// </summary>
        private List<WalmartFeedPrice> Prices(spGetWalmartProductListings_Result listing, DateTime runDate)
        {
            var prices = new List<WalmartFeedPrice>();
            if (listing.ListPrice <= 0)
            {
                prices.Add(new WalmartFeedPrice { Message = "SKU " + WalmartSku + " has no price." });
                return prices;
            }

            prices.Add(new WalmartFeedPrice { IsValid = true, WalmartPriceObject = Price(new pricingType { currentPrice = Money(listing.ListPrice) }) });
            // A missing MAP or MSRP counts as 0, so with neither set the comparison is 0 and no
            // promo entry is made.
            decimal comparisonPrice = Math.Max(listing.Map ?? 0, listing.Msrp ?? 0);
            if (listing.ListPrice < comparisonPrice)
            {
                // The promo price opens 30 minutes after runDate and closes 60 days after it, both
                // converted to UTC by runDate's Kind. It asks for create-or-replace processing,
                // with the list price as the reduced current price and the comparison price beside
                // it.
                prices.Add(new WalmartFeedPrice
                {
                    IsValid = true,
                    IsPromoPrice = true,
                    WalmartPriceObject = Price(new pricingType
                    {
                        currentPrice = Money(listing.ListPrice),
                        currentPriceType = priceType.REDUCED,
                        currentPriceTypeSpecified = true,
                        comparisonPrice = Money(comparisonPrice),
                        effectiveDate = runDate.AddMinutes(30).ToUniversalTime(),
                        effectiveDateSpecified = true,
                        expirationDate = runDate.AddDays(60).ToUniversalTime(),
                        expirationDateSpecified = true,
                        processMode = processModeType.CREATE_OR_REPLACE,
                        processModeSpecified = true
                    })
                });
            }
            return prices;
        }

        private itemPriceType Price(pricingType pricing)
        {
            // Each pricing is wrapped in its own list, marked replaceAll and identified by the
            // SKU.
            return new itemPriceType
            {
                itemIdentifier = new itemIdentifierType { Item = WalmartSku, ItemElementName = ItemChoiceType.sku },
                pricingList = new pricingListType { replaceAll = true, pricing = new[] { pricing } }
            };
        }

        private static price Money(decimal amount)
        {
            // The amount goes out both as a decimal and as text fixed at two decimals in the
            // invariant culture. For example, 12.5 becomes "12.50" whatever the server's locale.
            return new price { value = new moneyType { amount = amount, Value = amount.ToString("0.00", CultureInfo.InvariantCulture) } };
        }

        private WalmartFeedItem Item(spGetWalmartProductListings_Result listing)
        {
            // The item object is built even when invalid, so callers receive it along with the
            // message. Validity needs a classification code and a positive list price.
            var item = new WalmartFeedItem
            {
                IsValid = !string.IsNullOrEmpty(listing.ClassificationCode) && listing.ListPrice > 0,
                WalmartItemObject = new MPItem
                {
                    sku = WalmartSku,
                    productIdType = "UPC",
                    productId = listing.Upc,
                    MPProduct = new MPProduct { productName = listing.ProductName, brand = listing.Brand, manufacturerPartNumber = listing.MfgPartNo, category = listing.ClassificationCode },
                    MPOffer = new MPOffer { price = listing.ListPrice }
                }
            };
            if (!item.IsValid)
                item.Message = "SKU " + WalmartSku + " has no Walmart category or no price.";
            return item;
        }
    }

    /// <summary>
    /// WalmartListing always marks these entries valid and never sets Message.
    /// </summary>
    public class WalmartFeedInventory
    {
        public string Message { get; set; }
        public bool IsValid { get; set; }
        public inventory WalmartInventoryObject { get; set; }
    }

    public class WalmartFeedItem
    {
        public string Message { get; set; }
        public bool IsValid { get; set; }
        public MPItem WalmartItemObject { get; set; }
    }

    /// <summary>
    /// Within WalmartFeedPrices, IsPromoPrice tells the reduced-price entry from the base one.
    /// Invalid entries hold only Message and no price object.
    /// </summary>
    public class WalmartFeedPrice
    {
        public string Message { get; set; }
        public bool IsValid { get; set; }
        public bool IsPromoPrice { get; set; }
        public itemPriceType WalmartPriceObject { get; set; }

        // an item holding only the offer; WalmartListing makes none
        public WalmartFeedItem WalmartItemObjectWithOfferOnly { get; set; }
    }
}
