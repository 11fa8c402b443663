/*
 * Mirrors the web store's orders and customers in the database, and opens fraud review cases for
 * orders. ProcessCart3DOrderChanges maps the store's status id to a name, then creates or
 * refreshes the order row in a single context. On each run it rebuilds the order's lines from
 * scratch and creates the internal order the first time. Customer rows hold the assigned sales
 * rep, which a new order copies when it is first stored. CreateCart3DOrderSignifydCase adds at
 * most one review case per order.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Calvino.IntegrationLibrary.Cart3D;
using VaultDbModel;
using Order = Calvino.IntegrationLibrary.Cart3D.Order.Order;

namespace Calvino.OrderLibrary
{
    /// <summary>
    /// Keeps the web store's orders of the database (Cart3DOrder, Cart3DOrderLine) as the store's API gives them.
    /// </summary>
    public class Cart3DOrderService
    {
        /// <summary>
        /// Stamped as ModifyUser on orders, and on customers.
        /// </summary>
        private readonly int userId;

        public Cart3DOrderService(int userId)
        {
            this.userId = userId;
        }

        public IDictionary<int, string> Cart3DOrderStatuses
        {
            // Maps the store's numeric status ids to the status names stored on the order.
            get { return Cart3dWebServiceClient.OrderStatuses; }
        }

        /// <summary>
        /// Adds the order with its internal order, or brings it up to date: its status, payment, addresses and lines
        /// (each line's manufacturer part number is its listing's). Returns the order's id, or null with the errors.
        /// </summary>
        public int? ProcessCart3DOrderChanges(Order order, List<string> errors)
        {
            string status;
            // An unknown status id stops the run before the database is opened, so nothing about
            // the order is saved.
            if (!Cart3DOrderStatuses.TryGetValue(order.OrderStatusID, out status))
            {
                errors.Add("Order " + order.OrderID + " has the unknown status id " + order.OrderStatusID);
                return null;
            }

            using (var context = new VaultDbContext())
            {
                DateTime now = DateTime.Now;
                // The lines are loaded with the order so that the removal below sees the existing
                // ones.
                Cart3DOrder cart3DOrder = context.Cart3DOrders.Include(o => o.Cart3DOrderLines).FirstOrDefault(o => o.Cart3DOrderId == order.OrderID);
                if (cart3DOrder == null)
                {
                    cart3DOrder = new Cart3DOrder { Cart3DOrderId = order.OrderID, CreateDate = now };
                    context.Cart3DOrders.Add(cart3DOrder);
                    var customer = context.Cart3DCustomers.FirstOrDefault(c => c.CustomerId == order.CustomerID);
                    // The rep is copied only when the order is first stored. A later change to the
                    // customer's rep does not reach orders already saved.
                    cart3DOrder.AssignedUserId = customer == null ? null : customer.AssignedUserId;
                }
                // Only the first shipment and the first transaction are kept. A missing or empty
                // list gives a blank object, so those fields become null instead of throwing.
                var shipment = (order.ShipmentList ?? new List<IntegrationLibrary.Cart3D.Order.Shipment>()).FirstOrDefault() ?? new IntegrationLibrary.Cart3D.Order.Shipment();
                var transaction = (order.TransactionList ?? new List<IntegrationLibrary.Cart3D.Order.Transaction>()).FirstOrDefault() ?? new IntegrationLibrary.Cart3D.Order.Transaction();
                cart3DOrder.CustomerId = order.CustomerID;
                cart3DOrder.InvoiceNo = order.InvoiceNumber;
                cart3DOrder.OrderDate = order.OrderDate;
                cart3DOrder.OrderStatus = status;
                cart3DOrder.OrderAmount = order.OrderAmount;
                cart3DOrder.IpAddress = order.IP;
                // Any non-empty SalesPerson marks the order as a phone order. Otherwise it counts
                // as web.
                cart3DOrder.OrderChannel = string.IsNullOrEmpty(order.SalesPerson) ? "web" : "phone";
                cart3DOrder.PaymentMethod = order.BillingPaymentMethod;
                cart3DOrder.PaymentGateway = transaction.TransactionType;
                cart3DOrder.TransactionId = transaction.TransactionID;
                cart3DOrder.AvsResponseCode = transaction.TransactionAVS;
                cart3DOrder.Cvv2ResponseCode = transaction.TransactionCVV2;
                cart3DOrder.CardName = order.CardName;
                cart3DOrder.CardNumber = order.CardNumber;
                cart3DOrder.CardExpirationMonth = order.CardExpirationMonth;
                cart3DOrder.CardExpirationYear = order.CardExpirationYear;
                cart3DOrder.BillingAddress1 = order.BillingAddress;
                cart3DOrder.BillingAddress2 = order.BillingAddress2;
                cart3DOrder.BillingCity = order.BillingCity;
                cart3DOrder.BillingState = order.BillingState;
                cart3DOrder.BillingZipCode = order.BillingZipCode;
                cart3DOrder.BillingPhoneNumber = order.BillingPhoneNumber;
                cart3DOrder.BillingEmail = order.BillingEmail;
                // Trim removes the space left by a missing name part: a null first name and
                // "Smith" give " Smith", then "Smith". Both missing give "".
                cart3DOrder.ShipToFullName = (shipment.ShipmentFirstName + " " + shipment.ShipmentLastName).Trim();
                cart3DOrder.ShipmentAddress1 = shipment.ShipmentAddress;
                cart3DOrder.ShipmentAddress2 = shipment.ShipmentAddress2;
                cart3DOrder.ShipmentCity = shipment.ShipmentCity;
                cart3DOrder.ShipmentState = shipment.ShipmentState;
                cart3DOrder.ShipmentZipCode = shipment.ShipmentZipCode;
                cart3DOrder.ModifyDate = now;
                cart3DOrder.ModifyUser = userId;

                // Lines are replaced wholesale on every run rather than matched. ToList copies
                // them first, so removal doesn't change the collection being read.
                context.Cart3DOrderLines.RemoveRange(cart3DOrder.Cart3DOrderLines.ToList());
                foreach (var item in order.OrderItemList ?? new List<IntegrationLibrary.Cart3D.Order.OrderItem>())
                {
                    int productListingId;
                    // A numeric ItemID is looked up as a product listing id. For example, "1234"
                    // with listing 1234 takes that listing's MfgPartNo. "ABC-1", or a number with
                    // no listing, keeps the ItemID itself as the part number.
                    var listing = int.TryParse(item.ItemID, out productListingId) ? context.ProductListings.FirstOrDefault(l => l.ProductListingId == productListingId) : null;
                    cart3DOrder.Cart3DOrderLines.Add(new Cart3DOrderLine
                    {
                        ItemId = item.ItemID,
                        MfgPartNo = listing == null ? item.ItemID : listing.MfgPartNo,
                        ItemDescription = item.ItemDescription,
                        ItemQuantity = item.ItemQuantity,
                        ItemUnitPrice = item.ItemUnitPrice,
                        CatalogId = item.CatalogID
                    });
                }

                // The internal order is created only once, keyed by the invoice number as text, so
                // later runs keep the first one.
                if (cart3DOrder.InternalOrderId == null)
                    cart3DOrder.InternalOrderId = InternalOrders.Add(context, order.InvoiceNumber.ToString(), order.OrderDate, userId);
                // One SaveChanges commits the order, its removed and new lines and any new
                // internal order together.
                context.SaveChanges();
                return cart3DOrder.Cart3DOrderId;
            }
        }

        /// <summary>
        /// Adds the store's customer, or gives it the sales rep (user) the company assigned it.
        /// </summary>
        public void ProcessCustomerChanges(int contactId, DateTime runDate, int? internalAccountId, int? buyCalvinoRegistrationCodeId, int? assignedUserId, out string errorMessage)
        {
            // Every path here leaves errorMessage null.
            errorMessage = null;
            using (var context = new VaultDbContext())
            {
                var customer = context.Cart3DCustomers.FirstOrDefault(c => c.CustomerId == contactId);
                if (customer == null)
                    customer = context.Cart3DCustomers.Add(new Cart3DCustomer { CustomerId = contactId });
                // The assignment is overwritten even with null, which clears a previous rep.
                customer.AssignedUserId = assignedUserId;
                customer.ModifyDate = runDate;
                customer.ModifyUser = userId;
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Opens the order's fraud review: a case awaiting its submission to Signifyd, unless the order has one.
        /// </summary>
        public void CreateCart3DOrderSignifydCase(int orderId, int userId, out string errorMessage)
        {
            // The userId parameter hides the field, so the case's ModifyUser is the caller's
            // value.
            errorMessage = null;
            using (var context = new VaultDbContext())
            {
                // A repeated call for the same order adds nothing, which keeps one case per order.
                if (context.Cart3DOrderSignifydCases.Any(c => c.Cart3DOrderId == orderId))
                    return;
                DateTime now = DateTime.Now;
                context.Cart3DOrderSignifydCases.Add(new Cart3DOrderSignifydCase
                {
                    Cart3DOrderId = orderId, InternalStatus = "Awaiting Submission", CreateDate = now, ModifyDate = now, ModifyUser = userId
                });
                // The case is created and modified with the same timestamp and waits as "Awaiting
                // Submission".
                context.SaveChanges();
            }
        }
    }
}
