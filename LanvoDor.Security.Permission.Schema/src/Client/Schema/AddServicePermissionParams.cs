using LanvoDor.Common.Base.Schema.Parameters.Base;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Permission.Client.Schema
{
    /// <summary>
    /// Request to attach permissions to a service; it adds no members of its own beyond the base
    /// contract.
    /// </summary>
    [DataContract]
    public class AddServicePermissionParams : ServiceAndPermissionToRelate
    {
        /// <summary>
        /// Constructor de Parametros para agregar permisos a un serivio
        /// </summary>
        /// <param name="ServiceID">Servicio</param>
        /// <param name="PermissionLis">Lista de Permisos</param>
        public AddServicePermissionParams(Guid ServiceID,List<PermissionToAssign> PermissionLis)
        {
            // IdentityWorkID stays Guid.Empty with this overload.
            this.ServiceID = ServiceID;
            // The parameter is spelled PermissionLis, so named-argument callers must use that
            // spelling.
            this.PermissionList = PermissionLis;
        }

        /// <summary>
        /// Constructor de Parametros para agregar permisos a un serivio
        /// </summary>
        /// <param name="ServiceID">Servicio</param>
        /// <param name="PermissionList">Lista de Permisos</param>
        /// <param name="IdentityWorkID">Identificador del Identity Work</param>
        public AddServicePermissionParams(Guid ServiceID, List<PermissionToAssign> PermissionList , Guid IdentityWorkID)
        {
            this.ServiceID = ServiceID;
            this.PermissionList = PermissionList;
            this.IdentityWorkID = IdentityWorkID;
        }
    }
}
