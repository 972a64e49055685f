using System;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Policy.Schema
{
    [DataContract]
    public class GetPolicyParams
    {
        /// <summary>
        /// Version defaults to 0 when omitted. The this. prefix is needed because the parameters
        /// share the property names.
        /// </summary>
        public GetPolicyParams(Guid PolicyID, int Version = 0)
        {
            this.PolicyID = PolicyID;
            this.Version = Version;
        }

        [DataMember]
        public Guid PolicyID { get; set; }

        [DataMember]
        public int Version { get; set; }
    }
}
