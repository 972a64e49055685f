using System;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Permission.Client.Schema
{
    /// <summary>
    /// ServiceID is a field while IdentityWorkID is a property; both are data members.
    /// </summary>
    [DataContract]
    public class GetPermissionFromServiceParams
    {
        #region Getter/Setter

        /// <summary>
        /// Identificador del Servicio
        /// </summary>
        /// <value>
        /// identificador del servicio
        /// </value> 
        [DataMember]
        public Guid ServiceID;

        /// <summary>
        /// Identificador de trabajo de Usuario Actual
        /// </summary>
        /// <value>
        /// Identificador de trabajo de Usuario Actual
        /// </value>
        [DataMember]
        public Guid IdentityWorkID
        {
            get;
            set;
        }

        #endregion
    }
}
