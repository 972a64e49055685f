/*
 * Serializable summary of cloud storage, with used and limit amounts as decimals and the
 * expiration kept as a string.
 */
using System.Runtime.Serialization;

namespace QuabeTix.Backup.Schema
{
    [DataContract]
    public class DataCloud
    {
        [DataMember]
        public decimal TotalStorageUsed { get; set; }
        [DataMember]
        public decimal StorageLimit { get; set; }
        [DataMember]
        public string ExpirationDate { get; set; }
    }
}
