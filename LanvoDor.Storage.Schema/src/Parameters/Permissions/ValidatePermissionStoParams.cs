/*
 * Request to check one permission for one identity against a list of resources of one type, under
 * a work identity from IdentityWorkParams.
 */
using LanvoDor.Common.Base.Schema.Parameters.Base;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Permissions
{
    [DataContract]
    public class ValidatePermissionStoParams: IdentityWorkParams
    {
        public ValidatePermissionStoParams()
        {
            ResourceIDs = new List<Guid>();
        }

        /// <summary>
        /// Three of these parameters are Guid, so swapping identityId and identityWorkId still
        /// compiles; identityWorkId goes to the base and identityId goes to
        /// IdentityAuthenticationID.
        /// </summary>
        public ValidatePermissionStoParams(List<Guid> resourceIds,
            int resourceType,
            Guid permissionId,
            Guid identityId,
            Guid identityWorkId
            ):base(identityWorkId)
        {
            ResourceIDs = new List<Guid>();
            // Keeps the caller's list, not a copy.
            ResourceIDs = resourceIds;
            ResourceType = resourceType;
            PermissionID = permissionId;
            IdentityAuthenticationID = identityId;
        }


        [DataMember]
        public List<Guid> ResourceIDs { get; set; }

        [DataMember]
        public int ResourceType { get; set; }

        [DataMember]
        public Guid PermissionID { get; set; }

        [DataMember]
        public Guid IdentityAuthenticationID { get; set; }
    }
}
