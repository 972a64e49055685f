using LanvoDor.Common.ManageException;
using System;

namespace LanvoDor.Layer2.Users.Schema.Exceptions
{
    /// <summary>
    /// Excepción de "Actualización de correo electrónico"
    /// </summary>
    public class MailUpdateException : BaseException
    {
        ///<inheritdoc/>
        public const int ERRORCODE = 6900;
        ///<inheritdoc/>
        public const string BASEMESSAGE = "El correo electrónico especificado es inválido";

        ///<inheritdoc/>
        public const int PASSWORDINVALIDCODE = 6901;
        ///<inheritdoc/>
        public const string PASSWORDINVALIDMESSAGE = "La contraseña del usuario no coincide.";
        ///<inheritdoc/>
        public const string INVALIDEMAILMESSAGE = "El correo electrónico especificado no es valido.";
        ///<inheritdoc/>
        public const string NONCONTROLLEDERRORMESSAGE = "Error no controlado";

        ///<inheritdoc/>
        public const int REQUESTEXPIREDCODE = 6905;
        ///<inheritdoc/>
        public const string REQUESTEXPIREDMESSAGE = "El tiempo de vigencia de la confirmación ha expirado.";


        ///<inheritdoc/>
        public override string baseMessage
        {
            // Fixed base text; overloads carry their own detail and code.
            get
            {
                // The code in the overload with errorCode may be a constant such as
                // PASSWORDINVALIDCODE or REQUESTEXPIREDCODE.
                return BASEMESSAGE;
            }
        }

        /// <summary>
        /// Inicialización de la instancia de la excepción
        /// </summary>
        /// <param name="method">Metodo donde se provocó la excepción</param>
        /// <param name="detail">Detalle de la excepción</param>
        public MailUpdateException(String method, String detail) : 
            base(method, detail, ERRORCODE)
        {
           
        }

        /// <summary>
        /// Inicialización de la instancia de la excepción
        /// </summary>
        /// <param name="method">Metodo donde se provocó la excepción</param>
        /// <param name="errorCode">Código de error</param>
        /// <param name="detail">Detalle de la excepción</param>
        public MailUpdateException(String method, Int32 errorCode, String detail) : 
            base(method, detail, errorCode)
        {
            
        }

        /// <summary>
        /// Inicialización de la instancia de la excepción
        /// </summary>
        /// <param name="method">Metodo donde se provocó la excepción</param>
        public MailUpdateException(String method) : 
            base(method, NONCONTROLLEDERRORMESSAGE, ERRORCODE)
        {
           
        }
    }
}
