using System;

namespace LanvoDor.Security.Permission.Schema
{
    /// <summary>
    /// Row of a stored procedure result; it has no contract attributes.
    /// </summary>
    public class GetPermissionSPResult
    {
        /// <summary>
        /// Obtiene o establece el identificador de la Identidad
        /// </summary>
        /// <value>
        /// El identificador de la Identidad
        /// </value>
        public Guid  IdentityID
        {
            get;
            set;
        }

        /// <summary>
        /// Obtiene o establece el identificador del servicio
        /// </summary>
        /// <value>
        /// El identificador del servicio
        /// </value>
        public Guid ServiceID
        {
            get;
            set;
        }

        /// <summary>
        /// Obtiene o establece el identificador del Permiso
        /// </summary>
        /// <value>
        /// El identificador del Permiso
        /// </value>
        public Guid PermissionID
        {
            get;
            set;
        }
        /// <summary>
        /// Obtiene o establece un valor indicando si el permiso está denegado
        /// </summary>
        /// <value>
        /// Denegado = Verdadero, Permitido = Falso
        /// </value>
        public bool IsDenied
        {
            // True means the permission is denied, false that it is granted.
            get;
            set;
        }

        /// <summary>
        /// Obtiene o establece el nivel del permiso
        /// </summary>
        /// <value>
        /// El nivel del permiso
        /// </value>
        public int Level
        {
            // Level is passed through as returned; nothing here defines its range.
            get;
            set;
        }

        /// <summary>
        /// Obtiene o establece el identificador de la categoría del permiso
        /// </summary>
        /// <value>
        /// El identificador de la categoría del permiso
        /// </value>
        public Guid CategoryID
        {
            // CategoryID uses Guid.Empty when the row has no category.
            get;
            set;
        }

    }
}
