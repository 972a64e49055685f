using System;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Permission.Client.Schema
{
    /// <summary>
    /// Public fields, not properties, carry the data members here; DataContractSerializer
    /// serializes both.
    /// </summary>
    [DataContract]
    public class GetIdentityRoleParams
    {
        /// <summary>
        /// Parametrs de Get Identity Roles
        /// </summary>
        /// <param name="IdentityID">Identity Work ID</param>
        /// <param name="Expression">Query</param>
        public GetIdentityRoleParams(Guid IdentityID, string Expression)
        {
            // IdentityID and Expression are kept exactly as passed; Expression may be null.
            this.IdentityID = IdentityID;
            this.Expression = Expression;
        }

        #region Getter/Setter

        /// <summary>
        /// Identificador de Identidad
        /// </summary>
        /// <value>
        /// Identificador de Identidad
        /// </value>
        [DataMember]
        public Guid IdentityID;

        /// <summary>
        /// Sentencia
        /// </summary>
        /// <value>
        /// Sentencia
        /// </value>
        [DataMember]
        public string Expression;

        #endregion
    }
}
