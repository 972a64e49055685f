/*
 * Defines a generic user exception whose single constructor always uses the general message and
 * code 500; the public code and templates are left for other code to use.
 */
using LanvoDor.Common.ManageException;

namespace LanvoDor.Layer2.Users.Schema.Exceptions
{
    /// <summary>
    /// Excepción genérica de usuario
    /// </summary>
    public class UserGenericException : BaseException
    {
        private const string GENERAL_MESSAGE = "Ha ocurrido un error no controlado.";

        #region BasesSProcedures
        private const string BASEMESSAGE = "Error";
        #endregion

        #region ErrorCodes
        public const int GRANTEDNOTFOUNDERRORCODE = 5001;
        #endregion

        #region Mensajes de error
        /// <summary>
        /// Two-placeholder templates to fill with string.Format; this class never applies them.
        /// </summary>
        public const string GRANTEDNOTFOUND = "El usuario {0} no pertenece al servicio de licencia {1}";
        public const string GRANTEDNOTFOUND2 = "El usuario {0} no pertenece a la licencia {1}";
        #endregion

        public UserGenericException(string method)
            : base(method, GENERAL_MESSAGE, 500)
        { }
    }
}
