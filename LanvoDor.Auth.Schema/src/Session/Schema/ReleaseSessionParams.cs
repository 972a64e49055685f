using System;
using System.Runtime.Serialization;

namespace LanvoDor.Session.Schema
{
    /// <summary>
    /// Schema de parámetros para liberar una sesión
    /// </summary>
    [DataContract, Serializable]
    public class ReleaseSessionParams
    {
        /// <summary>
        /// Obtiene o establece el identificador de la sesión
        /// </summary>
        [DataMember]
        public Guid SessionID { get; set; }

        /// <summary>
        /// Obtiene o establece el identificador de la identidad
        /// </summary>
        [DataMember]
        public Guid IdentityID { get; set; }
    }
}
