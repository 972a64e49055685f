using LanvoDor.Common.ManageException;
using System;

namespace LanvoDor.Layer2.Users.Schema.Exceptions
{
    /// <summary>
    /// Excepción en Borrado de Usuario
    /// </summary>
    public class UserDeleteException : BaseException
    {
        private const string GENERAL_MESSAGE = "Ha ocurrido un error no controlado al intentar eliminar el usuario.";
        private const int EC_UNCONTROLLEDERROR = 500;

        #region ErrorCodes
        /// <summary>
        /// 5002 is also EC_PROVIDER_LICENSING in other exceptions, so the type is needed to read
        /// the code.
        /// </summary>
        public const int GRANTEDENABLEDERRORCODE = 5002;
        public const int INCONSISTENTGRANTEDERRORCODE = 5003;
        public const int INCONSISTENTUSERINSTANCEERRORCODE = 5004;
        public const int INSTANCESENABLEDERRORCODE = 5005;
        /// <summary>
        /// Goes with ALLINSTANCESMESSAGE, which callers fill in with string.Format through its {0}
        /// placeholder.
        /// </summary>
        public const int ALLINSTANCESERRORCODE = 5006;
        #endregion

        #region Mensajes de error
        public const String GRANTEDENABLED = "No se puede eliminar un usuario activo";
        public const String IDENTITYLICENSINGINCONSNSTENSEMESSAGE = "No es posible eliminar al usuario por problemas de inconsistencia en su licencia";
        /// <summary>
        /// Ends in ": " so that callers can append the instance list.
        /// </summary>
        public const String INSTANCESENABLEDMESSAGE = "Es necesario deshabilitar las siguientes instancias para poder eliminarlas: ";
        public const String ALLINSTANCESMESSAGE = "Es necesario que elimines el usuario de todas las empresas, debido a que fue previamente invitado a colaborar en todas las empresas para la(s) aplicacion(es): {0}.";
        #endregion

        /// <summary>
        /// Constructor por default
        /// </summary>
        /// <param name="code">Codigo de error</param>
        /// <param name="method">Metodo que inserto la excepción</param>
        /// <param name="message">Mensaje de la excepción</param>
        /// <param name="innerex">Excepción interna que genero el error </param>
        public UserDeleteException(int code, string method, string message, Exception innerex)
            : base(code, method, message, innerex)
        { }

        /// <summary>
        /// Constructor por default
        /// </summary>
        /// <param name="method">Método de la excepción</param>
        /// <param name="message">Mensaje de la excepción</param>
        public UserDeleteException(string method, string message)
            : base(method, message, EC_UNCONTROLLEDERROR)
        { }

        /// <summary>
        /// Constructor por default
        /// </summary>
        /// <param name="method">Método de la excepción</param>
        public UserDeleteException(string method)
            : base(method, GENERAL_MESSAGE, EC_UNCONTROLLEDERROR)
        { }
    }
}
