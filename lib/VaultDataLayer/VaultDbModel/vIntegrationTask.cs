/*
 * Entity Framework entity over the view vIntegrationTask, one row per scheduled task keyed by
 * TaskId; MainForm.LoadTasks copies its columns into a worker, turning null LogTaskRun into false
 * and null VendorId into 0.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    [Table("vIntegrationTask")]
    public class vIntegrationTask
    {
        [Key]
        public int TaskId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Processor together with ServerLocation decides which running processor loads this task
        /// in LoadTasks.
        /// </summary>
        public string Processor { get; set; }
        public string ServerLocation { get; set; }
        public bool TaskActive { get; set; }
        public string Frequency { get; set; }
        public int Minutes { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? LastRunFileDate { get; set; }
        public DateTime? LastFileDate { get; set; }
        public bool? LogTaskRun { get; set; }
        public string EntityName { get; set; }
        public bool IsFtp { get; set; }
        public int? VendorId { get; set; }
    }
}
