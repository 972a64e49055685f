/*
 * Base class giving entities a Guid ID that serialization always skips.
 */
using System.Runtime.Serialization;
using System;

namespace QuabeTix.Backup.Schema
{
    [DataContract]
    public class BaseEntity
    {
        [IgnoreDataMember]
        public Guid ID { get; set; }
    }
}
