using System;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Policy.Schema
{
    /// <summary>
    /// Relates a policy version, referenced by PolicyVersionID, to an assembly name and version.
    /// </summary>
    [DataContract]
    public class PolicyVersionAssembly
    {
        [DataMember]
        public Guid ID { get; set; }

        [DataMember]
        public Guid PolicyVersionID { get; set; }

        [DataMember]
        public string AssemblyName { get; set; }

        [DataMember]
        public string AssemblyVersion { get; set; }
    }
}
