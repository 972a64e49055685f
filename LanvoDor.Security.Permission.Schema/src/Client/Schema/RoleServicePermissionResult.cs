using System;

namespace LanvoDor.Security.Permission.Client.Schema
{
    /// <summary>
    /// Links a role to a service permission with a deny flag and optional due date.
    /// </summary>
    public class RoleServicePermissionResult : BaseResult
    {
        /// <summary>
        /// Obtiene o establece el permiso del servicio
        /// </summary>
        /// <value>
        /// El permiso del servicio
        /// </value>
        public ServicePermissionResult ServicePermission
        {
            get;
            set;
        }

        /// <summary>
        /// Obtiene o establece el identificador del permiso del servicio
        /// </summary>
        /// <value>
        /// El identificador del permiso del servicio
        /// </value>
        public Guid ServicePermissionID
        {
            get;
            set;
        }

        /// <summary>
        /// Obtiene o establece el identificador del dueño
        /// </summary>
        /// <value>
        /// El identificador del dueño
        /// </value>
        public Guid OwnerID
        {
            get;
            set;
        }

        /// <summary>
        /// Obtiene o establece si el permiso está denegado
        /// </summary>
        /// <value>
        /// Sí = verdadero, No = falso
        /// </value>
        public bool Deny
        {
            // Deny is a plain bool here, while PermissionToAssign uses a nullable isDenied; a
            // missing value in the request becomes a definite false or true once stored.
            get;
            set;
        }

        /// <summary>
        /// Obtiene o establece la fecha de vencimiento
        /// </summary>
        /// <value>
        /// La fecha de vencimiento
        /// </value>
        public DateTime? DueDate
        {
            // Null means no expiry.
            get;
            set;
        }

        /// <summary>
        /// Obtiene o establece el Rol
        /// </summary>
        /// <value>
        /// El Rol
        /// </value>
        public RoleResult Role
        {
            // Role and RoleID, like ServicePermission and ServicePermissionID, are separate
            // values; nothing keeps each pair in step.
            get;
            set;
        }

        /// <summary>
        /// Obtiene o establece el ID del Rol
        /// </summary>
        /// <value>
        /// El ID del Rol
        /// </value>
        public Guid RoleID
        {
            get;
            set;
        }
    }
}
