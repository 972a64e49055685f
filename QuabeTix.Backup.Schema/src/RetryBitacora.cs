using System;
using System.Runtime.Serialization;

namespace QuabeTix.Backup.Schema
{
    /// <summary>
    /// Retry log entry for one scheduled company backup.
    /// </summary>
    [DataContract]
    public class RetryBitacora : BaseEntity
    {
        public RetryBitacora()
        {

        }
        /// <summary>
        /// The scheduler's GUID is stored as the entry's ID.
        /// </summary>
        public RetryBitacora(DateTime ts, Guid guiddsl, string productName = null, string alias = null, string name = null, int retryNumber = 0)
        {
            this.TS = ts;
            this.ID = guiddsl;
            this.ProductName = productName;
            this.Alias = alias;
            this.Name = name;
            this.RetryNumber = retryNumber;
        }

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
        public int RetryNumber { get; set; }
    }
}
