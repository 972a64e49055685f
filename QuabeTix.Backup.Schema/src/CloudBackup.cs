/*
 * Describes one backup stored in the cloud: its name, timestamp, size, details and a selection
 * flag.
 */
using System;
using System.Runtime.Serialization;

namespace QuabeTix.Backup.Schema
{
    [DataContract]
    public class CloudBackup
    {
        [DataMember]
        public Boolean SelectedBackup { get; set; }
        [DataMember]
        public String Name { get; set; }
        [DataMember]
        public DateTime Date { get; set; }
        /// <summary>
        /// Derived from Date on each read and keeps whole seconds only. It is not a data member, so
        /// it is never serialized.
        /// </summary>
        public TimeSpan Time
        {
            get
            {
                return new TimeSpan(Date.Hour, Date.Minute, Date.Second);
            }
        }
        [DataMember]
        public decimal StorageSize { get; set; }
        [DataMember]
        public string Details { get; set; }
    }
}
