using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Web;
using System.Text.RegularExpressions;

namespace LanvoDor.Security.Token.Schema
{
    /// <summary>
    /// Token de acceso
    /// </summary>
    [DataContract, Serializable]
    public class AccessToken
    {
        /// <summary>
        /// Identificador de usuario
        /// </summary>
        private string id = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public AccessToken() { }

        /// <summary>
        /// Obtiene o establece el tipo de token
        /// </summary>
        [DataMember]
        public string AccessTokenType { get; set; }

        /// <summary>
        /// When no ID has been set, it is taken from the HTML-decoded RawToken as the 36 characters
        /// that follow the first "uuid:", which is the length of a hyphenated GUID.
        /// </summary>
        [DataMember]
        public string Id
        {
            get
            {
                if (id == null && this.RawToken != null)
                {
                    try
                    {
                        var xu = HttpUtility.HtmlDecode(this.RawToken);
                        // An IndexOutOfRange or ArgumentOutOfRange error from a missing marker or
                        // short text is swallowed, and the getter falls back to null.
                        var xuuid = Regex.Split(xu, "uuid:")[1].Substring(0, 36);

                        // The parsed value is not cached, so every read of Id parses RawToken
                        // again.
                        return xuuid;
                    }
                    catch { }
                }
                return id;
            }
            set { id = value; }
        }

        /// <summary>
        /// Encabezado de autorización
        /// </summary>
        [DataMember]
        public string AuthorizationHeader { get; set; }

        /// <summary>
        /// Identificador del panel que originó la autenticación
        /// </summary>
        [DataMember]
        public Guid IdentityID { get; set; }

        /// <summary>
        /// Tipo de token
        /// </summary>
        [DataMember]
        public TokenTypeCollection.TokenType TokenType { get; set; }

        /// <summary>
        /// Token en formato raw
        /// </summary>
        [DataMember]
        public string RawToken { get; set; }

        /// <summary>
        /// Especifica el audiencia del token.
        /// </summary>
        [DataMember]
        public string Audience { get; set; }

        /// <summary>
        /// Especifica el emisor del token.
        /// </summary>
        [DataMember]
        public string Issuer { get; set; }

        /// <summary>
        /// Especifica el instante a partir del cual el token ya no es válido.
        /// </summary>
        [DataMember]
        public DateTime ExpiresOn { get; set; }

        [DataMember]
        public List<TokenClaim> Claims { get; set; }

        /// <summary>
        /// Compares the current time with ExpiresOn in UTC. ExpiresOn values with an Unspecified
        /// kind are treated as local time by ToUniversalTime.
        /// </summary>
        public bool IsExpired
        {
            get
            {
                return DateTime.UtcNow > this.ExpiresOn.ToUniversalTime();
            }
        }
    }
}
