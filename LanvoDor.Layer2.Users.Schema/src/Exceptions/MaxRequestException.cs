using LanvoDor.Common.ManageException;
using System;

namespace LanvoDor.Layer2.Users.Schema.Exceptions
{
    /// <summary>
    /// Excepción de "Máximo de solicitudes superado"
    /// </summary>
    public class MaxRequestException : BaseException
    {
        /// <summary>
        /// Used when only the method name is given.
        /// </summary>
        private const string GENERAL_MESSAGE = "Se ha superado el máximo de solicitudes disponibles para esta operación.";

        #region BasesSProcedures
        private const string BASEMESSAGE = "Superado máximo de solicudes";
        /// <summary>
        /// This overload takes no code, so the limit error comes out as 500 unless the caller
        /// passes one.
        /// </summary>
        private const int EC_UNCONTROLLEDERROR = 500;
        #endregion

        
        /// <summary>
        /// Constructor por default
        /// </summary>
        /// <param name="code">Codigo de error</param>
        /// <param name="method">Metodo que inserto la excepción</param>
        /// <param name="message">Mensaje de la excepción</param>
        public MaxRequestException(int code, string method, string message)
            : this(code, method, message, null)
        {

        }

        /// <summary>
        /// Constructor por default
        /// </summary>
        /// <param name="code">Codigo de error</param>
        /// <param name="method">Metodo que inserto la excepción</param>
        /// <param name="message">Mensaje de la excepción</param>
        /// <param name="innerex">Excepción interna que genero el error</param>
        public MaxRequestException(int code, string method, string message, Exception innerex)
            : base(code, method, message, innerex)
        { }

        /// <summary>
        /// Constructor por default
        /// </summary>
        /// <param name="method">Método de la excepción</param>
        /// <param name="message">Mensaje de la excepción</param>
        public MaxRequestException(string method, string message)
            : base(method, message, EC_UNCONTROLLEDERROR)
        { }

        /// <summary>
        /// Constructor por default
        /// </summary>
        /// <param name="method">Método de la excepción</param>
        public MaxRequestException(string method)
            : base(method, GENERAL_MESSAGE, EC_UNCONTROLLEDERROR)
        { }
    }
}
