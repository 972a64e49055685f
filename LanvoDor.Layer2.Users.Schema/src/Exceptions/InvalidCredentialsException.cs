using LanvoDor.Common.ManageException;

namespace LanvoDor.Layer2.Users.Schema.Exceptions
{
    /// <summary>
    /// Excepción de "Credenciales inválidas"
    /// </summary>
    public class InvalidCredentialsException : BaseException
    {

        /// <summary>
        /// 401 is also InvalidPermissionException's code.
        /// </summary>
        private const int ERRORCODE = 401;
        private const string BASEMESSAGE = "Ocurrió un error al tratar de autenticar";
        /// <summary>
        /// Not used by the constructor, which always sends "Login" as the method.
        /// </summary>
        private const string UNCONTROLLEDERROR = "Error no controlado.";

        /// <summary>
        /// Constructor de la excepción
        /// </summary>
        /// <param name="message">Mensaje de la excepción.</param>
        public InvalidCredentialsException(
            string message)
            : base("Login", message, ERRORCODE)
        {

        }
    }
}
