using System;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Permission.Schema
{
    /// <summary>
    /// Identity to read roles for plus a free-form query string.
    /// </summary>
    [DataContract(Name="IdentityRoleGettingParams")]
    public class IdentityRoleGettingParams
    {
        /// <summary>
        /// Id del a conseguir
        /// </summary>
        [DataMember]
        public Guid IdentityID;

        /// <summary>
        /// Query a realizar
        /// </summary>
        [DataMember]
        public String Query;
    }
}
