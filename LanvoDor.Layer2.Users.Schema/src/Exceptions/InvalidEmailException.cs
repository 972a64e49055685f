using LanvoDor.Common.ManageException;
using System;

namespace LanvoDor.Layer2.Users.Schema.Exceptions
{
    /// <summary>
    /// Excepción de "Correo electrónico inválido"
    /// </summary>
    public class InvalidEmailException : BaseException
    {
        /// <summary>
        /// Every instance of this exception carries code 409.
        /// </summary>
        private const int ERRORCODE = 409;
        private const string BASEMESSAGE = "El correo electrónico especificada es inválido";

        ///<inheritdoc/>
        public override string baseMessage
        {
            get
            {
                // The base message is fixed, while the message passed to the base constructor is
                // the caller's detail.
                return InvalidEmailException.BASEMESSAGE;
            }
        }

        /// <summary>
        /// Constructor de la excepción
        /// </summary>
        /// <param name="method">Metodo donde se provoca la excepción</param>
        /// <param name="detail">Mensaje de detalle</param>
        public InvalidEmailException(String method, String detail)
            : base(method, detail, ERRORCODE)
        {

        }
    }
}
