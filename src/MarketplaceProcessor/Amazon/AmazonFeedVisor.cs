/*
 * Holds the Amazon-side pieces of the marketplace processor. A worker's DoWork stamps a run time
 * and builds a FileExport for a .txt output. Static classes name the columns of the tracking,
 * inventory, price/quantity and automate-pricing files. The definition classes keep their column
 * names in public static string fields. They rebuild tab-delimited header text from those fields
 * on every property read, so a header always reflects the field values at that moment. No header
 * ends with a tab or a line break, so code that writes rows after a header must add the line break
 * itself.
 */
namespace SyteFen.MarketplaceProcessor.Amazon
{
	using System;
	using System.Linq;
	using System.Text;
	using Ionic.Zip;
	using SyteFen.BLL;
	using Calvino.EnterpriseLibrary;

	/// <summary>
	/// Relies on BaseWorker for TaskName, TaskParams, TaskErrors, TaskStatus and AddError, which
	/// DoWork uses without defining them here.
	/// </summary>
	public class AmazonFeedVisor : BaseWorker
	{
		/// <summary>
		/// Captured once at the start of DoWork and passed to FileExport, so the export is tied to
		/// the moment the run began.
		/// </summary>
		private DateTime CurrentTaskRunDate;
		/// <summary>
		/// Created anew on each DoWork call; if the FileExport constructor throws, the assignment
		/// never happens and the field keeps whatever it held before.
		/// </summary>
		private FileExport fileExport;

		public AmazonFeedVisor()
		{
		}

		/// <summary>
		/// Builds the export inside try so any exception becomes a task error rather than escaping;
		/// the finally block then settles the status either way.
		/// </summary>
		public override void DoWork()
		{
			try
			{
				// DateTime.Now is local time, so the value handed to FileExport follows the
				// server's clock and time zone.
				CurrentTaskRunDate = DateTime.Now;
				fileExport = new FileExport(TaskName, CurrentTaskRunDate, false, TaskParams, ".txt");
			}
			catch (Exception ex)
			{
				// Only the exception message is kept, wrapped in HTML markup; nothing is rethrown,
				// so DoWork returns normally and the failure shows only in TaskErrors.
				AddError("An error occurred while DoWork.<br />Error: " + ex.Message);
			}
			finally
			{
				// Determine if the task had errors
				if (!TaskErrors.Any()) {
					// If we didn't Fail, set task status to Completed
					if (TaskStatus == TaskStatusEnum.Unkown) {
						// A status already set elsewhere, such as Failed or Cancelled, is left
						// alone; when errors exist this block does not touch the status at all, so
						// it can remain Unkown.
						TaskStatus  = TaskStatusEnum.Completed;
					}
				}
			}
		}
	}

	/// <summary>
	/// This class define the Amazon tracking file.
	/// </summary>
	public static class AmazonTrackingFileDefinition
    {
        /// <summary>
        /// This class builds no header string, so callers emit these names individually; the fields
        /// are assignable, so changing one changes every later use.
        /// </summary>
        public static string OrderIdHeader = "order-id";
        public static string OrderItemIdHeader = "order-item-id";
        public static string QuantityHeader = "quantity";
        public static string ShipDateHeader = "ship-date";
        public static string CarrierCodeHeader = "carrier-code";
        public static string CarrierNameHeader = "carrier-name";
        public static string TrackingNoHeader = "tracking-number";
        public static string ShipMethodHeader = "ship-method";
    }

