using System;
using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    /// <summary>
    /// The Zendesk tickets: staged as Zendesk gives them, merged into Ticket, and the updates queued for Zendesk.
    /// </summary>
    public class TicketRepository : RepositoryBase
    {
        #region Staging

        public void TruncateZendeskStagingTables()
        {
            Context.Database.ExecuteSqlCommand("DELETE FROM StagingZendeskTicket; DELETE FROM StagingZendeskTicketCustomField");
        }

        public void InsertStagingZendeskTicket(string url, long id, DateTime createdAt, DateTime updatedAt, string subject, string description, string priority,
            string status, long? assigneeId, long requesterId, long groupId, string tags, string customFields, string fromAddress, string fromName)
        {
            Context.Database.ExecuteSqlCommand(
                "INSERT INTO StagingZendeskTicket (Url, ZendeskTicketId, CreatedAt, UpdatedAt, Subject, Description, Priority, Status, AssigneeId, RequesterId, GroupId, " +
                "Tags, CustomFields, FromAddress, FromName) VALUES (@url, @id, @created, @updated, @subject, @description, @priority, @status, @assignee, @requester, " +
                "@group, @tags, @fields, @address, @name)", new MySqlParameter("@url", url), new MySqlParameter("@id", id), new MySqlParameter("@created", createdAt),
                new MySqlParameter("@updated", updatedAt), new MySqlParameter("@subject", subject), new MySqlParameter("@description", description),
                new MySqlParameter("@priority", priority), new MySqlParameter("@status", status), new MySqlParameter("@assignee", (object)assigneeId ?? DBNull.Value),
                new MySqlParameter("@requester", requesterId), new MySqlParameter("@group", groupId), new MySqlParameter("@tags", tags),
                new MySqlParameter("@fields", customFields), new MySqlParameter("@address", fromAddress), new MySqlParameter("@name", fromName));
        }

        public void InsertStagingZendeskTicketCustomField(long zendeskTicketId, long zendeskTicketFieldId, string value)
        {
            Context.Database.ExecuteSqlCommand("INSERT INTO StagingZendeskTicketCustomField (ZendeskTicketId, ZendeskTicketFieldId, Value) VALUES (@id, @fieldId, @value)",
                new MySqlParameter("@id", zendeskTicketId), new MySqlParameter("@fieldId", zendeskTicketFieldId), new MySqlParameter("@value", value));
        }

        #endregion

        #region Ticket field updates

        /// <summary>
        /// Merges the staged tickets into Ticket, and links a ticket to the order whose marketplace order id its subject or
        /// description names.
        /// </summary>
        public void PerformZendeskTicketUpdates(DateTime runDate)
        {
            Context.Database.ExecuteSqlCommand(
                "UPDATE Ticket t JOIN StagingZendeskTicket s ON s.ZendeskTicketId = t.ZendeskTicketId SET t.Subject = IFNULL(s.Subject, ''), t.Status = s.Status, " +
                "t.AssigneeId = s.AssigneeId, t.ZendeskUpdateDate = s.UpdatedAt, t.ModifyDate = @date; " +
                "INSERT INTO Ticket (Subject, Description, ZendeskCreateDate, ZendeskTicketId, ZendeskTicketUrl, Status, AssigneeId, RequesterId, FromAddress, ZendeskUpdateDate, ModifyDate) " +
                "SELECT IFNULL(s.Subject, ''), IFNULL(s.Description, ''), s.CreatedAt, s.ZendeskTicketId, s.Url, s.Status, s.AssigneeId, s.RequesterId, s.FromAddress, s.UpdatedAt, @date " +
                "FROM StagingZendeskTicket s WHERE NOT EXISTS (SELECT 1 FROM Ticket t WHERE t.ZendeskTicketId = s.ZendeskTicketId); " +
                "UPDATE Ticket t JOIN StagingZendeskTicket s ON s.ZendeskTicketId = t.ZendeskTicketId " +
                "JOIN `Order` o ON t.Subject LIKE CONCAT('%', o.MarketplaceOrderId, '%') OR t.Description LIKE CONCAT('%', o.MarketplaceOrderId, '%') " +
                "SET t.InternalOrderId = o.OrderId, t.MarketplaceOrderId = o.MarketplaceOrderId, t.SalesChannelId = o.SalesChannelId WHERE t.InternalOrderId IS NULL",
                new MySqlParameter("@date", runDate));
        }

        /// <summary>
        /// Queues the internal order id of the staged tickets linked to an order, where Zendesk's field holds another.
        /// </summary>
        public void ProcessTicketFieldUpdates(DateTime runDate)
        {
            QueueTicketFieldUpdates("vault internal order id", "CAST(t.InternalOrderId AS CHAR)", "", "NOT (c.Value <=> CAST(t.InternalOrderId AS CHAR))", runDate);
        }

        /// <summary>
        /// Queues the order's purchaser as the staged ticket's assigned user where Zendesk's field holds another, and as its
        /// assignee (their agent) where the ticket has none.
        /// </summary>
        public void ProcessTicketAssignments(DateTime runDate)
        {
            QueueTicketFieldUpdates("vault internal assigned user", "u.UserName", "JOIN `User` u ON u.UserId = o.AssignedUserId ", "NOT (c.Value <=> u.UserName)", runDate);
            QueueTicketFieldUpdates("assignee", "CAST(a.ZendeskUserId AS CHAR)", "JOIN TicketAgent a ON a.UserId = o.AssignedUserId ", "s.AssigneeId IS NULL", runDate);
        }

        /// <summary>
        /// Queues the value (an expression over the staged ticket t, s, its order o and the joins) for the Zendesk field of the
        /// title, where the condition holds (c: the ticket's staged value of the field) and none is pending.
        /// </summary>
        private void QueueTicketFieldUpdates(string fieldTitle, string value, string joins, string condition, DateTime runDate)
        {
            Context.Database.ExecuteSqlCommand(
                "INSERT INTO TicketFieldUpdate (TicketId, ZendeskTicketFieldId, UpdateValue, Status, CreateDate) " +
                "SELECT t.TicketId, f.ZendeskTicketFieldId, " + value + ", 'Pending', @date FROM Ticket t JOIN StagingZendeskTicket s ON s.ZendeskTicketId = t.ZendeskTicketId " +
                "JOIN `Order` o ON o.OrderId = t.InternalOrderId JOIN TicketField f ON f.Title = @title " + joins +
                "LEFT JOIN StagingZendeskTicketCustomField c ON c.ZendeskTicketId = t.ZendeskTicketId AND c.ZendeskTicketFieldId = f.ZendeskTicketFieldId " +
                "WHERE " + condition + " AND NOT EXISTS (SELECT 1 FROM TicketFieldUpdate p WHERE p.TicketId = t.TicketId AND p.ZendeskTicketFieldId = f.ZendeskTicketFieldId AND p.Status = 'Pending')",
                new MySqlParameter("@title", fieldTitle), new MySqlParameter("@date", runDate));
        }

        public List<spGetZendeskTicketFieldUpdates_Result> GetZendeskTicketFieldUpdates()
        {
            return Context.Database.SqlQuery<spGetZendeskTicketFieldUpdates_Result>(
                "SELECT u.TicketFieldUpdateId, u.TicketId, t.ZendeskTicketId, t.ZendeskTicketUrl, u.ZendeskTicketFieldId, f.Title AS TicketFieldTitle, u.UpdateValue AS TicketFieldUpdateValue " +
                "FROM TicketFieldUpdate u JOIN Ticket t ON t.TicketId = u.TicketId JOIN TicketField f ON f.ZendeskTicketFieldId = u.ZendeskTicketFieldId " +
                "WHERE u.Status = 'Pending' ORDER BY u.TicketId, u.TicketFieldUpdateId").ToList();
        }

        /// <summary>
        /// Records the status and Zendesk's job of the updates (their ids separated by ", ").
        /// </summary>
        public void UpdateTicketFieldUpdateStatus(string zendeskJobId, string status, DateTime submitDate, string ticketFieldUpdateIds)
        {
            Context.Database.ExecuteSqlCommand(
                "UPDATE TicketFieldUpdate SET Status = @status, ZendeskJobId = @jobId, SubmitDate = @date WHERE FIND_IN_SET(TicketFieldUpdateId, REPLACE(@ids, ' ', '')) > 0",
                new MySqlParameter("@status", status), new MySqlParameter("@jobId", zendeskJobId), new MySqlParameter("@date", submitDate), new MySqlParameter("@ids", ticketFieldUpdateIds));
        }

        #endregion

        #region Vendor shipment notices and comments

        /// <summary>
        /// The vendors' shipment notices among the tickets merged since the day before the date: tickets whose subject names
        /// a purchase order of a vendor order.
        /// </summary>
        public List<spGetVendorShipmentsToProcess_Result> GetVendorShipmentsToProcess(DateTime date)
        {
            return Context.Database.SqlQuery<spGetVendorShipmentsToProcess_Result>(
                "SELECT t.ZendeskTicketId, t.Description, p.PurchaseOrderNo AS PoNumber, v.VendorOrderId, t.ZendeskCreateDate AS ShipDate FROM Ticket t " +
                "JOIN VendorPurchaseOrder p ON t.Subject LIKE CONCAT('%', p.PurchaseOrderNo, '%') JOIN VendorOrder v ON v.VendorPurchaseOrderId = p.VendorPurchaseOrderId " +
                "WHERE t.ZendeskTicketId IS NOT NULL AND t.Description LIKE '%items were included in this shipment%' AND t.ModifyDate >= @date - INTERVAL 1 DAY",
                new MySqlParameter("@date", date)).ToList();
        }

        /// <summary>
        /// The tickets Zendesk updated since the date, and whether that was outside business hours (weekdays 8:00-17:00).
        /// </summary>
        public List<spGetZendeskTicketsRecentlyUpdated_Result> GetZendeskTicketsRecentlyUpdated(DateTime since)
        {
            return Context.Database.SqlQuery<spGetZendeskTicketsRecentlyUpdated_Result>(
                "SELECT TicketId, ZendeskTicketId, (WEEKDAY(ZendeskUpdateDate) > 4 OR HOUR(ZendeskUpdateDate) < 8 OR HOUR(ZendeskUpdateDate) >= 17) AS TicketUpdatedOutsideBusinessHours " +
                "FROM Ticket WHERE ZendeskTicketId IS NOT NULL AND ZendeskUpdateDate >= @since", new MySqlParameter("@since", since)).ToList();
        }

        public IEnumerable<TicketAgent> GetTicketAgents()
        {
            return Context.TicketAgents.ToList();
        }

        public IEnumerable<TicketCommentUpdate> GetTicketCommentUpdatesByStatus(int ticketId, string status)
        {
            return Context.TicketCommentUpdates.Where(u => u.TicketId == ticketId && u.Status == status).ToList();
        }

        public void CreateTicketCommentLog(int ticketId, string message, bool commentCreated, int userId)
        {
            Context.Database.ExecuteSqlCommand("INSERT INTO TicketCommentLog (TicketId, Message, CommentCreated, CreateDate, CreateUser) VALUES (@ticketId, @message, @created, NOW(), @userId)",
                new MySqlParameter("@ticketId", ticketId), new MySqlParameter("@message", message), new MySqlParameter("@created", commentCreated), new MySqlParameter("@userId", userId));
        }

        /// <summary>
        /// Queues a comment of the type on the ticket.
        /// </summary>
        public void CreateTicketComment(int ticketId, string commentType, int userId)
        {
            Save(new TicketCommentUpdate { TicketId = ticketId, CommentType = commentType, Status = "Pending", CreateDate = DateTime.Now, CreateUser = userId }, ObjectState.Added);
        }

        #endregion
    }
}
