using System;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Permission.Schema
{
    /// <summary>
    /// Role to link to an identity, with an optional expiry.
    /// </summary>
    [DataContract(Name="RoleToRelate")]
    public class RoleToRelate
    {   
        /// <summary>
        /// Id del Rol que se relacionara con la Identidad
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public Guid RoleID;

        /// <summary>
        /// Fecha de expiración del rol
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public DateTime? DueDate;

        /// <summary>
        /// Estatus del Rol por Usuario
        /// </summary>
        [DataMember]
        public PermissionEnums.Status StatusID;
    }
}
