using LanvoDor.Common.ManageException;
using System;

namespace LanvoDor.Layer2.Users.Schema.Exceptions
{
    /// <summary>
    /// Clase base de la que derivan las excepciones de registro de usuario
    /// </summary>
    public class AccountException : BaseException
    {
        /// <summary>
        /// Used as the message when only the method name is given.
        /// </summary>
        private const string GENERAL_MESSAGE = "Ha ocurrido un error no controlado en el registro del usuario.";

        #region BasesSProcedures
        /// <summary>
        /// Declared but never read in this class.
        /// </summary>
        private const string BASEMESSAGE = "Error en gestión de registro";
        /// <summary>
        /// Code for both constructors that take no explicit code.
        /// </summary>
        private const int EC_UNCONTROLLEDERROR = 500;
        #endregion

        #region BaseMEssages
        /// <summary>
        /// Public codes for callers to pass to the constructor that takes a code; this class does
        /// not use them itself.
        /// </summary>
        public const int EC_INPUT_VALIDATION = 400;
        public const int EC_PROVIDER_IDENTITY = 5001;
        public const int EC_PROVIDER_LICENSING = 5002;
        #endregion


        /// <summary>
        /// Constructor por default
        /// </summary>
        /// <param name="code">Codigo de error</param>
        /// <param name="method">Metodo que inserto la excepción</param>
        /// <param name="message">Mensaje de la excepción</param>
        /// <param name="innerex">Excepción interna que genero el error </param>
        public AccountException(int code, string method, string message, Exception innerex)
            : base(code, method, message, innerex)
        { }

        /// <summary>
        /// Constructor por default
        /// </summary>
        /// <param name="method">Método de la excepción</param>
        /// <param name="message">Mensaje de la excepción</param>
        public AccountException(string method, string message)
            : base(method, message, EC_UNCONTROLLEDERROR)
        { }

        /// <summary>
        /// Constructor por default
        /// </summary>
        /// <param name="method">Método de la excepción</param>
        public AccountException(string method)
            : base(method, GENERAL_MESSAGE, EC_UNCONTROLLEDERROR)
        { }        
    }
}
