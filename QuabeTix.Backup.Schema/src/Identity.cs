/*
 * A serializable data contract pairing a user name with a password, on top of BaseEntity.
 */
using System;
using System.Runtime.Serialization;

namespace QuabeTix.Backup.Schema
{
    [Serializable]
    [DataContract]
    public class Identity : BaseEntity
    {

        [DataMember]
        public string User { get; set; }

        [DataMember]
        public string Password { get; set; }

    }
}
