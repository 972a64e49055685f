/*
 * Request data contract holding a list of identity IDs on top of the IdentityWorkParams members.
 */
using LanvoDor.Common.Base.Schema.Parameters.Base;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Permission.Schema
{
    /// <summary>
    /// IdentityIDs is never initialized here, so it stays null unless set.
    /// </summary>
    [Serializable]
    [DataContract]
    public class DeleteAllRelationByIdentityParams : IdentityWorkParams
    {
        /// <summary>
        /// IdentitysIDs
        /// </summary>
        /// <value>
        /// IdentitysIDs
        /// </value>
        [DataMember]
        public List<Guid> IdentityIDs { get; set; }
    }
}
