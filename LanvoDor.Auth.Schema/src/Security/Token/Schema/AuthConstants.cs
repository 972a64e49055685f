/*
 * Holds shared text constants for authentication messages, plus one prefix value.
 */
namespace LanvoDor.Security.Token.Schema
{
    public class AuthConstants
    {
        public const string PREFIXLOGINSERVICE = "Ctisei5";

        /// <summary>
        /// Ends in a colon and a space so the missing parameter's name can be appended.
        /// </summary>
        public const string INVALIDPARAMETERERROR = "Es necesario especificar el parámetro: ";

        public const string TOKENVALIDATIONERROR = "Error en validación de token";

        public const string AUTHERROR = "Error al autenticar";

        public const string INVALIDCREDENTIALS = "Nombre de usuario o contraseña incorrectos.";
    }
}
