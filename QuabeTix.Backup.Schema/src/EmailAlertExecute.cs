/*
 * Records an email-alert run with two timestamps, TS and UTS.
 */
using System;

namespace QuabeTix.Backup.Schema
{
    public class EmailAlertExecute : BaseEntity
    {
        public DateTime TS { get; set; }
        public DateTime UTS { get; set; }
    }
}
