/*
 * Records a running action by category and name, with a timestamp.
 */
using System;

namespace QuabeTix.Backup.Schema
{
    public class RunningActions : BaseEntity
    {
        public DateTime TS { get; set; }
        public string Category { get; set; }
        public string ActionName { get; set; }
    }
}
