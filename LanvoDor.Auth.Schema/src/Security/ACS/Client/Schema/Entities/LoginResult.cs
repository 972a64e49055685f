using LanvoDor.Security.Token.Schema;
using LanvoDor.Session.Schema;
using System;
using System.Runtime.Serialization;

namespace LanvoDor.Security.ACS.Client.Schema.Entities
{
    /// <summary>
    /// Resultado del proceso de login
    /// </summary>
    [DataContract, Serializable]
    public class LoginResult
    {
        /// <summary>
        /// Token de acceso
        /// </summary>
        [DataMember]
        public AccessToken AccessToken { get; set; }

        /// <summary>
        /// Sessión
        /// </summary>
        [DataMember]
        public SessionParams Session { get; set; }
    }
}
