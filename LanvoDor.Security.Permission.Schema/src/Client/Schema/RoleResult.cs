using System;

namespace LanvoDor.Security.Permission.Client.Schema
{
    /// <summary>
    /// Role record with owner and role type in addition to the BaseResult members.
    /// </summary>
    public class RoleResult : BaseResult
    {
        /// <summary>
        /// Obtiene o establece el identificador del dueño del rol
        /// </summary>
        /// <value>
        /// El identificador del dueño del rol
        /// </value>
        public Guid  OwnerID
        {
            get;
            set;
        }

        /// <summary>
        /// Obtiene o establece el tipo de rol
        /// </summary>
        /// <value>
        /// El tipo de rol
        /// </value>
        public RoleTypeResult RoleType
        {
            get;
            set;
        }

        /// <summary>
        /// Obtiene o establece el ID del tipo de rol
        /// </summary>
        /// <value>
        /// El ID del rol
        /// </value>
        public int RoleTypeID
        {
            get;
            set;
        }
    }
}
