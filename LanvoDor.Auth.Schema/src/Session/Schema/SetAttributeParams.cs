using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LanvoDor.Session.Schema
{
    /// <summary>
    /// Schema del contrato para establecer el atributo en la sesión.
    /// </summary>
    public class SetAttributeParams
    {
        /// <summary>
        /// Obtiene o establece el SessionID.
        /// </summary>
        [Required]
        public Guid SessionId;

        /// <summary>
        /// Obtiene o establece el IdentityID.
        /// </summary>
        [Required]
        public Guid IdentityId;

        /// <summary>
        /// Obtiene o establece la lista de atributos a almacenar.
        /// </summary>
        [Required]
        public List<AttributeParams> AttributeList;

        /// <summary>
        /// Inicializa una nueva instancia de la clase <see cref="SetAttributeParams"/>.
        /// </summary>
        public SetAttributeParams() { }

        /// <summary>
        /// Inicializa una nueva instancia de la clase <see cref="SetAttributeParams"/>.
        /// </summary>
        /// <param name="identityID">Parámetro que indica el ID de la identidad.</param>
        /// <param name="sessionID">Parámetro que indica el ID de la sesión.</param>
        /// <param name="attributes">Parámetro que indica la lista de atributos para establecer en la sesión.</param>
        public SetAttributeParams(Guid identityID, Guid sessionID, List<AttributeParams> attributes)
        {
            // The list is stored by reference, so later changes to the caller's list are visible
            // here.
            SessionId = sessionID;
            IdentityId = identityID;
            // Required is declared on the list, but the constructor accepts null or empty lists
            // without checking.
            AttributeList = attributes;
        }
    }
}
