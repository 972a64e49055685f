/*
 * Records one tracked action with its user, company, outcome and source system, all as strings
 * except Timestamp, from which Date and Time are derived on each read.
 */
using System;

namespace QuabeTix.Backup.Schema
{
    public class ActionTracking
    {
        public DateTime Timestamp { get; set; }
        public string Action { get; set; }
        public string Detail { get; set; }
        public string User { get; set; }
        public string CompanyName { get; set; }
        public string CompanyProduct { get; set; }
        public string CompanyAlias { get; set; }
        public string Comments { get; set; }
        public string Success { get; set; }
        public string System { get; set; }
        public DateTime Date
        {
            get
            {
                return Timestamp.Date;
            }
        }
        public TimeSpan Time
        {
            get
            {
                // Drops the fractional seconds: a Timestamp at 14:05:09.750 yields 14:05:09.
                return new TimeSpan(Timestamp.Hour, Timestamp.Minute, Timestamp.Second);
            }
        }
    }

}
