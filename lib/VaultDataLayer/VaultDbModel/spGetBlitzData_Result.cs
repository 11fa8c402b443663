/*
 * Result shapes for sending finance records to Blitz. There is an update worklist and an
 * order-insert worklist, then one record type per kind of data: sales reps, customers, orders and
 * lines, purchase orders and lines, invoices, supplier and carrier bills, and supplier credits.
 * Calvino ids are int while Blitz ids are strings, so the two never mix in one field.
 */
using System;

namespace VaultDbModel
{
    // The records FinanceRepository gives BlitzDataUpdates to send to Blitz: each with its Vault id (Calvino...Id) and the
    // Blitz ids (Blitz...Id) that BlitzIntegration holds of it and of the records it belongs to (null when not sent yet).

    public class spGetBlitzDataUpdates_Result
    {
        /// <summary>
        /// BlitzIntegrationId is nullable, so a DataId can come with no integration row.
        /// </summary>
        public int DataId { get; set; }
        public int? BlitzIntegrationId { get; set; }
    }

    public class spGetBlitzOrderInserts_Result
    {
        /// <summary>
        /// Carries QuickBooks customer and sales rep details beside the Blitz integration ids, and
        /// any of these ids may be null.
        /// </summary>
        public int CnetDocumentId { get; set; }
        public string DocumentNumber { get; set; }
        public string DocumentCompanyName { get; set; }
        public int? QuickBooksCustomerId { get; set; }
        public string QuickBooksCustomerName { get; set; }
        public int? QuickBooksSalesRepId { get; set; }
        public string QuickBooksSalesRepFullName { get; set; }
        /// <summary>
        /// Three states: active, inactive, or null when no user is matched.
        /// </summary>
        public bool? SalesRepUserActive { get; set; }
        public int? BlitzCustomerIntegrationId { get; set; }
        public int? BlitzSalesRepIntegrationId { get; set; }
    }

    public class spGetBlitzSalesRepData_Result
    {
        public int CalvinoSalesRepId { get; set; }
        public string BlitzSalesRepId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmailAddress { get; set; }
        public string Initials { get; set; }
        public string Class { get; set; }
    }

    public class spGetBlitzCustomerData_Result
    {
        public int CalvinoCustomerId { get; set; }
        public string BlitzCustomerId { get; set; }
        public string CustomerName { get; set; }
        public DateTime? InitialInvoiceDate { get; set; }
        public string BlitzSalesRepId { get; set; }
        public string SalesRepInitials { get; set; }
    }

    public class spGetBlitzOrderData_Result
    {
        public int CalvinoOrderId { get; set; }
        public string BlitzOrderId { get; set; }
        public string BlitzCustomerId { get; set; }
        public string OrderNumber { get; set; }
        public DateTime OrderDate { get; set; }
        public string CustomerName { get; set; }
        public string ContactName { get; set; }
        public decimal Total { get; set; }
        /// <summary>
        /// LineCount is a long, not an int.
        /// </summary>
        public long LineCount { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Deleted comes with the record, so a deleted order can arrive as a row with the flag set
        /// rather than being left out.
        /// </summary>
        public bool Deleted { get; set; }
    }

    public class spGetBlitzOrderLineData_Result
    {
        public int CalvinoOrderLineId { get; set; }
        public string BlitzOrderLineId { get; set; }
        public string BlitzOrderId { get; set; }
        public string OrderNumber { get; set; }
        /// <summary>
        /// LineNumber is a string here, as on the purchase order lines.
        /// </summary>
        public string LineNumber { get; set; }
        public string MfgPartNo { get; set; }
        public string Description { get; set; }
        public decimal UnitPrice { get; set; }
        public int Quantity { get; set; }
        public string Status { get; set; }
    }

    public class spGetBlitzPurchaseOrderData_Result
    {
        public int CalvinoPurchaseOrderId { get; set; }
        public string BlitzPurchaseOrderId { get; set; }
        public string BlitzOrderId { get; set; }
        public string SupplierName { get; set; }
        public string PurchaseOrderNumber { get; set; }
        public DateTime PurchaseOrderDate { get; set; }
        /// <summary>
        /// Subtotal, Shipping and Tax are separate fields, and no total is stored.
        /// </summary>
        public decimal Subtotal { get; set; }
        public decimal Shipping { get; set; }
        public decimal Tax { get; set; }
        public string OrderNumber { get; set; }
        public string Status { get; set; }
        public bool Deleted { get; set; }
    }

    public class spGetBlitzPurchaseOrderLineData_Result
    {
        public int CalvinoPurchaseOrderLineId { get; set; }
        public string BlitzPurchaseOrderLineId { get; set; }
        public string BlitzPurchaseOrderId { get; set; }
        public string PurchaseOrderNumber { get; set; }
        public string LineNumber { get; set; }
        public string MfgPartNo { get; set; }
        public string Sku { get; set; }
        public string Description { get; set; }
        public decimal UnitCost { get; set; }
        public int Quantity { get; set; }
    }

    public class spGetBlitzInvoiceData_Result
    {
        public int CalvinoInvoiceId { get; set; }
        public string BlitzInvoiceId { get; set; }
        public string BlitzOrderId { get; set; }
        public string InvoiceNumber { get; set; }
    }

    // a vendor's invoice or a carrier's charge for a purchase order
    public class spGetBlitzSupplierBillData_Result
    {
        public int CalvinoSupplierBillId { get; set; }
        public string BlitzSupplierBillId { get; set; }
        public string BlitzOrderId { get; set; }
        public string BlitzPurchaseOrderId { get; set; }
        public string OrderNumber { get; set; }
        public string PurchaseOrderNumber { get; set; }
        public string SupplierName { get; set; }
        public string BillNumber { get; set; }
        public DateTime BillDate { get; set; }
        public decimal Amount { get; set; }
    }

    public class spGetBlitzCarrierBillData_Result : spGetBlitzSupplierBillData_Result
    {
        /// <summary>
        /// Read-only aliases over the base ids. A row with CalvinoSupplierBillId 42 and
        /// BlitzSupplierBillId "abc" reports CalvinoCarrierBillId 42 and BlitzCarrierBillId "abc".
        /// With no setters here, both values are filled through the base properties.
        /// </summary>
        public int CalvinoCarrierBillId { get { return CalvinoSupplierBillId; } }
        public string BlitzCarrierBillId { get { return BlitzSupplierBillId; } }
    }

    public class spGetBlitzSupplierCreditData_Result
    {
        /// <summary>
        /// Unlike the bill shapes, a credit carries no OrderNumber, PurchaseOrderNumber or
        /// SupplierName, only the Blitz order and purchase order ids.
        /// </summary>
        public int CalvinoSupplierCreditId { get; set; }
        public string BlitzSupplierCreditId { get; set; }
        public string BlitzOrderId { get; set; }
        public string BlitzPurchaseOrderId { get; set; }
        public string CreditNumber { get; set; }
        public DateTime CreditDate { get; set; }
        public decimal Amount { get; set; }
    }
}
