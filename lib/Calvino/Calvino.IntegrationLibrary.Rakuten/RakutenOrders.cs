/*
 * Holds Rakuten order data in two shapes. One is a flat record per receipt item, with every column
 * kept as a string. The other is a grouped order carrying one receipt's shared fields beside the
 * list of its records.
 */
using System.Collections.Generic;

namespace Calvino.IntegrationLibrary.Rakuten
{
    /// <summary>
    /// A row of a Rakuten order file: one receipt item, with its receipt's buyer and ship-to, as the file gives them.
    /// </summary>
    public class RakutenGetOrderRecord
    {
        /// <summary>
        /// Quantities, prices and fees are strings, so nothing is parsed or validated here. A blank
        /// or non-numeric cell reaches the caller unchanged, and the caller must parse it.
        /// </summary>
        public string MerchantShopperNumber { get; set; }
        public string ReceiptId { get; set; }
        public string ReceiptItemId { get; set; }
        public string ListingId { get; set; }
        public string DateEntered { get; set; }
        public string Sku { get; set; }
        public string ReferenceId { get; set; }
        public string Quantity { get; set; }
        public string QtyShipped { get; set; }
        public string QtyCancelled { get; set; }
        public string Title { get; set; }
        public string Price { get; set; }
        public string ProductRev { get; set; }
        public string ShippingCost { get; set; }
        public string ProductOwed { get; set; }
        public string ShippingOwed { get; set; }
        public string Commission { get; set; }
        public string ShippingFee { get; set; }
        public string PerItemFee { get; set; }
        public string TaxCost { get; set; }
        public string BillToCompany { get; set; }
        public string BillToPhone { get; set; }
        public string BillToFName { get; set; }
        public string BillToLName { get; set; }
        public string Email { get; set; }
        public string ShipToName { get; set; }
        public string ShipCompanyName { get; set; }
        public string ShipToStreet1 { get; set; }
        public string ShipToStreet2 { get; set; }
        public string ShipToCity { get; set; }
        public string ShipToState { get; set; }
        public string ShipToZip { get; set; }
        public string ShippingMethodId { get; set; }
    }

    /// <summary>
    /// A Rakuten receipt: the order-level fields of its rows, and the rows.
    /// </summary>
    public class RakutenGroupedOrder
    {
        /// <summary>
        /// Several properties are named differently from the record columns they resemble, such as
        /// BuyerEmail beside the record's Email and ShipToAddressLine1 beside ShipToStreet1, so
        /// copying by matching names would miss them.
        /// </summary>
        public string MerchantShopperNumber { get; set; }
        public string ReceiptId { get; set; }
        public string DateEntered { get; set; }
        public string BillToCompany { get; set; }
        public string BillToPhone { get; set; }
        public string BillToFirstName { get; set; }
        public string BillToLastName { get; set; }
        public string BuyerEmail { get; set; }
        public string ShipToName { get; set; }
        public string ShipToCompanyName { get; set; }
        public string ShipToAddressLine1 { get; set; }
        public string ShipToAddressLine2 { get; set; }
        public string ShipToCity { get; set; }
        public string ShipToState { get; set; }
        public string ShipToZip { get; set; }
        public string ShippingMethodId { get; set; }
        /// <summary>
        /// Has no initializer, so OrderLines is null until a caller assigns a list; to a reader,
        /// null and an empty list are different states.
        /// </summary>
        public List<RakutenGetOrderRecord> OrderLines { get; set; }
    }
}
