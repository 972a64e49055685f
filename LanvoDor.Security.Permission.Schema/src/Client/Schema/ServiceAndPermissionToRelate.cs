using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Permission.Client.Schema
{
    /// <summary>
    /// Shared base for requests that relate a service to a list of permissions.
    /// </summary>
    [DataContract]
    public class ServiceAndPermissionToRelate
    {
        /// <summary>
        /// Obtiene o establece el identificador del servicio
        /// </summary>
        /// <value>
        /// Identificador del servicio
        /// </value>
        [DataMember]
        public Guid ServiceID
        {
            get;
            set;
        }

        /// <summary>
        /// Otiene o establece la lista de permisos a relacionar
        /// </summary>
        /// <value>
        /// La lista de permisos a relacionar
        /// </value>
        [DataMember]
        public List<PermissionToAssign> PermissionList
        {
            // Each entry carries its own StatusID, DueDate and deny flag.
            get;
            set;
        }

        /// <summary>
        /// Obtiene o establece el identificador del Identity Work
        /// </summary>
        /// <value>
        /// Identificador del Identity Work
        /// </value>
        [DataMember]
        public Guid IdentityWorkID { get; set; }
    }
}
