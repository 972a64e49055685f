using System;

namespace LanvoDor.Security.Permission.Client.Schema
{
    /// <summary>
    /// Links an identity to a role; inherits ID, Name, Status and CreationDate from BaseResult.
    /// </summary>
    public class IdentityRoleResult : BaseResult
    {
        /// <summary>
        /// Obtiene o establece el identificador de la identidad
        /// </summary>
        /// <value>
        /// El identificador de la identidad
        /// </value>
        public Guid IdentityID
        {
            get;
            set;
        }

        /// <summary>
        /// Obtiene o establece el identificador del Owner 
        /// </summary>
        /// <value>
        /// El identificador del Owner
        /// </value>
        public Guid OwnerID
        {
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
            // Null means no due date is set.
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
            // Role is the nested record and RoleID its key; nothing keeps the two in sync.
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
