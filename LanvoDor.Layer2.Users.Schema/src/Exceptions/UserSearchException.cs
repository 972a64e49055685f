using LanvoDor.Common.ManageException;
using System;

namespace LanvoDor.Layer2.Users.Schema.Exceptions
{
    /// <summary>
    /// Clase base de la que derivan las excepciones de búsqueda de usuarios
    /// </summary>
    public class UserSearchException : BaseException
    {
        /// <summary>
        /// Public, so callers can compare with it; always sent with code 500.
        /// </summary>
        public const String GENERAL_MESSAGE = "Ha ocurrido un error no controlado, vuelva a intentarlo más tarde.";
        
        /// <summary>
        /// Constructor por default
        /// </summary>
        /// <param name="method">Método de la excepción</param>
        public UserSearchException(string method)
            : base(method, GENERAL_MESSAGE, 500)
        { }
    }
}
