/*
 * Builds a permission-denied exception carrying code 401 and a fixed message, optionally extended
 * with caller text.
 */
namespace LanvoDor.Layer2.Users.Schema
{
    /// <summary>
    /// Excepción de no tiene permisos.
    /// </summary>
    public class InvalidPermissionException : BaseException
    {
        public const int ERRORCODE = 401;
        public const string MESSAGE = "No cuentas con permisos necesarios para realizar esta acción.";

        public InvalidPermissionException(string method)
            : base(method, MESSAGE, ERRORCODE)
        { }

        /// <summary>
        /// additionalInfo is appended with no separator, so callers supply any leading space.
        /// </summary>
        public InvalidPermissionException(string method, string additionalInfo)
            : base(method, MESSAGE + additionalInfo, ERRORCODE)
        { }
    }
}
