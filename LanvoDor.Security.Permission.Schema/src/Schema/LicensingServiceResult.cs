using System;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Permission.Schema
{
    /// <summary>
    /// Pairs a permission with the licensed service that grants it.
    /// </summary>
    [DataContract]
    public class LicensingServiceResult
    {
        /// <summary>
        /// Obtiene o establece el identificador del Permiso
        /// </summary>
        /// <value>
        /// El identificador del Permiso
        /// </value>
        [DataMember]
        public Guid  PermissionID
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
        [DataMember]
        public Guid ServiceID
        {
            get;
            set;
        }

    }
}
