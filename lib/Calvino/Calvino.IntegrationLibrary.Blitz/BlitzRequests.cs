/*
 * Holds the immutable request bodies posted to Blitz, one class for each kind of record. Each
 * object is filled once through its constructor and has only getters. Json.NET serializes these
 * getters by property name, so the property names are the JSON field names that Blitz reads. Ids
 * are Blitz ids held as strings; money is decimal on orders and double elsewhere, and both are
 * written as JSON numbers.
 */
using System;

namespace Calvino.IntegrationLibrary.Blitz
{
    // The records as Blitz takes them (JSON); Id is the record's Blitz id, none when it is new.

    public class BlitzSalesRepRequest
    {
        /// <summary>
        /// Parameters are assigned by position, so swapping two string arguments at a call still
        /// compiles but sends the wrong fields.
        /// </summary>
        public BlitzSalesRepRequest(string id, string firstName, string lastName, string email, string initials, string className)
        {
            Id = id; FirstName = firstName; LastName = lastName; Email = email; Initials = initials; Class = className;
        }

        public string Id { get; }
        public string FirstName { get; }
        public string LastName { get; }
        public string Email { get; }
        public string Initials { get; }
        /// <summary>
        /// Serialized as "Class", the JSON name for the className parameter.
        /// </summary>
        public string Class { get; }
    }

    public class BlitzCustomerRequest
    {
        /// <summary>
        /// A null initialInvoiceDate is written as JSON null.
        /// </summary>
        public BlitzCustomerRequest(string id, string name, DateTime? initialInvoiceDate, string salesRepId, string salesRepInitials)
        {
            Id = id; Name = name; InitialInvoiceDate = initialInvoiceDate; SalesRepId = salesRepId; SalesRepInitials = salesRepInitials;
        }

        public string Id { get; }
        public string Name { get; }
        public DateTime? InitialInvoiceDate { get; }
        public string SalesRepId { get; }
        public string SalesRepInitials { get; }
    }

    public class BlitzOrderRequest
    {
        /// <summary>
        /// The thirty parameters follow the order of the properties below. SubmitOrderRequest
        /// passes them by position, so inserting one here shifts every later argument.
        /// </summary>
        public BlitzOrderRequest(string id, string customerId, string orderNumber, DateTime orderDate, string customerName, string contactName,
            string billToName, string billToContact, string billToAddress1, string billToAddress2, string billToCity, string billToState, string billToZip,
            string shipToName, string shipToContact, string shipToAddress1, string shipToAddress2, string shipToCity, string shipToState, string shipToZip,
            string paymentTerms, string customerPoNumber, decimal subtotal, decimal shipping, decimal tax, decimal discount, decimal total, string status,
            int lineCount, string notes)
        {
            // Each property takes the parameter of the same name, with no check or default, so
            // null arguments pass through as JSON nulls.
            Id = id; CustomerId = customerId; OrderNumber = orderNumber; OrderDate = orderDate; CustomerName = customerName; ContactName = contactName;
            BillToName = billToName; BillToContact = billToContact; BillToAddress1 = billToAddress1; BillToAddress2 = billToAddress2; BillToCity = billToCity;
            BillToState = billToState; BillToZip = billToZip; ShipToName = shipToName; ShipToContact = shipToContact; ShipToAddress1 = shipToAddress1;
            ShipToAddress2 = shipToAddress2; ShipToCity = shipToCity; ShipToState = shipToState; ShipToZip = shipToZip; PaymentTerms = paymentTerms;
            CustomerPoNumber = customerPoNumber; Subtotal = subtotal; Shipping = shipping; Tax = tax; Discount = discount; Total = total; Status = status;
            LineCount = lineCount; Notes = notes;
        }

        public string Id { get; }
        public string CustomerId { get; }
        public string OrderNumber { get; }
        /// <summary>
        /// OrderDate is not nullable, so it is always written as a date.
        /// </summary>
        public DateTime OrderDate { get; }
        public string CustomerName { get; }
        public string ContactName { get; }
        /// <summary>
        /// The bill-to and ship-to blocks are flat fields rather than nested objects, so the JSON
        /// carries BillToName, BillToCity and the rest at its top level.
        /// </summary>
        public string BillToName { get; }
        public string BillToContact { get; }
        public string BillToAddress1 { get; }
        public string BillToAddress2 { get; }
        public string BillToCity { get; }
        public string BillToState { get; }
        public string BillToZip { get; }
        public string ShipToName { get; }
        public string ShipToContact { get; }
        public string ShipToAddress1 { get; }
        public string ShipToAddress2 { get; }
        public string ShipToCity { get; }
        public string ShipToState { get; }
        public string ShipToZip { get; }
        public string PaymentTerms { get; }
        public string CustomerPoNumber { get; }
        /// <summary>
        /// These amounts are decimal, unlike the double amounts of the other requests, so they keep
        /// their exact digits in the JSON.
        /// </summary>
        public decimal Subtotal { get; }
        public decimal Shipping { get; }
        public decimal Tax { get; }
        public decimal Discount { get; }
        public decimal Total { get; }
        public string Status { get; }
        /// <summary>
        /// LineCount is the number of order lines, sent as a whole number.
        /// </summary>
        public int LineCount { get; }
        public string Notes { get; }
    }

