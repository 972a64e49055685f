using LanvoDor.Common.ManageException;
using System;

namespace LanvoDor.Layer2.Users.Schema.Exceptions
{
    /// <summary>
    /// Excepción de "No se encuentra disponible la actualización de contraseña"
    /// </summary>
    public class PasswordUpdateException : BaseException
    {
        ///<inheritdoc/>
        private const int ERRORCODE = 415;
        ///<inheritdoc/>
        private const string BASEMESSAGE = "No es posible actualizar la contraseña";
        ///<inheritdoc/>
        private const string NONCONTROLLEDERRORMESSAGE = "Error no controlado";

        ///<inheritdoc/>
        public override string baseMessage
        {
            // Every instance of this exception carries code 415 and this base text.
            get
            {
                // Fixed base text, separate from the detail passed in.
                return BASEMESSAGE;
            }
        }

        /// <summary>
        /// Inicialización de la instancia de la excepción
        /// </summary>
        /// <param name="method">Metodo donde se provocó la excepción</param>
        /// <param name="detail">Detalle de la excepción</param>
        public PasswordUpdateException(String method, String detail) :
            base(method, detail, ERRORCODE)
        {

        }

        /// <summary>
        /// Inicialización de la instancia de la excepción
        /// </summary>
        /// <param name="method">Metodo donde se provocó la excepción</param>
        public PasswordUpdateException(String method) :
            base(method, NONCONTROLLEDERRORMESSAGE, ERRORCODE)
        {

        }
    }
}
