/*
 * Same shape as SchedulerExecute: the next run as a DateTime and as text, plus lastupdate.
 */
using System;

namespace QuabeTix.Backup.Schema

{
    public class SchedulerOtherFilesExecute : BaseEntity
    {
        public Guid ID { get; set; }
        public DateTime next { get; set; }
        public string nexts { get; set; }
        public string lastupdate{ get; set; }
    }
}
