/*
 * Describes one row of the Email table for Entity Framework, keyed by EmailId; ObjectState lives
 * only in memory, because [NotMapped] keeps it out of the columns.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    [Table("Email")]
    public class Email
    {
        [Key]
        public int EmailId { get; set; }
        public string EmailType { get; set; }
        public string EmailFrom { get; set; }
        public string EmailTo { get; set; }
        public string EmailCc { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// DeliveryDate and SentDate are nullable, so a row can exist before either is set, while
        /// CreateDate always holds a value.
        /// </summary>
        public DateTime? DeliveryDate { get; set; }
        public DateTime? SentDate { get; set; }
        public DateTime CreateDate { get; set; }
        public int CreateUser { get; set; }

        [NotMapped]
        public ObjectState ObjectState { get; set; }
    }
}
