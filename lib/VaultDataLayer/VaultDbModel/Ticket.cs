/*
 * Maps the TicketAgent and TicketCommentUpdate tables and declares three row shapes for
 * stored-procedure results, each pairing a local ticket or vendor order with its Zendesk ticket
 * id.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    /// <summary>
    /// A customer service agent's Zendesk user.
    /// </summary>
    [Table("TicketAgent")]
    public class TicketAgent
    {
        /// <summary>
        /// The key is Zendesk's own user id, so the database does not generate it and each new
        /// agent must be given it before saving.
        /// </summary>
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public long ZendeskUserId { get; set; }
        /// <summary>
        /// Nullable, so an agent may have no linked local user.
        /// </summary>
        public int? UserId { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// A comment queued on a ticket (e.g. "OutOfOffice").
    /// </summary>
    [Table("TicketCommentUpdate")]
    public class TicketCommentUpdate
    {
        [Key]
        public int TicketCommentUpdateId { get; set; }
        public int TicketId { get; set; }
        public string CommentType { get; set; }
        public string Status { get; set; }
        public DateTime CreateDate { get; set; }
        public int CreateUser { get; set; }
    }

    /// <summary>
    /// One result row: a local field update with its Zendesk ticket, that ticket's URL, and the
    /// Zendesk field id, title and value.
    /// </summary>
    public class spGetZendeskTicketFieldUpdates_Result
    {
        public int TicketFieldUpdateId { get; set; }
        public int TicketId { get; set; }
        public long ZendeskTicketId { get; set; }
        public string ZendeskTicketUrl { get; set; }
        public long ZendeskTicketFieldId { get; set; }
        public string TicketFieldTitle { get; set; }
        public string TicketFieldUpdateValue { get; set; }
    }

    /// <summary>
    /// One result row linking a Zendesk ticket to a vendor order and its PO number; ShipDate may be
    /// null.
    /// </summary>
    public class spGetVendorShipmentsToProcess_Result
    {
        public long ZendeskTicketId { get; set; }
        public string Description { get; set; }
        public string PoNumber { get; set; }
        public int VendorOrderId { get; set; }
        public DateTime? ShipDate { get; set; }
    }

    public class spGetZendeskTicketsRecentlyUpdated_Result
    {
        public int TicketId { get; set; }
        public long ZendeskTicketId { get; set; }
        /// <summary>
        /// Nullable, so a row may leave this flag unset.
        /// </summary>
        public bool? TicketUpdatedOutsideBusinessHours { get; set; }
    }
}