	/// <summary>
	/// This class define the Amazon File for Inventory Load.
	/// </summary>
	public static class AmazonInventoryFileDefinition
    {
        /// <summary>
        /// Names up to the quantity tiers are hyphenated and those from pricing_action onward use
        /// underscores; FileHeader emits each exactly as written.
        /// </summary>
        public static string SkuHeader = "sku";
        public static string ProductIdHeader = "product-id";
        public static string ProductIdTypeHeader = "product-id-type";
        public static string PriceHeader = "price";
        public static string MinPriceAllowedHeader = "minimum-seller-allowed-price";
        public static string MaxPriceAllowedHeader = "maximum-seller-allowed-price";
        public static string ItemConditionHeader = "item-condition";
        public static string QuantityHeader = "quantity";
        public static string AddDeleteheader = "add-delete";
        public static string WillShipInternationallyHeader = "will-ship-internationally";
        public static string ExpiditedShippingHeader = "expedited-shipping";
        public static string StandardPlusHeader = "standard-plus";
        public static string ItemNoteHeader = "item-note";
        public static string FulfillmentCenterIdHeader = "fulfillment-center-id";
        public static string ProductTaxCodeHeader = "product-tax-code";
        /// <summary>
        /// LeadtimeToShipHeader carries the handling-time column name.
        /// </summary>
        public static string LeadtimeToShipHeader = "handling-time";
        public static string BusinessPriceHeader = "business-price";
        public static string QuantityPriceTypeHeader = "quantity-price-type";
        /// <summary>
        /// Tier numbers 1 to 5 end each name, and FileHeader emits them as lower-bound/price pairs
        /// in tier order.
        /// </summary>
        public static string Quantity1LowerBoundHeader = "quantity-lower-bound1";
        public static string Quantity1PriceHeader = "quantity-price1";
        public static string Quantity2LowerBoundHeader = "quantity-lower-bound2";
        public static string Quantity2PriceHeader = "quantity-price2";
        public static string Quantity3LowerBoundHeader = "quantity-lower-bound3";
        public static string Quantity3PriceHeader = "quantity-price3";
        public static string Quantity4LowerBoundHeader = "quantity-lower-bound4";
        public static string Quantity4PriceHeader = "quantity-price4";
        public static string Quantity5LowerBoundHeader = "quantity-lower-bound5";
        public static string Quantity5PriceHeader = "quantity-price5";
        public static string PricingActionHeader = "pricing_action";
        public static string MerchantShippingGroupNameHeader = "merchant_shipping_group_name";
        public static string BatteriesRequiredHeader = "batteries_required";
        public static string AreBatteriesIncludedHeader = "are_batteries_included";
        public static string BatteryCellCompositionHeader = "battery_cell_composition";
        public static string BatteryTypeHeader = "battery_type";
        public static string NumberOfBatteriesHeader = "number_of_batteries";
        public static string BatteryWeightHeader = "battery_weight";
        public static string NumberOfLithiumIonCellsHeader = "number_of_lithium_ion_cells";
        public static string NumberOfLithiumMetalCellsHeader = "number_of_lithium_metal_cells";
        public static string LithiumBatteryPackagingnHeader = "lithium_battery_packaging";
        public static string LithiumBatteryEnergyContentHeader = "lithium_battery_energy_content";
        public static string LithiumBatteryWeightHeader = "lithium_battery_weight";
        public static string SupplierDeclaredDgHzRegulation1Header = "supplier_declared_dg_hz_regulation1";
        public static string SupplierDeclaredDgHzRegulation2Header = "supplier_declared_dg_hz_regulation2";
        public static string SupplierDeclaredDgHzRegulation3Header = "supplier_declared_dg_hz_regulation3";
        public static string SupplierDeclaredDgHzRegulation4Header = "supplier_declared_dg_hz_regulation4";
        public static string SupplierDeclaredDgHzRegulation5Header = "supplier_declared_dg_hz_regulation5";
        public static string HazmatUnitedNationsRegulatoryHeader = "hazmat_united_nations_regulatory_id";
        public static string SafetyDataSheetUrlHeader = "safety_data_sheet_url";
        public static string ItemWeightHeader = "item_weight";
        public static string ItemVolumeHeader = "item_volume";
        public static string FlashPointHeader = "flash_point";
        public static string GhsClassificationClass1Header = "ghs_classification_class1";
        public static string GhsClassificationClass2Header = "ghs_classification_class2";
        public static string GhsClassificationClass3Header = "ghs_classification_class3";
        public static string ItemWeightUnitOfMeasureHeader = "item_weight_unit_of_measure";
        public static string ItemVolumeUnitOfMeasureHeader = "item_volume_unit_of_measure";
        public static string LithiumBatteryEnergyContentUnitOfMeasureHeader = "lithium_battery_energy_content_unit_of_measure";
        public static string LithiumBatteryWeightUnitOfMeasureHeader = "lithium_battery_weight_unit_of_measure";
        public static string BatteryWeightUnitOfMeasureHeader = "battery_weight_unit_of_measure";
        public static string CaliforniaProp65ComplianceTypeHeader = "california_proposition_65_compliance_type";
        public static string CaliforniaProp65ChemicalNames1Header= "california_proposition_65_chemical_names1";
        public static string CaliforniaProp65ChemicalNames2Header= "california_proposition_65_chemical_names2";
        public static string CaliforniaProp65ChemicalNames3Header= "california_proposition_65_chemical_names3";
        public static string CaliforniaProp65ChemicalNames4Header= "california_proposition_65_chemical_names4";
        public static string CaliforniaProp65ChemicalNames5Header = "california_proposition_65_chemical_names5";

