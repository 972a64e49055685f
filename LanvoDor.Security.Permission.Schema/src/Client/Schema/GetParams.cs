using System;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Permission.Client.Schema
{
    /// <summary>
    /// Query request; it has no parameterless constructor, and DataContractSerializer does not need
    /// one because it does not run constructors.
    /// </summary>
    [DataContract]
    public class GetParams 
    {
        /// <summary>
        /// Constructor de Parámetros
        /// </summary>
        /// <param name="Expression">Consulta a Realilzar</param>
        public GetParams(string Expression)
        {
            // IdentityWorkID keeps its default Guid.Empty when this overload is used.
            this.Expression = Expression;
        }

        /// <summary>
        /// Constructor de Parámetrr=os
        /// </summary>
        /// <param name="Expression">Consulta a Realilzar</param>
        /// <param name="IdentityWorkID">Identificador de trabajo de Usuario Actual</param>
        public GetParams(string Expression, Guid IdentityWorkID)
        {
            // Both values are stored unchanged; nothing checks Expression for null or empty.
            this.Expression = Expression;
            this.IdentityWorkID = IdentityWorkID;
        }

        #region Getter/Setter

        /// <summary>
        /// Obtiene o establece la expresión a realizar
        /// </summary>
        /// <value>
        /// La expresión a realizar
        /// </value>
        [DataMember]
        public string Expression
        {
            get;
            set;
        }

        /// <summary>
        /// Obtiene o establece el identificador relacionado con el trabajo del
        /// Usuario Actual
        /// </summary>
        /// <value>
        /// Identidad del trabajo del Usuario Actual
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
