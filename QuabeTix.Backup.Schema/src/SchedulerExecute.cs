/*
 * Holds the next run time as a DateTime and as text, with a lastupdate string.
 */
using System;

namespace QuabeTix.Backup.Schema

{
    public class SchedulerExecute : BaseEntity
    {
        public Guid ID { get; set; }
        public DateTime next { get; set; }
        public string nexts { get; set; }
        public string lastupdate{ get; set; }
    }
}
