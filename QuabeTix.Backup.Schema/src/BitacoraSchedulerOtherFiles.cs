using System;
using System.Runtime.Serialization;

namespace QuabeTix.Backup.Schema
{
    /// <summary>
    /// Log entry of one scheduled backup of a user's own file. Date is kept as
    /// "dd/MM/yyyy HH:mm:ss" text.
    /// </summary>
    [Serializable]
    [DataContract]
    public class BitacoraSchedulerOtherFiles : BaseEntity
    {
        [DataMember]
        public new Guid ID { get; set; }
        [DataMember]
        public string PathFile { get; set; }
        [DataMember]
        public string Date { get; set; }
        [DataMember]
        public string Comment { get; set; }
    }
}