    public class BlitzOrderLineRequest
    {
        /// <summary>
        /// The order's id comes first and the line's own Id second, unlike the order of the
        /// purchase-order line request.
        /// </summary>
        public BlitzOrderLineRequest(string orderId, string id, string orderNumber, string lineNumber, string mfgPartNo, string description, double unitPrice, int quantity)
        {
            OrderId = orderId; Id = id; OrderNumber = orderNumber; LineNumber = lineNumber; MfgPartNo = mfgPartNo; Description = description;
            UnitPrice = unitPrice; Quantity = quantity;
        }

        /// <summary>
        /// OrderId links the line to its order in Blitz.
        /// </summary>
        public string OrderId { get; }
        public string Id { get; }
        public string OrderNumber { get; }
        public string LineNumber { get; }
        public string MfgPartNo { get; }
        public string Description { get; }
        /// <summary>
        /// UnitPrice is a double, converted from the database value by SubmitOrderLineRequest.
        /// </summary>
        public double UnitPrice { get; }
        public int Quantity { get; }
    }

    public class BlitzPurchaseOrderRequest
    {
        /// <summary>
        /// orderId ties the purchase order to the sales order's Blitz id, and orderNumber comes
        /// last, after total.
        /// </summary>
        public BlitzPurchaseOrderRequest(string id, string orderId, string supplierName, string purchaseOrderNumber, DateTime purchaseOrderDate, double subtotal,
            double shipping, double tax, double total, string orderNumber)
        {
            Id = id; OrderId = orderId; SupplierName = supplierName; PurchaseOrderNumber = purchaseOrderNumber; PurchaseOrderDate = purchaseOrderDate;
            Subtotal = subtotal; Shipping = shipping; Tax = tax; Total = total; OrderNumber = orderNumber;
        }

        public string Id { get; }
        public string OrderId { get; }
        public string SupplierName { get; }
        public string PurchaseOrderNumber { get; }
        public DateTime PurchaseOrderDate { get; }
        public double Subtotal { get; }
        public double Shipping { get; }
        public double Tax { get; }
        /// <summary>
        /// Total is given rather than derived here; SubmitPurchaseOrderRequest computes it as
        /// subtotal plus shipping plus tax.
        /// </summary>
        public double Total { get; }
        public string OrderNumber { get; }
    }

    public class BlitzPurchaseOrderLineRequest
    {
        /// <summary>
        /// id is the line's own Blitz id and purchaseOrderId is its purchase order's, in that
        /// order.
        /// </summary>
        public BlitzPurchaseOrderLineRequest(string id, string purchaseOrderId, string purchaseOrderNumber, string lineNumber, string mfgPartNo, string sku,
            string description, double unitCost, int quantity)
        {
            Id = id; PurchaseOrderId = purchaseOrderId; PurchaseOrderNumber = purchaseOrderNumber; LineNumber = lineNumber; MfgPartNo = mfgPartNo; Sku = sku;
            Description = description; UnitCost = unitCost; Quantity = quantity;
        }

        public string Id { get; }
        public string PurchaseOrderId { get; }
        public string PurchaseOrderNumber { get; }
        public string LineNumber { get; }
        public string MfgPartNo { get; }
        /// <summary>
        /// Sku is sent beside MfgPartNo, both as strings.
        /// </summary>
        public string Sku { get; }
        public string Description { get; }
        public double UnitCost { get; }
        public int Quantity { get; }
    }

    public class BlitzSupplierBillRequest
    {
        /// <summary>
        /// A bill may carry both an order id and a purchase order id, along with their numbers.
        /// </summary>
        public BlitzSupplierBillRequest(string id, string orderId, string purchaseOrderId, string orderNumber, string purchaseOrderNumber, string supplierName,
            string billNumber, DateTime billDate, double amount)
        {
            Id = id; OrderId = orderId; PurchaseOrderId = purchaseOrderId; OrderNumber = orderNumber; PurchaseOrderNumber = purchaseOrderNumber;
            SupplierName = supplierName; BillNumber = billNumber; BillDate = billDate; Amount = amount;
        }

        public string Id { get; }
        public string OrderId { get; }
        public string PurchaseOrderId { get; }
        public string OrderNumber { get; }
        public string PurchaseOrderNumber { get; }
        public string SupplierName { get; }
        public string BillNumber { get; }
        public DateTime BillDate { get; }
        /// <summary>
        /// Amount is a single total; the bill has no lines here.
        /// </summary>
        public double Amount { get; }
    }

    public class BlitzSupplierCreditRequest
    {
        /// <summary>
        /// A credit carries the Blitz ids of its order and its purchase order, but not their
        /// numbers and no supplier name.
        /// </summary>
        public BlitzSupplierCreditRequest(string id, string orderId, string purchaseOrderId, string creditNumber, DateTime creditDate, double amount)
        {
            Id = id; OrderId = orderId; PurchaseOrderId = purchaseOrderId; CreditNumber = creditNumber; CreditDate = creditDate; Amount = amount;
        }

        public string Id { get; }
        public string OrderId { get; }
        public string PurchaseOrderId { get; }
        public string CreditNumber { get; }
        /// <summary>
        /// CreditDate is not nullable, so it is never written as null.
        /// </summary>
        public DateTime CreditDate { get; }
        public double Amount { get; }
    }

    public class BlitzInvoiceRequest
    {
        /// <summary>
        /// An invoice carries only its own id, its order's Blitz id and its invoice number.
        /// </summary>
        public BlitzInvoiceRequest(string id, string orderId, string invoiceNumber)
        {
            Id = id; OrderId = orderId; InvoiceNumber = invoiceNumber;
        }

        public string Id { get; }
        public string OrderId { get; }
        public string InvoiceNumber { get; }
    }
}
