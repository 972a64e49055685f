namespace LanvoDor.Security.Permission.Schema
{		
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    #region csharp
    /// <summary>
    /// Son los parametros necesarios para crear la relacion de permisos a servicios
    /// </summary>
    [DataContract]
    public class ServicePermissionParams: LanvoDor.Common.Base.Schema.Parameters.Base.IdentityWorkParams
    {
        /// <summary>
        /// ID del servicio al que se le relacionaran los permisos
        /// </summary>
        [DataMember]
        public Guid ServiceID;
        /// <summary>
        /// Lista de los permisos a relacionar con el servicio
        /// </summary>
        [DataMember]
        public List<PermissionToRelateParams> PermissionsToRelate;
    }

    /// <summary>
    /// Son los parametros necesarios para eliminar servicios.
    /// </summary>
    [Serializable]
    [DataContract]
    public class DeleteServiceParams: LanvoDor.Common.Base.Schema.Parameters.Base.IdentityWorkParams
    {
        /// <summary>
        /// IDs de los servicios a ser eliminados.
        /// </summary>
        [DataMember]
        public List<Guid> ServiceIDs { get; set; }
    }
    /// <summary>
    /// Son los parametros necesarios para obtener la lista de servicios
    /// </summary>
    [Serializable]
    [DataContract]
    public class GetServiceListResult
    {
        /// <summary>
        /// Servicios solicitados
        /// </summary>
        [DataMember]
        public List<Service> Services { get; set; }
    }
    /// <summary>
    /// Son los parametros necesarios para obtener los servicios
    /// </summary>
    [Serializable]
    [DataContract]
    public class GetServiceParams: LanvoDor.Common.Base.Schema.Parameters.Base.IdentityWorkParams
    {
        /// <summary>
        /// ID del servicio a consultar
        /// </summary>
        [DataMember]
        public Guid ServiceID { get; set; }
    }
    /// <summary>
    /// Resultado de la consulta de un servicio
    /// </summary>
    [Serializable]
    [DataContract]
    public class GetServiceResult
    {
        /// <summary>
        /// servicio consultado
        /// </summary>
        [DataMember]
        public Service Service { get; set; }
    }
	#endregion
}
