/*
 * Request contract that adds a resource type ID and a list of resource IDs to the
 * GettingPermissionsBase fields.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Permission.Schema.Obsolete
{


    [DataContract]
    public class GetResourcePermissionByIdentityParams : GettingPermissionsBase
    {
        [DataMember]
        public Int32 ResourceTypeID;

        [DataMember]
        public List<Guid> ResourceIDList;
    }
}
