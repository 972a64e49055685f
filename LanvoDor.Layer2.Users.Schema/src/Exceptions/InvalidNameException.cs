using LanvoDor.Common.ManageException;
using System;

namespace LanvoDor.Layer2.Users.Schema.Exceptions
{
    /// <summary>
    /// Excepción de "Nombre inválido"
    /// </summary>
    public class InvalidNameException : BaseException
    {
        /// <summary>
        /// Every instance of this exception carries code 407.
        /// </summary>
        private const int ERRORCODE = 407;
        private const string BASEMESSAGE = "El nombre ingresado no contiene un formato válido.";
        private string _paramName;

        ///<inheritdoc/>
        public override string baseMessage
        {
            // Fixed base text, separate from the formatted detail.
            get { return BASEMESSAGE; }
        }

        /// <summary>
        /// Nombre del parámetro a buscar plano en la excepción.
        /// </summary>
        public string ParamName
        {
            // Set by the constructor and changeable afterwards.
            get { return _paramName; }
            set { _paramName = value; }
        }

        /// <summary>
        /// Constructor de la excepción
        /// </summary>
        /// <param name="method">Metodo donde se provoca la excepción</param>
        /// <param name="parametername">Nombre del parametro</param>
        /// <param name="error">Mensaje de detalle</param>
        public InvalidNameException(String method, string parametername,  String error)
            : base(method, String.Format("Error al validar {0}. {1}", parametername, error), ERRORCODE)
        {
            // Keeps the bare parameter name, apart from the formatted text, so callers can read it
            // directly.
            _paramName = parametername;
        }
    }
}
