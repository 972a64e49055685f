using System;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Policy.Schema
{
    /// <summary>
    /// Links a policy identifier to one integer version through its own ID.
    /// </summary>
    [DataContract]
    public class PolicyVersion
    {
        [DataMember]
        public Guid ID { get; set; }

        [DataMember]
        public Guid PolicyID { get; set; }

        [DataMember]
        public int Version { get; set; }
    }
}
