/*
 * Defines the column titles of five tab-separated Newegg upload files and builds each file's
 * header text. Each static class holds one readonly string per column. Its FileHeader property
 * joins them with tabs in the file's column order, so data rows written after it must follow that
 * same order. Four headers begin with one preamble line, either a version or an overwrite setting,
 * ended by AppendLine; the volume-price header has none. No header ends in a line break, so the
 * caller must add one before the first data row.
 */
using System;
using System.Text;


namespace SyteFen.MarketplaceProcessor.Newegg
{
    /// <summary>
    /// Full inventory file layout: FileHeader yields the line Version=2.0 followed by 15 tab-joined
    /// titles, from Seller Part # to Activation Mark. Here the version text is a literal inside
    /// FileHeader rather than a field.
    /// </summary>
    static class NeweggInventoryFileDefinition {
        public static readonly String SellerPartNbrHeader = "Seller Part #";
        public static readonly String MfgNameHeader  = "Manufacturer";
        public static readonly String MfgPartNoHeader = "Manufacturer Part # / ISBN";
        public static readonly String UpcHeader = "UPC";
        /// <summary>
        /// Each layout keeps its own spelling of the item-number title: Newegg Item# here, and
        /// Newegg Item # or NE Item # in the other classes. Sharing one field between classes would
        /// change the text written.
        /// </summary>
        public static readonly String NewEggItemNbrHeader = "Newegg Item#";
        public static readonly String CurrencyHeader = "Currency";
        public static readonly String MsrpHeader = "MSRP";
        public static readonly String MapHeader = "MAP";
        public static readonly String CheckoutMapHeader = "Checkout MAP";
        public static readonly String SellingPriceHeader = "Selling Price";
        public static readonly String ShippingHeader = "Shipping";
        public static readonly String InventoryHeader = "Inventory";
        public static readonly String PackOrSetsHeader = "Packs Or Sets";
        public static readonly String ItemConditionHeader = "Item Condition";
        public static readonly String ActivationMarkHeader = "Activation Mark";

        /// <summary>
        /// Rebuilt on every read. The result is two lines with the second unterminated:
        /// Version=2.0, a line break, then Seller Part #, a tab, Manufacturer, and so on through
        /// Activation Mark.
        /// </summary>
        public static String FileHeader {
            get {
                var fieldSeparator = "\t";
                var fileHeader = new StringBuilder();
                fileHeader.AppendLine("Version=2.0");
                fileHeader.Append(SellerPartNbrHeader +
                                  fieldSeparator +
                                  MfgNameHeader +
                                  fieldSeparator +
                                  MfgPartNoHeader +
                                  fieldSeparator +
                                  UpcHeader +
                                  fieldSeparator +
                                  NewEggItemNbrHeader +
                                  fieldSeparator +
                                  CurrencyHeader +
                                  fieldSeparator +
                                  MsrpHeader +
                                  fieldSeparator +
                                  MapHeader +
                                  fieldSeparator +
                                  CheckoutMapHeader +
                                  fieldSeparator +
                                  SellingPriceHeader +
                                  fieldSeparator +
                                  ShippingHeader +
                                  fieldSeparator +
                                  InventoryHeader +
                                  fieldSeparator +
                                  PackOrSetsHeader +
                                  fieldSeparator +
                                  ItemConditionHeader +
                                  fieldSeparator +
                                  ActivationMarkHeader);
                return fileHeader.ToString();
            }
        }
    }

    /// <summary>
    /// Batch inventory-and-price layout: the preamble is OverwriteStaticText and the header row has
    /// 11 columns, with Fulfillment Option placed between Inventory and Shipping.
    /// </summary>
    static class NeweggBatchInventoryPriceFileDefinition {
        public static readonly String OverwriteStaticText = "Overwrite=No";
        public static readonly String SellerPartNbrHeader = "Seller Part #";
        public static readonly String NewEggItemNbrHeader = "Newegg Item #";
        public static readonly String CurrencyHeader = "Currency";
        public static readonly String MsrpHeader = "MSRP";
        public static readonly String MapHeader = "MAP";
        public static readonly String CheckoutMapHeader = "Checkout MAP";
        public static readonly String SellingPriceHeader = "Selling Price";
        public static readonly String InventoryHeader = "Inventory";
        public static readonly String FulfillmentOptionHeader = "Fulfillment Option";
        public static readonly String ShippingHeader = "Shipping";
        public static readonly String ActivationMarkHeader = "Activation Mark";

        public static String FileHeader {
            get {
                var fieldSeparator = "\t";
                var fileHeader = new StringBuilder();
                // AppendLine ends the preamble with Environment.NewLine, so the tab-joined titles
                // always form the second line.
                fileHeader.AppendLine(OverwriteStaticText);
                fileHeader.Append(SellerPartNbrHeader +
                                  fieldSeparator +
                                  NewEggItemNbrHeader +
                                  fieldSeparator +
                                  CurrencyHeader +
                                  fieldSeparator +
                                  MsrpHeader +
                                  fieldSeparator +
                                  MapHeader +
                                  fieldSeparator +
                                  CheckoutMapHeader +
                                  fieldSeparator +
                                  SellingPriceHeader +
                                  fieldSeparator +
                                  InventoryHeader +
                                  fieldSeparator +
                                  FulfillmentOptionHeader +
                                  fieldSeparator +
                                  ShippingHeader +
                                  fieldSeparator +
                                  ActivationMarkHeader);
                return fileHeader.ToString();
            }
        }
    }

