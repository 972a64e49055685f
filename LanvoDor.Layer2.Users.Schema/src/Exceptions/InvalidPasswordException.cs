using LanvoDor.Common.ManageException;
using System;

namespace LanvoDor.Layer2.Users.Schema.Exceptions
{
    /// <summary>
    /// Excepción de "Contraseña inválida"
    /// </summary>
    public class InvalidPasswordException : BaseException
    {
        /// <summary>
        /// Every instance of this exception carries code 408.
        /// </summary>
        private const int ERRORCODE = 408;
        private const string BASEMESSAGE = "La contraseña especificada no cumple con las políticas de contraseña.";

        ///<inheritdoc/>
        public override string baseMessage
        {
            get
            {
                // The policy text is fixed; the caller's detail goes into the message.
                return BASEMESSAGE;
            }
        }

        /// <summary>
        /// Constructor de la excepción
        /// </summary>
        /// <param name="method">Metodo donde se provoca la excepción</param>
        /// <param name="detail">Mensaje de detalle</param>
        public InvalidPasswordException(String method, String detail)
            : base(method, detail, ERRORCODE)
        {
        }
    }
}
