using LanvoDor.Common.Base.Schema.Parameters.Base;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Permission.Schema
{
    /// <summary>
    /// Parámetros de Identity y Service Permission
    /// </summary>
    [DataContract]
    public class IdentityServicePermissionParams : IdentityWorkParams
    {

        /// <summary>
        /// Id de la Identidad a la que se le asginaran los permisos
        /// </summary>
        [DataMember]
        public Guid IdentityID{ get; set; }

        /// <summary>
        /// Id del Servicio el cual tiene los permisos
        /// </summary>
        [DataMember]
        public Guid ServiceID { get; set; }

        /// <summary>
        /// Lista de Permisos a Relacionar
        /// </summary>
        [DataMember]
        public List<PermissionToRelateParams> PermissionsToRelate{ get; set; }
    }
}
