using LanvoDor.Common.Base.Schema.Parameters.Base;
using System;
using System.Runtime.Serialization;
namespace LanvoDor.Security.Permission.Schema
{
    /// <summary>
    /// Parámetros para consultar los permisos de la identidad
    /// </summary>
    [DataContract]
    public class GettingPermissionsBase : IdentityWorkParams
    {
        /// <summary>
        /// Obtiene o establece el identificador del servicio
        /// </summary>
        /// <value>
        /// El identificador del servicio
        /// </value>
        [DataMember]
        public Guid ServiceID { get; set; }

        /// <summary>
        /// Obtiene o establece el identificador de la identidad
        /// </summary>
        /// <value>
        /// El identificador de la identidad
        /// </value>
        [DataMember]
        public Guid IdentityID { get; set; }

        /// <summary>
        /// Leaves every ID at Guid.Empty.
        /// </summary>
        public GettingPermissionsBase()
        {

        }

        /// <summary>
        /// Constructor de parámetros.
        /// </summary>
        /// <param name="identityID">Id de la Identidad a la cual se le consultaran sus Permisos</param>
        /// <param name="serviceID">Id del Servicio al cual se le consultaran los Permisos</param>
        public GettingPermissionsBase(Guid identityID, Guid ResourceID, Guid serviceID, Guid identityWorkID) :
            base(identityWorkID)
        {
            IdentityID = identityID;
            // The base qualifier is not required, since the parameter name differs in case from
            // the property.
            base.ResourceID = ResourceID;
            ServiceID = serviceID;
        }
    }
}