        /// <summary>
        /// Builds the 65-column inventory header by joining the fields with tabs. The column order
        /// comes from the appends below, not from the field declarations, and each unit-of-measure
        /// column sits right after the value it describes. For example, battery_weight is followed
        /// by battery_weight_unit_of_measure, and item_weight by item_weight_unit_of_measure. The
        /// result starts "sku\tproduct-id\tproduct-id-type\t..." and ends with the last
        /// chemical-names column.
        /// </summary>
        public static string FileHeader
        {
            get
            {
                // Data rows written under this header must use the same tab separator and the same
                // column order for their values to line up.
                string del = "\t"; //TAB column delimiter
                StringBuilder fileHeaderBuilder = new StringBuilder();

                fileHeaderBuilder.Append(SkuHeader + del);
                fileHeaderBuilder.Append(ProductIdHeader + del);
                fileHeaderBuilder.Append(ProductIdTypeHeader + del);
                fileHeaderBuilder.Append(PriceHeader + del);
                fileHeaderBuilder.Append(MinPriceAllowedHeader + del);
                fileHeaderBuilder.Append(MaxPriceAllowedHeader + del);
                fileHeaderBuilder.Append(ItemConditionHeader + del);
                fileHeaderBuilder.Append(QuantityHeader + del);
                fileHeaderBuilder.Append(AddDeleteheader + del);
                fileHeaderBuilder.Append(WillShipInternationallyHeader + del);
                fileHeaderBuilder.Append(ExpiditedShippingHeader + del);
                fileHeaderBuilder.Append(StandardPlusHeader + del);
                fileHeaderBuilder.Append(ItemNoteHeader + del);
			    fileHeaderBuilder.Append(FulfillmentCenterIdHeader + del);
                fileHeaderBuilder.Append(ProductTaxCodeHeader + del);
                fileHeaderBuilder.Append(LeadtimeToShipHeader + del);
                fileHeaderBuilder.Append(BusinessPriceHeader + del);
                fileHeaderBuilder.Append(QuantityPriceTypeHeader + del);
                fileHeaderBuilder.Append(Quantity1LowerBoundHeader + del);
                fileHeaderBuilder.Append(Quantity1PriceHeader + del);
                fileHeaderBuilder.Append(Quantity2LowerBoundHeader + del);
                fileHeaderBuilder.Append(Quantity2PriceHeader + del);
                fileHeaderBuilder.Append(Quantity3LowerBoundHeader + del);
                fileHeaderBuilder.Append(Quantity3PriceHeader + del);
                fileHeaderBuilder.Append(Quantity4LowerBoundHeader + del);
                fileHeaderBuilder.Append(Quantity4PriceHeader + del);
                fileHeaderBuilder.Append(Quantity5LowerBoundHeader + del);
                fileHeaderBuilder.Append(Quantity5PriceHeader + del);
                fileHeaderBuilder.Append(PricingActionHeader + del);
                fileHeaderBuilder.Append(MerchantShippingGroupNameHeader + del);
                fileHeaderBuilder.Append(BatteriesRequiredHeader + del);
                fileHeaderBuilder.Append(AreBatteriesIncludedHeader + del);
                fileHeaderBuilder.Append(BatteryCellCompositionHeader + del);
                fileHeaderBuilder.Append(BatteryTypeHeader + del);
                fileHeaderBuilder.Append(NumberOfBatteriesHeader + del);
                fileHeaderBuilder.Append(BatteryWeightHeader + del);
                // Placed here rather than in declaration order so the unit column directly follows
                // battery_weight.
                fileHeaderBuilder.Append(BatteryWeightUnitOfMeasureHeader + del);
                fileHeaderBuilder.Append(NumberOfLithiumIonCellsHeader + del);
                fileHeaderBuilder.Append(NumberOfLithiumMetalCellsHeader + del);
                fileHeaderBuilder.Append(LithiumBatteryPackagingnHeader + del);
                fileHeaderBuilder.Append(LithiumBatteryEnergyContentHeader + del);
                fileHeaderBuilder.Append(LithiumBatteryEnergyContentUnitOfMeasureHeader + del);
                fileHeaderBuilder.Append(LithiumBatteryWeightHeader + del);
                fileHeaderBuilder.Append(LithiumBatteryWeightUnitOfMeasureHeader + del);
                fileHeaderBuilder.Append(SupplierDeclaredDgHzRegulation1Header + del);
                fileHeaderBuilder.Append(SupplierDeclaredDgHzRegulation2Header + del);
                fileHeaderBuilder.Append(SupplierDeclaredDgHzRegulation3Header + del);
                fileHeaderBuilder.Append(SupplierDeclaredDgHzRegulation4Header + del);
                fileHeaderBuilder.Append(SupplierDeclaredDgHzRegulation5Header + del);
                fileHeaderBuilder.Append(HazmatUnitedNationsRegulatoryHeader + del);
                fileHeaderBuilder.Append(SafetyDataSheetUrlHeader + del);
                fileHeaderBuilder.Append(ItemWeightHeader + del);
                fileHeaderBuilder.Append(ItemWeightUnitOfMeasureHeader + del);
                fileHeaderBuilder.Append(ItemVolumeHeader + del);
                fileHeaderBuilder.Append(ItemVolumeUnitOfMeasureHeader + del);
                fileHeaderBuilder.Append(FlashPointHeader + del);
                fileHeaderBuilder.Append(GhsClassificationClass1Header + del);
                fileHeaderBuilder.Append(GhsClassificationClass2Header + del);
                fileHeaderBuilder.Append(GhsClassificationClass3Header + del);
                fileHeaderBuilder.Append(CaliforniaProp65ComplianceTypeHeader + del);
                fileHeaderBuilder.Append(CaliforniaProp65ChemicalNames1Header + del);
                fileHeaderBuilder.Append(CaliforniaProp65ChemicalNames2Header + del);
                fileHeaderBuilder.Append(CaliforniaProp65ChemicalNames3Header + del);
                fileHeaderBuilder.Append(CaliforniaProp65ChemicalNames4Header + del);
                // No delimiter after the final column; appending one would add an empty 66th
                // column.
                fileHeaderBuilder.Append(CaliforniaProp65ChemicalNames5Header);

                return fileHeaderBuilder.ToString();
            }
        }
    }

