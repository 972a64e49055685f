using LanvoDor.Common.Base.Schema.Parameters.Base;
using System;
using System.Collections.Generic;

namespace LanvoDor.Security.Permission.Schema
{
    /// <summary>
    /// Class for Params Validation
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class PermissionValidationParams : GettingPermissionsBase
    {
        /// <summary>
        /// Get or Set the PermissionListid
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public List<Guid> PermissionIds { get; set; }

        /// <summary>
        /// Getting the permissionvalidation params
        /// </summary>
        public PermissionValidationParams() : base()
        {

        }

        /// <summary>
        /// Constructor of params
        /// </summary>
        /// <param name="permissionIds"></param>
        /// <param name="identityID"></param>
        /// <param name="ResourceID"></param>
        /// <param name="serviceID"></param>
        /// <param name="identityWorkID"></param>
        public PermissionValidationParams(List<Guid>permissionIds, Guid identityID, Guid ResourceID, Guid serviceID, Guid identityWorkID) :
             base(identityID, ResourceID, serviceID, identityWorkID)
        {
            // A null or empty list is stored as given.
            PermissionIds = permissionIds;
        }
    }
}
