/*
 * Result of a permission check: a validity flag plus a list of permission and service ID pairs.
 */
using System.Collections.Generic;

namespace LanvoDor.Security.Permission.Schema
{
    [System.Runtime.Serialization.DataContract(Name = "PermissionValidationResult")]
    public class PermissionValidationResult
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PermissionValidationResult()
        {
            // The list starts empty after construction, but DataContractSerializer skips
            // constructors, so a deserialized object missing this member holds null.
            licensingServiceResultList = new List<LicensingServiceResult>();
        }

        [System.Runtime.Serialization.DataMember]
        public bool IsValid { get; set; }

        [System.Runtime.Serialization.DataMember]
        public List<LicensingServiceResult> licensingServiceResultList { get; set; }
    }
}
