using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Permission.Schema
{
    /// <summary>
    /// A resolved permission; OwnerID is null unless IsFromRole is true.
    /// </summary>
    [DataContract]
    public class PermissionRelatedParams
    {
        /// <summary>
        /// Id del Servicio
        /// </summary>
        [DataMember]
        public Guid ServiceID { get; set; }

        /// <summary>
        /// Id del Permiso
        /// </summary>
        [DataMember]
        public Guid PermissionID { get; set; }

        /// <summary>
        /// Indica si el permiso está denegado
        /// </summary>
        [DataMember]
        public bool IsDenied { get; set; }
        
        /// <summary>
        /// Id del Owner del Permiso, Solo para Permisos de Rol
        /// </summary>
        [DataMember]
        public Guid? OwnerID { get; set; }

        /// <summary>
        /// Bandera que indica si el permiso viene de la relacion de la identidad con un rol
        /// </summary>
        [DataMember]
        public bool IsFromRole { get; set; }

        /// <summary>
        /// Lista de los identifcadores de licensing
        /// </summary>
        [DataMember]
        public List<Guid> LicensingServiceIDs { get; set; }

    }
}