    /// <summary>
    /// Volume-price layout: after the two identifiers and Volume Activation come three quantity,
    /// price and shipping triples for the 1st to 3rd tiers, 12 columns in all.
    /// </summary>
    static class NeweggBatchVolumePriceFileDefinition {
        public static readonly String SellerPartNbrHeader = "SellerPartNumber";
        public static readonly String NewEggItemNbrHeader = "NE Item #";
        public static readonly String VolumeActivationHeader = "Volume Activation";
        public static readonly String Qty1QtyHeader = "1st Volume Qty";
        public static readonly String Qty1PriceHeader = "1st Volume Price";
        public static readonly String Qty1ShippingHeader = "1st Shipping";
        public static readonly String Qty2QtyHeader = "2nd Volume Qty";
        public static readonly String Qty2PriceHeader = "2nd Volume Price";
        public static readonly String Qty2ShippingHeader = "2nd Shipping";
        public static readonly String Qty3QtyHeader = "3rd Volume Qty";
        public static readonly String Qty3PriceHeader = "3rd Volume Price";
        public static readonly String Qty3ShippingHeader = "3rd Shipping";

        public static String FileHeader {
            get {
                var fieldSeparator = "\t";
                var fileHeader = new StringBuilder();
                // There is no preamble here, so FileHeader is a single unterminated row, and data
                // starts right after the line break the caller adds.
                fileHeader.Append(SellerPartNbrHeader +
                                  fieldSeparator +
                                  NewEggItemNbrHeader +
                                  fieldSeparator +
                                  VolumeActivationHeader +
                                  fieldSeparator +
                                  Qty1QtyHeader +
                                  fieldSeparator +
                                  Qty1PriceHeader +
                                  fieldSeparator +
                                  Qty1ShippingHeader +
                                  fieldSeparator +
                                  Qty2QtyHeader +
                                  fieldSeparator +
                                  Qty2PriceHeader +
                                  fieldSeparator +
                                  Qty2ShippingHeader +
                                  fieldSeparator +
                                  Qty3QtyHeader +
                                  fieldSeparator +
                                  Qty3PriceHeader +
                                  fieldSeparator +
                                  Qty3ShippingHeader);
                return fileHeader.ToString();
            }
        }
    }

    /// <summary>
    /// Inventory-only update layout with five columns: it identifies items by Seller Part # and NE
    /// Item # and gives stock per warehouse location and fulfillment option.
    /// </summary>
    static class NeweggBatchInventoryUpdateFileDefinition {
        public static readonly String VersionStaticText = "Version=2.0";
        public static readonly String SellerPartNbrHeader = "Seller Part #";
        public static readonly String NewEggItemNbrHeader = "NE Item #";
        public static readonly String WarehouseLocationHeader = "Warehouse Location";
        public static readonly String FulfillmentOptionHeader = "Fulfillment Option";
        public static readonly String InventoryHeader = "Inventory";


        public static String FileHeader {
            get {
                var fieldSeparator = "\t";
                var fileHeader = new StringBuilder();
                fileHeader.AppendLine(VersionStaticText);
                // The titles are joined in one expression, and their order here sets the column
                // order the data rows must follow.
                fileHeader.Append(SellerPartNbrHeader + fieldSeparator + NewEggItemNbrHeader + fieldSeparator + WarehouseLocationHeader + fieldSeparator + FulfillmentOptionHeader + fieldSeparator + InventoryHeader);
                return fileHeader.ToString();
            }
        }
    }

    /// <summary>
    /// Price-only update layout with a Version=2.0 preamble and 12 columns; it adds Country Code,
    /// Limit Quantity and Sync to Global to the usual price fields.
    /// </summary>
    static class NeweggBatchPriceUpdateFileDefinition
    {
        public static readonly String VersionStaticText = "Version=2.0";
        public static readonly String SellerPartNbrHeader = "Seller Part #";
        public static readonly String NewEggItemNbrHeader = "NE Item #";
        public static readonly String CountryCodeHeader = "Country Code";
        public static readonly String CurrencyHeader = "Currency";
        public static readonly String MsrpHeader = "MSRP";
        public static readonly String MapHeader = "MAP";
        public static readonly String CheckoutMapHeader = "Checkout MAP";
        public static readonly String SellingPriceHeader = "Selling Price";
        public static readonly String ShippingHeader = "Shipping";
        public static readonly String LimitQuantityHeader = "Limit Quantity";
        public static readonly String ActivationMarkHeader = "Activation Mark";
        public static readonly String SynctoGlobalHeader = "Sync to Global";

        public static String FileHeader {
            get {
                var fieldSeparator = "\t";
                var fileHeader = new StringBuilder();
                fileHeader.AppendLine(VersionStaticText);
                // Country Code sits between NE Item # and Currency, whereas the batch
                // inventory-and-price layout puts Currency directly after the item number.
                fileHeader.Append(SellerPartNbrHeader +
                                  fieldSeparator +
                                  NewEggItemNbrHeader +
                                  fieldSeparator +
                                  CountryCodeHeader +
                                  fieldSeparator +
                                  CurrencyHeader +
                                  fieldSeparator +
                                  MsrpHeader +
                                  fieldSeparator +
                                  MapHeader +
                                  fieldSeparator +
                                  CheckoutMapHeader +
                                  fieldSeparator +
                                  SellingPriceHeader +
                                  fieldSeparator +
                                  ShippingHeader +
                                  fieldSeparator +
                                  LimitQuantityHeader +
                                  fieldSeparator +
                                  ActivationMarkHeader +
                                  fieldSeparator +
                                  SynctoGlobalHeader);
                return fileHeader.ToString();
            }
        }
    }

}
