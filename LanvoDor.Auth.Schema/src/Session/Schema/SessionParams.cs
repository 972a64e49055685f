using System;
using System.Runtime.Serialization;

namespace LanvoDor.Session.Schema
{
    /// <summary>
    /// Schema para los parámetros de la sesión
    /// </summary>
    [DataContract]
    public class SessionParams
    {
        /// <summary>
        /// Obtiene o establece un identificador de la identidad
        /// </summary>
        [DataMember]
        public Guid IdentityID { get; set; }

        /// <summary>
        /// Obtiene o establece un identificador de la sesión
        /// </summary>
        [DataMember]
        public Guid ID { get; set; }

        /// <summary>
        /// Obtiene o establece la información del cliente.
        /// </summary>
        [DataMember]
        public ClientInformation ClientInformation { get; set; }
    }
}
