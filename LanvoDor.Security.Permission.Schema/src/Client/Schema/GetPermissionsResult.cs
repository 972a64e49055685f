using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Permission.Client.Schema
{
    /// <summary>
    /// Permissions is null until set, so callers must handle a null list as well as an empty one.
    /// </summary>
    [DataContract]
    public class GetPermissionsResult
    {
        /// <summary>
        /// Obtiene o establece la lista de permisos resultantes
        /// </summary>
        /// <value>
        /// La lista de permisos resultantes
        /// </value>
        [DataMember]
        public List<PermissionResult> Permissions
        {
            get;
            set;
        }
    }
}
