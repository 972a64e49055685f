using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace LanvoDor.Session.Schema
{
    /// <summary>
    /// Schema contrato de parámetros para renovar una sesión
    /// </summary>
    [DataContract, Serializable]
    public class RenewSessionParams
    {
        /// <summary>
        /// Obtiene o establece el identificador de la session a renovar.
        /// </summary>
        [DataMember]
        public Guid oldSessionID { get; set; }

        /// <summary>
        /// Obtiene o establece el nuevo identificador de la session.
        /// </summary>
        [DataMember]
        public Guid newSessionID { get; set; }

        /// <summary>
        /// Otiene o establece el identificador de la identidad.
        /// </summary>
        [DataMember]
        public Guid IdentityID { get; set; }
    }
}
