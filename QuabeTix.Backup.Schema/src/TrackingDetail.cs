/*
 * Holds the full exception text for a Tracking entry.
 */
using System.Runtime.Serialization;

namespace QuabeTix.Backup.Schema
{
    [DataContract]
    public class TrackingDetail : BaseEntity
    {

        [DataMember]
        public string FullException { get; set; }

    }
}
