using LanvoDor.Common.ManageException;
using System;

namespace LanvoDor.Layer2.Users.Schema.Exceptions
{
    /// <summary>
    /// Excepción de "Parámetro inválido"
    /// </summary>
    public class InvalidParameterException : BaseException
    {
        /// <summary>
        /// Same 400 code as the EC_INPUT_VALIDATION constants.
        /// </summary>
        private const int ERRORCODE = 400;
        private const string BASEMESSAGE = "Error en alguno de los parámetros de entrada";
        private string _paramName;

        ///<inheritdoc/>
        public override string baseMessage
        {
            get
            {
                // Fixed base text, separate from the formatted detail.
                return InvalidParameterException.BASEMESSAGE;
            }
        }

        /// <summary>
        /// Nombre del parámetro a buscar plano en la excepción.
        /// </summary>
        public string ParamName
        {
            get { return _paramName; }
            set { _paramName = value; }
        }

        /// <summary>
        /// Constructor de la excepción
        /// </summary>
        /// <param name="method">Metodo donde se provoca la excepción</param>
        /// <param name="parametername">Nombre del parametro</param>
        /// <param name="error">Mensaje de detalle</param>
        public InvalidParameterException(String method, String parametername, String error)
            : base(method, String.Format("Error al validar {0}. {1}", parametername, error), ERRORCODE)
        {
            // Kept apart from the formatted message so callers can read the name directly.
            _paramName = parametername;
        }

    }
}
