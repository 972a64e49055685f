/*
 * Wraps a list of PermissionRelatedParams so it serializes as one data contract.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Permission.Schema
{
    [DataContract]
    public class GettingPermissionResultParams
    {
        /// <summary>
        /// Get or Set the PermissioCategoryPArams
        /// </summary>
        [DataMember]
        public List<PermissionRelatedParams> PermissionCategoryParams { get; set; }

        /// <summary>
        /// Leaves PermissionCategoryParams null.
        /// </summary>
        public GettingPermissionResultParams()
        {

        }

        public GettingPermissionResultParams(List<PermissionRelatedParams> _permissions)
        {
            // Keeps the caller's list by reference, so later edits to it show here.
            PermissionCategoryParams = _permissions;
        }
    }
}