	/// <summary>
	/// This class define the Amazon File for Price/Quantity Load.
	/// </summary>
	public static class AmazonPriceQtyFileDefinition
	{
		/// <summary>
		/// Shares several names with the inventory definition but spells the pricing column
		/// pricing-action, while the inventory class uses pricing_action.
		/// </summary>
		public static string Sku = "sku";
		public static string Price = "price";
		public static string MinPrice = "minimum-seller-allowed-price";
		public static string MaxPrice = "maximum-seller-allowed-price";
		public static string Quantity = "quantity";
		public static string HandlingTime = "handling-time";
		public static string BusinessPrice = "business-price";
		public static string QuantityPriceType = "quantity-price-type";
		public static string QuantityLowerBound1 = "quantity-lower-bound1";
		public static string QuantityPrice1 = "quantity-price1";
		public static string QuantityLowerBound2 = "quantity-lower-bound2";
		public static string QuantityPrice2 = "quantity-price2";
		public static string QuantityLowerBound3 = "quantity-lower-bound3";
		public static string QuantityPrice3 = "quantity-price3";
		public static string QuantityLowerBound4 = "quantity-lower-bound4";
		public static string QuantityPrice4 = "quantity-price4";
		public static string QuantityLowerBound5 = "quantity-lower-bound5";
		public static string QuantityPrice5 = "quantity-price5";
		/// <summary>
		/// In the headers below, FulfillmentChannel appears only in RenewedFileHeader and
		/// PricingAction only in FileHeader.
		/// </summary>
		public static string FulfillmentChannel = "fulfillment-channel";
		public static string PricingAction = "pricing-action";

		/// <summary>
		/// Produces 19 tab-separated columns. The first seven run from sku to business-price,
		/// followed by quantity-price-type, the five lower-bound/price pairs, and pricing-action
		/// last.
		/// </summary>
		public static string FileHeader
		{
			get
			{
				string del = "\t"; //TAB column delimiter
				
				StringBuilder fileHeaderBuilder = new StringBuilder();

				// A single concatenation feeds the builder, so reordering the terms here reorders
				// the file's columns.
				fileHeaderBuilder.Append(Sku + del +
					Price + del +
					MinPrice + del +
					MaxPrice + del +
					Quantity + del +
					HandlingTime + del +
					BusinessPrice + del +
					QuantityPriceType + del +
					QuantityLowerBound1 + del +
					QuantityPrice1 + del +
					QuantityLowerBound2 + del +
					QuantityPrice2 + del +
					QuantityLowerBound3 + del +
					QuantityPrice3 + del +
					QuantityLowerBound4 + del +
					QuantityPrice4 + del +
					QuantityLowerBound5 + del +
					QuantityPrice5 + del +
					PricingAction);

				return fileHeaderBuilder.ToString();
			}
		}

