using System;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Permission.Schema
{
    [DataContract]
    public class GettingIdentityPermissionsParams : GettingPermissionsBase
    {

        /// <summary>
        /// Needed for callers that build the object and set properties afterwards.
        /// </summary>
        public GettingIdentityPermissionsParams()
        {

        }

        /// <summary>
        /// Constructor de parámetros.
        /// </summary>
        /// <param name="identityID">Id de la Identidad a la cual se le consultaran sus Permisos</param>
        /// <param name="serviceID">Id del Servicio al cual se le consultaran los Permisos</param>
        public GettingIdentityPermissionsParams(Guid identityID, Guid ResourceID,Guid serviceID,Guid OwnerID):base(identityID, ResourceID, serviceID, OwnerID)
        {
        }
    }
}
