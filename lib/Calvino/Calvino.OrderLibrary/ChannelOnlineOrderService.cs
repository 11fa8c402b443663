/*
 * Upserts ChannelOnline salespersons, documents, customers and purchase orders into Vault tables
 * with MySQL INSERT … ON DUPLICATE KEY UPDATE statements. Every public method hands its SQL to
 * Execute, which adds the @userId parameter, runs the batch in a fresh context and returns the
 * number selected by the batch's final SELECT. Any exception is turned into a message in a new
 * errors list and a null result, so callers test for null or 0 instead of catching. The sales
 * channel given to the constructor is stamped only on newly inserted documents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calvino.IntegrationLibrary.ChannelOnlineMarketplace.ExportCustomersResponse;
using Calvino.IntegrationLibrary.ChannelOnlineMarketplace.ExportDocumentResponseV6_3;
using Calvino.IntegrationLibrary.ChannelOnlineMarketplace.ExportPosResponse;
using Calvino.IntegrationLibrary.ChannelOnlineMarketplace.ListSalespersonsResponse;
using MySql.Data.MySqlClient;
using VaultDbModel;

namespace Calvino.OrderLibrary
{
    /// <summary>
    /// Keeps ChannelOnline's (CNET's) salespersons, customers, quotes, orders and purchase orders in Vault: each
    /// change is added or replaces what Vault has of it.
    /// </summary>
    public class ChannelOnlineOrderService
    {
        /// <summary>
        /// May be null, in which case documents are inserted with a NULL SalesChannelId.
        /// </summary>
        private readonly SalesChannel salesChannel;
        private readonly int userId;

        public ChannelOnlineOrderService(SalesChannel salesChannel, int userId)
        {
            this.salesChannel = salesChannel;
            this.userId = userId;
        }

        public bool ProcessChannelOnlineSalesperson(COSalesPerson salesperson, out List<string> errors)
        {
            // The trailing SELECT echoes the id only so that Execute returns non-null on success;
            // the result is false only when the SQL threw.
            return Execute("INSERT INTO CnetSalesperson (CnetSalespersonId, Description, Email, ModifyDate, ModifyUser) VALUES (@id, @description, @email, NOW(), @userId) " +
                "ON DUPLICATE KEY UPDATE Description = VALUES(Description), Email = VALUES(Email), ModifyDate = VALUES(ModifyDate), ModifyUser = VALUES(ModifyUser); SELECT CAST(@id AS SIGNED)",
                out errors, new MySqlParameter("@id", salesperson.id), new MySqlParameter("@description", salesperson.description), new MySqlParameter("@email", salesperson.email)) != null;
        }

        /// <summary>
        /// The document's id, or null with the errors.
        /// </summary>
        public int? ProcessChannelOnlineDocumentChanges(CODocument document, out List<string> errors)
        {
            // SalesChannelId is absent from the update list, so an existing document keeps the
            // channel it was first inserted with.
            return Execute("INSERT INTO CnetDocument (CnetDocumentId, DocumentNumber, DocumentType, CustomerNo, CnetSalespersonId, SalesChannelId, Total, Invoiced, Deleted, DocumentModifyDate, ModifyDate, ModifyUser) " +
                "VALUES (@id, @number, @type, @customerNo, @salespersonId, @salesChannelId, @total, @invoiced, @deleted, @modifyDate, NOW(), @userId) ON DUPLICATE KEY UPDATE DocumentNumber = VALUES(DocumentNumber), " +
                "DocumentType = VALUES(DocumentType), CustomerNo = VALUES(CustomerNo), CnetSalespersonId = VALUES(CnetSalespersonId), Total = VALUES(Total), Invoiced = VALUES(Invoiced), " +
                "Deleted = VALUES(Deleted), DocumentModifyDate = VALUES(DocumentModifyDate), ModifyDate = VALUES(ModifyDate), ModifyUser = VALUES(ModifyUser); SELECT CAST(@id AS SIGNED)",
                out errors, new MySqlParameter("@id", document.documentId), new MySqlParameter("@number", document.documentNumber), new MySqlParameter("@type", document.documentType),
                new MySqlParameter("@customerNo", document.customerNumber), new MySqlParameter("@salespersonId", document.salespersonId),
                new MySqlParameter("@salesChannelId", salesChannel == null ? (object)DBNull.Value : salesChannel.SalesChannelId), new MySqlParameter("@total", document.total),
                new MySqlParameter("@invoiced", document.invoiced), new MySqlParameter("@deleted", document.deleted), new MySqlParameter("@modifyDate", document.modifyDate));
        }

        /// <summary>
        /// The customer's CNET account id, or null with the errors.
        /// </summary>
        public int? ProcessChannelOnlineCustomerChanges(COCustomerDetail customer, out List<string> errors)
        {
            // CreateDate and CreateUser are written only on insert; the account id is read back by
            // customer number, so it is returned whether the row was new or updated.
            return Execute("INSERT INTO CnetAccount (CustomerNo, CompanyName, FirstName, LastName, CreateDate, CreateUser) VALUES (@customerNo, @company, @firstName, @lastName, NOW(), @userId) " +
                "ON DUPLICATE KEY UPDATE CompanyName = VALUES(CompanyName), FirstName = VALUES(FirstName), LastName = VALUES(LastName); " +
                "SELECT CAST(CnetAccountId AS SIGNED) FROM CnetAccount WHERE CustomerNo = @customerNo",
                out errors, new MySqlParameter("@customerNo", customer.customerNumber), new MySqlParameter("@company", customer.companyName),
                new MySqlParameter("@firstName", customer.firstName), new MySqlParameter("@lastName", customer.lastName));
        }

        /// <summary>
        /// Saves the purchase order of a document Vault has; false, with the error, for another document's.
        /// </summary>
        public bool ProcessChannelOnlinePurchaseOrderChanges(COPurchaseOrder purchaseOrder, out List<string> errors)
        {
            // Selecting from CnetDocument makes the insert add nothing when the document is
            // unknown; the final COUNT then reports whether a purchase order with this id exists.
            int? saved = Execute("INSERT INTO CnetPurchaseOrder (CnetPurchaseOrderId, CnetDocumentId, PurchaseOrderNo, TrackingNo) SELECT @id, CnetDocumentId, @number, @trackingNo " +
                "FROM CnetDocument WHERE CnetDocumentId = @documentId ON DUPLICATE KEY UPDATE CnetDocumentId = VALUES(CnetDocumentId), PurchaseOrderNo = VALUES(PurchaseOrderNo), " +
                "TrackingNo = VALUES(TrackingNo); SELECT COUNT(*) FROM CnetPurchaseOrder WHERE CnetPurchaseOrderId = @id",
                out errors, new MySqlParameter("@id", purchaseOrder.purchaseOrderId), new MySqlParameter("@number", purchaseOrder.purchaseOrderNumber),
                new MySqlParameter("@trackingNo", purchaseOrder.trackingNumber), new MySqlParameter("@documentId", purchaseOrder.documentId));
            // A null from Execute fails both this test and the one below, so the method returns
            // false with the exception message already in errors.
            if (saved == 0)
                errors.Add("Purchase order " + purchaseOrder.purchaseOrderNumber + " is of document " + purchaseOrder.documentId + ", which is not known.");
            return saved > 0;
        }

        // runs the SQL (the user is @userId); the number its last statement selects, or null with the error
        private int? Execute(string sql, out List<string> errors, params MySqlParameter[] parameters)
        {
            // A new list on every call, so callers never see messages from an earlier call.
            errors = new List<string>();
            // Typed as object because SqlQuery takes its parameters as object[]; @userId is added
            // to every statement.
            var all = new List<object>(parameters) { new MySqlParameter("@userId", userId) };
            try
            {
                using (var context = new VaultDbContext())
                {
                    // The first result set comes from the last SELECT, since the INSERT yields
                    // none; no rows gives 0, and a value beyond the int range throws and is
                    // reported like any SQL error.
                    return Convert.ToInt32(context.Database.SqlQuery<long>(sql, all.ToArray()).FirstOrDefault());
                }
            }
            catch (Exception ex)
            {
                // The innermost exception's message, which is usually the MySQL error rather than
                // the Entity Framework wrapper.
                errors.Add(ex.GetBaseException().Message);
                return null;
            }
        }
    }
}