		// Used only for the Amazon Renewed marketplace.
		public static string RenewedFileHeader
		{
			// Keeps the same first seven columns as FileHeader but ends with fulfillment-channel
			// in place of the tier and pricing columns, giving 8 columns.
			get
			{
				string del = "\t"; //TAB column delimiter
				
				StringBuilder fileHeaderBuilder = new StringBuilder();

				fileHeaderBuilder.Append(Sku + del +
					Price + del +
					MinPrice + del +
					MaxPrice + del +
					Quantity + del +
					HandlingTime + del +
					BusinessPrice + del +
					FulfillmentChannel);

				return fileHeaderBuilder.ToString();
			}
		}
		
		// Used only for the Quantity Update Process.
		public static string QtyUpdateOnlyFileHeader
		{
			// Yields exactly "sku\tquantity", so rows under this header carry just a SKU and a
			// quantity.
			get
			{
				string del = "\t"; //TAB column delimiter

				StringBuilder fileHeaderBuilder = new StringBuilder();

				fileHeaderBuilder.Append(Sku + del +
					Quantity);

				return fileHeaderBuilder.ToString();
			}
		}
	}

	/// <summary>
	/// This class define the Amazon Automate Pricing File for Repricing.
	/// </summary>
	public static class AmazonAutomatePricingFileDefinition
    {
		/// <summary>
		/// GeneralHeader1 and GeneralHeader2 form the first row. The notice text says the top three
		/// rows are reserved, so all three rows built by FileHeader must come before any data.
		/// </summary>
		public static string GeneralHeader1 = "AutomatePricing-1.0";
        public static string GeneralHeader2 = "The top 3 rows are for Amazon.com use only, Do not modify or delete the top 3 rows";
        /// <summary>
        /// Display names for the second row; the lowercase hyphenated fields below name the same
        /// seven columns in the same order for the third row.
        /// </summary>
        public static string SkuHeader = "SKU";
        public static string MinPriceHeader = "Minimum Seller Allowed Price";
        public static string MaxPriceHeader = "Maximum Seller Allowed Price";
        public static string CountryCodeHeader = "Country Code";
        public static string CurrencyCodeHeader = "Currency Code";
        public static string RuleNameHeader = "Rule Name";
        public static string RuleActionHeader = "Rule Action";

        public static string Sku = "sku";
        public static string MinPrice = "minimum-seller-allowed-price";
        public static string MaxPrice = "maximum-seller-allowed-price";
        public static string CountryCode = "country-code";
        public static string CurrencyCode = "currency-code";
        public static string RuleName = "rule-name";
        public static string RuleAction = "rule-action";

        /// <summary>
        /// Returns three lines joined with Environment.NewLine, which is CRLF on Windows and LF
        /// elsewhere: a two-cell banner row, the seven display names, then the seven machine names.
        /// No line break follows the third line, so one must be added before the first data row.
        /// </summary>
        public static string FileHeader
        {
            get
            {
                string del = "\t"; //TAB column delimiter

                StringBuilder fileHeaderBuilder = new StringBuilder();

                // The banner row has two cells while the next two rows have seven each.
                fileHeaderBuilder.Append(GeneralHeader1 + del + GeneralHeader2);
                fileHeaderBuilder.Append(Environment.NewLine);
                fileHeaderBuilder.Append(SkuHeader + del +
                    MinPriceHeader + del +
                    MaxPriceHeader + del +
                    CountryCodeHeader + del +
                    CurrencyCodeHeader + del +
                    RuleNameHeader + del +
                    RuleActionHeader);
                fileHeaderBuilder.Append(Environment.NewLine);
                fileHeaderBuilder.Append(Sku + del +
                    MinPrice + del +
                    MaxPrice + del +
                    CountryCode + del +
                    CurrencyCode + del +
                    RuleName + del +
                    RuleAction);

                return fileHeaderBuilder.ToString();
            }
        }
    }
}
