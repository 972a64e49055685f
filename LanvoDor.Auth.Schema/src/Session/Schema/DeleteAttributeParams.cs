using System;
using System.Collections.Generic;

namespace LanvoDor.Session.Schema
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;

    /// <summary>
    /// Schema para los parámetros para eliminar los atributos en la sesión.
    /// </summary>
    [DataContract]
    public class DeleteAttributeParams
    {
        /// <summary>
        /// Obtiene o establece el SessionID.
        /// </summary>
        [DataMember]
        public Guid SessionId;

        /// <summary>
        /// Obtiene o establece el IdentityID.
        /// </summary>
        [DataMember]
        public Guid IdentityId;

        /// <summary>
        /// Obtiene o establece la lista de atributos a eliminar.
        /// </summary>
        [DataMember]
        public List<string> Keys;
    }
}
