/*
 * Records one tracking entry as a data contract extending BaseEntity: a timestamp, action, detail
 * and success text, plus optional product name, alias, name and comment.
 */
using System;
using System.Runtime.Serialization;

namespace QuabeTix.Backup.Schema
{
    [DataContract]
    public class TrackingConfiguration : BaseEntity
    {
        public TrackingConfiguration() { }
        public TrackingConfiguration(DateTime ts, string action, string detail, string success, Guid guiddsl, string productName = null, string alias = null, string name = null, string comment = null)
        {
            TS = ts;
            Action = action;
            Detail = detail;
            Success = success;
            ProductName = productName;
            // The Guid goes into the inherited ID, not into a property declared here.
            ID = guiddsl;
            Alias = alias;
            Name = name;
            Comment = comment;
        }

        /// <summary>
        /// Integer key apart from the inherited ID; neither constructor sets it, so it stays zero
        /// until assigned.
        /// </summary>
        [DataMember]
        public int IDT { get; set; }
        [DataMember]
        public DateTime TS { get; set; }
        [DataMember]
        public string ProductName { get; set; }
        [DataMember]
        public string Alias { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Action { get; set; }
        [DataMember]
        public string Detail { get; set; }
        /// <summary>
        /// Held as a string rather than a bool, so it keeps whatever text callers pass.
        /// </summary>
        [DataMember]
        public string Success { get; set; }
        [DataMember]
        public string Comment { get; set; }
    }
}
