using LanvoDor.Common.Library.Public;
using LanvoDor.Common.ManageException;
using LanvoDor.Common.ManageException.Exceptions;
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Permission.ManageException
{
    /// <summary>
    /// Error for permission management. getDefault always yields a new PermissionException, never
    /// this instance.
    /// </summary>
    public class PermissionException : SecurityException
    {
        public PermissionException()
        {
        }

        public PermissionException(string code, string message) : base(code, message)
        {
        }

        public PermissionException(string code, string message, Exception innerException) : base(code, message, innerException)
        {
        }

        protected PermissionException(string code, SerializationInfo info, StreamingContext context) : base(code, info, context)
        {
        }

        public override string baseMessage => "Error en la gestión de permisos.";

        public override BaseException getDefault(MethodBase methodBase, Exception innerException)
        {
            // Callable on a parameterless instance, since it reads only baseMessage. The cause is
            // kept as the inner exception.
            return new PermissionException(HashUtils.getHash(methodBase), baseMessage, innerException);
        }

        public override BaseException getDefault(MethodBase methodBase)
        {
            return new PermissionException(HashUtils.getHash(methodBase), baseMessage);
        }

        public override BaseException getDefault(MethodBase methodBase, string message)
        {
            // Uses the caller's text in place of baseMessage.
            return new PermissionException(HashUtils.getHash(methodBase), message);
        }
    }
}
