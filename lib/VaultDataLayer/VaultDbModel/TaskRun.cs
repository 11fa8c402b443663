/*
 * Maps a row of TaskRun: one execution of a task (TaskId) with its start, end, optional file date,
 * result and log text.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    [Table("TaskRun")]
    public class TaskRun
    {
        [Key]
        public int TaskRunId { get; set; }
        public int TaskId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public DateTime? FileDate { get; set; }
        public string Result { get; set; }
        public string LogDetails { get; set; }
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// NotMapped, so this state is never read from or written to TaskRun.
        /// </summary>
        [NotMapped]
        public ObjectState ObjectState { get; set; }
    }
}
