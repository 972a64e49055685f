using LanvoDor.Common.Library.Public;
using LanvoDor.Common.ManageException;
using LanvoDor.Common.ManageException.Exceptions;
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Permission.ManageException
{
    /// <summary>
    /// Error for relating an identity to a service's permissions. Defaults stay this type, so
    /// existing catch blocks still match.
    /// </summary>
    public class IdentityServicePermissionException : SecurityException
    {
        public IdentityServicePermissionException()
        {
        }

        public IdentityServicePermissionException(string code, string message) : base(code, message)
        {
        }

        public IdentityServicePermissionException(string code, string message, Exception innerException) : base(code, message, innerException)
        {
        }

        protected IdentityServicePermissionException(string code, SerializationInfo info, StreamingContext context) : base(code, info, context)
        {
        }

        /// <summary>
        /// Shared text of the first two overloads. Changing it changes every default error of this
        /// type.
        /// </summary>
        public override string baseMessage => "Error en la gestión de relación de una identidad con los permisos de un servicio";

        public override BaseException getDefault(MethodBase methodBase, Exception innerException)
        {
            return new IdentityServicePermissionException(HashUtils.getHash(methodBase), baseMessage, innerException);
        }

        public override BaseException getDefault(MethodBase methodBase)
        {
            return new IdentityServicePermissionException(HashUtils.getHash(methodBase), baseMessage);
        }

        public override BaseException getDefault(MethodBase methodBase, string message)
        {
            // Only the message differs from the default, and no inner exception is carried.
            return new IdentityServicePermissionException(HashUtils.getHash(methodBase), message);
        }
    }
}
