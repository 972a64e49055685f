/*
 * Serializable description of an instance assigned to a user, linking instance, license, license
 * service and user-instance identifiers with display data such as name, alias and the favorite
 * flag. Every property is a data member, so all of them are included when serialized.
 */
using System;
using System.Runtime.Serialization;

namespace QuabeTix.Backup.Schema
{ 
    [DataContract]
    public class AssignedInstance
    {
        [DataMember]
        public Guid ID { get; set; }
        [DataMember]
        public string Code { get; set; }
        [DataMember]
        public int StatusID { get; set; }
        [DataMember]
        public Guid InstanceID { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public bool IsFavorite { get; set; }
        [DataMember]
        public string License { get; set; }
        [DataMember]
        public Guid LicenseServiceID { get; set; }
        [DataMember]
        public Guid LicenseID { get; set; }
        [DataMember]
        public bool IsValid { get; set; }
        [DataMember]
        public Guid UserInstanceID { get; set; }
        [DataMember]
        public string Alias { get; set; }
    }
}
