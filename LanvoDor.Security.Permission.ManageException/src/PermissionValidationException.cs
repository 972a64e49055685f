using LanvoDor.Common.Library.Public;
using LanvoDor.Common.ManageException;
using LanvoDor.Common.ManageException.Exceptions;
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Permission.ManageException
{
    /// <summary>
    /// Raised when access is refused. Defaults keep this type, so callers can tell a denial apart
    /// from other security errors by catching it.
    /// </summary>
    public class PermissionValidationException : SecurityException
    {
        public PermissionValidationException()
        {
        }

        public PermissionValidationException(string code, string message) : base(code, message)
        {
        }

        public PermissionValidationException(string code, string message, Exception innerException) : base(code, message, innerException)
        {
        }

        protected PermissionValidationException(string code, SerializationInfo info, StreamingContext context) : base(code, info, context)
        {
        }

        /// <summary>
        /// Read by the first two overloads, so this text is what a denied caller gets by default.
        /// </summary>
        public override string baseMessage => "Error: Acceso restringido";

        public override BaseException getDefault(MethodBase methodBase, Exception innerException)
        {
            return new PermissionValidationException(HashUtils.getHash(methodBase), baseMessage, innerException);
        }

        public override BaseException getDefault(MethodBase methodBase)
        {
            return new PermissionValidationException(HashUtils.getHash(methodBase), baseMessage);
        }

        public override BaseException getDefault(MethodBase methodBase, string message)
        {
            // Lets a more specific text replace the generic one.
            return new PermissionValidationException(HashUtils.getHash(methodBase), message);
        }
    }
}
