/*
 * Maps a scheduled export to the ScheduledExport table and links it to its Task through
 * ExportTaskId, with a processor name, an optional zero-quantity flag and a status.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    /// <summary>
    /// An export task a user scheduled to run once.
    /// </summary>
    [Table("ScheduledExport")]
    public class ScheduledExport
    {
        [Key]
        public int ScheduledExportId { get; set; }
        public int ExportTaskId { get; set; }
        public string ProcessorName { get; set; }
        public bool? ZeroQty { get; set; }
        public string Status { get; set; }
        public int CreateUser { get; set; }

        /// <summary>
        /// ForeignKey names ExportTaskId as the key of this link.
        /// </summary>
        [ForeignKey("ExportTaskId")]
        public virtual Task Task { get; set; }
    }
}
