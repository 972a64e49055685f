/*
 * Obsolete result contract that pairs one resource ID with its permission IDs for DataContract
 * serialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Permission.Schema.Obsolete
{
    [Obsolete]
    [DataContract]
    public class GetResourcePermissionByIdentityResult
    {
        [DataMember]
        public Guid ResourceID;

        [DataMember]
        public List<Guid> PermissionIDList;

        /// <summary>
        /// The parameterless constructor leaves PermissionIDList null, so callers must assign it
        /// before adding entries.
        /// </summary>
        public GetResourcePermissionByIdentityResult()
        {
        }

    }
}
