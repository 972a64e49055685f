/*
 * Log entry for a retry of one file, with a timestamp, a path and a retry count.
 */
using System;
using System.Runtime.Serialization;

namespace QuabeTix.Backup.Schema
{
    [DataContract]
    public class RetryFilesBitacora : BaseEntity
    {
        public RetryFilesBitacora()
        {

        }
        /// <summary>
        /// The product ID is stored in the inherited ID, so all entries for one product share that
        /// ID. IDT is left at 0.
        /// </summary>
        public RetryFilesBitacora(DateTime ts, Guid IDProduct, string pathFile = null, int retryNumber = 0)
        {
            this.TS = ts;
            this.PathFile = pathFile;
            this.ID = IDProduct;
            this.RetryNumber = retryNumber;
        }

        [DataMember]
        public int IDT { get; set; }

        [DataMember]
        public DateTime TS { get; set; }

        [DataMember]
        public string PathFile { get; set; }

        [DataMember]
        public int RetryNumber { get; set; }
    }
}
