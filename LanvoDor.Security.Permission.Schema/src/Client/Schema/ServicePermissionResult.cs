using System;

namespace LanvoDor.Security.Permission.Client.Schema
{
    /// <summary>
    /// Pairs one permission with one service, with both keys and both nested records.
    /// </summary>
    public class ServicePermissionResult : BaseResult
    {
        /// <summary>
        /// Obtiene o establece el ID del permiso
        /// </summary>
        /// <value>
        /// El ID del permiso
        /// </value>
        public Guid PermissionID
        {
            get;
            set;
        }

        /// <summary>
        /// Obtiene o establece el permiso
        /// </summary>
        /// <value>
        /// El permiso
        /// </value>
        public PermissionResult Permission
        {
            get;
            set;
        }

        /// <summary>
        /// Obtiene o establece el ID del servicio
        /// </summary>
        /// <value>
        /// El ID del servicio
        /// </value>
        public Guid ServiceID
        {
            get;
            set;
        }

        /// <summary>
        /// Obtiene o establece el servicio
        /// </summary>
        /// <value>
        /// El servicio
        /// </value>
        public ServiceResult Service
        {
            get;
            set;
        }
    }
}
