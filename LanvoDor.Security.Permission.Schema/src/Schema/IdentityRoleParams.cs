using LanvoDor.Common.Base.Schema.Parameters.Base;
using System;
using System.Collections.Generic;

namespace LanvoDor.Security.Permission.Schema
{
    /// <summary>
    /// Parámetros de Identity y Roles
    /// </summary>
    [System.Runtime.Serialization.DataContract(Name = "IdentityRoleParams")]
    public class IdentityRoleParams : IdentityWorkParams
    {
        /// <summary>
        /// Id de la Identidad a la que se le asginaran los Roles
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public Guid IdentityID;

        /// <summary>
        /// Lista de Roles- Status a Relacionar a la identidad
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public List<RoleToRelate> RolesToRelate;
    }
}
