using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Permission.Client.Schema
{
    /// <summary>
    /// Request to link permissions of one service to a role. ServiceID, PermissionList and
    /// IdentityWorkID come from ServiceAndPermissionToRelate, so they are serialized with the base
    /// contract.
    /// </summary>
    [DataContract]
    public class AddPermissionToRoleParams : ServiceAndPermissionToRelate
    {
        /// <summary>
        /// Constructor de Adición de Permiso a Rol
        /// </summary>
        /// <param name="RoleID">Identificador de Rol</param>
        /// <param name="OwnerID">Identificador del Dueño del Permiso Asignado</param>
        /// <param name="ServiceID">Identificador del Servicio</param>
        /// <param name="PermissionList">Lista de Identificadores de Permisos y el Estatus a asignarles</param>
        public AddPermissionToRoleParams(Guid RoleID,Guid OwnerID, Guid ServiceID, List<PermissionToAssign> PermissionList)
        {
            // This overload leaves IdentityWorkID at Guid.Empty, so a receiver cannot tell an
            // unset work identity from an empty one.
            this.RoleID = RoleID;
            this.OwnerID = OwnerID;
            this.ServiceID = ServiceID;
            // The list reference is stored as given, not copied; a null list stays null on the
            // wire.
            this.PermissionList = PermissionList;
        }

        /// <summary>
        /// Constructor de Adición de Permiso a Rol
        /// </summary>
        /// <param name="RoleID">Identificador de Rol</param>
        /// <param name="OwnerID">Identificador del Dueño del Permiso Asignado</param>
        /// <param name="ServiceID">Identificador del Servicio</param>
        /// <param name="PermissionList">Lista de Identificadores de Permisos y el Estatus a asignarles</param>
        /// <param name="IdentityWorkID">Identificador de Trabajo de Usuario</param>
        public AddPermissionToRoleParams(Guid RoleID, Guid OwnerID, Guid ServiceID, List<PermissionToAssign> PermissionList, Guid IdentityWorkID)
        {
            this.RoleID = RoleID;
            this.OwnerID = OwnerID;
            this.ServiceID = ServiceID;
            this.PermissionList = PermissionList;
            // Same assignments as the shorter overload plus the caller's work identity.
            this.IdentityWorkID = IdentityWorkID;
        }

        #region Getter/Setter

        /// <summary>
        /// Obtiene o establece el identificador del Owner
        /// </summary>
        /// <value>
        /// Identificador del Owner
        /// </value>
        [DataMember]
        public Guid OwnerID
        {
            get;
            set;
        }

        /// <summary>
        /// Identificador del Rol
        /// </summary>
        /// <value>
        /// Identificador del Rol
        /// </value>
        [DataMember]
        public Guid RoleID
        {
            get;
            set;
        }

        #endregion
    }
}
