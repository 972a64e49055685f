using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Policy.Schema
{
    [DataContract]
    public class CreatePolicyParams
    {
        /// <summary>
        /// Parameter names equal the property names, so the this. prefix keeps each assignment from
        /// writing a parameter to itself. An omitted PolicyChildList stays null.
        /// </summary>
        public CreatePolicyParams(Guid PolicyID, int Version, Policy Policy, List<Policy> PolicyChildList = null)
        {
            this.PolicyID = PolicyID;
            this.Policy = Policy;
            this.Version = Version;
            this.PolicyChildList = PolicyChildList;
        }

        [DataMember]
        public Guid PolicyID { get; set; }

        [DataMember]
        public int Version { get; set; }

        [DataMember]
        public Policy Policy { get; set; }

        [DataMember]
        public List<Policy> PolicyChildList { get; set; }
    }
}
