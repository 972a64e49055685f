using System;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Permissions
{
	/// <summary>
	/// Outcome for one permission; a default instance has an empty Guid and DenyPermission false.
	/// </summary>
	[DataContract]
    public class ResultPermissionStoParams
    {
        /// <summary>
        /// El id del permiso
        /// </summary>
        [DataMember]
        public Guid PermissionID { get; set; }

        /// <summary>
        /// Denegacion o Allow
        /// </summary>
        [DataMember]
        public bool DenyPermission { get; set; }

    }
}
