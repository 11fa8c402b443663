/*
 * Maps a row of the Task table: a named job, its active flag, and the date, result, details and
 * file of its latest run.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    [Table("Task")]
    public class Task
    {
        [Key]
        public int TaskId { get; set; }
        public string Name { get; set; }
        public bool Active { get; set; }
        public DateTime? LastRunDate { get; set; }
        public string LastRunResult { get; set; }
        public string LastRunDetails { get; set; }
        public DateTime? LastFileDate { get; set; }
        public string LastFileName { get; set; }
        public DateTime? ModifyDate { get; set; }
        public int? ModifyUser { get; set; }

        /// <summary>
        /// Held in memory only; NotMapped keeps it out of the Task table's columns and queries.
        /// </summary>
        [NotMapped]
        public ObjectState ObjectState { get; set; }
    }
}
