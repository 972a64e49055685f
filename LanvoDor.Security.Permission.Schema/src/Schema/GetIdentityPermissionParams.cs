using LanvoDor.Common.Base.Schema.Parameters.Base;
using System;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Permission.Schema
{
    /// <summary>
    /// Note the property is IdentityId, not IdentityID as in the other contracts.
    /// </summary>
    [DataContract]
    [Serializable]
    public class GetIdentityPermissionParams:IdentityWorkParams
    {
        /// <summary>
        /// Obtiene o establece el identificador de la Identidad
        /// </summary>
        /// <value>
        /// El identificador de la Identidad
        /// </value>
        [DataMember]
        public Guid IdentityId
        {
            get;
            set;
        }
    }
}
