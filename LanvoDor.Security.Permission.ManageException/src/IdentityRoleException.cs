using LanvoDor.Common.Library.Public;
using LanvoDor.Common.ManageException;
using LanvoDor.Common.ManageException.Exceptions;
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Permission.ManageException
{
    /// <summary>
    /// Error for relating a role to an identity. All getDefault overloads return this type.
    /// </summary>
    public class IdentityRoleException : SecurityException
    {
        public IdentityRoleException()
        {
        }

        public IdentityRoleException(string code, string message) : base(code, message)
        {
        }

        public IdentityRoleException(string code, string message, Exception innerException) : base(code, message, innerException)
        {
        }

        protected IdentityRoleException(string code, SerializationInfo info, StreamingContext context) : base(code, info, context)
        {
        }

        public override string baseMessage => "Error en la gestión de relación un rol con una identidad";

        public override BaseException getDefault(MethodBase methodBase, Exception innerException)
        {
            // Keeps the failing call's exception as the inner exception so its stack is not lost.
            // The code comes from HashUtils.getHash on the method.
            return new IdentityRoleException(HashUtils.getHash(methodBase), baseMessage, innerException);
        }

        public override BaseException getDefault(MethodBase methodBase)
        {
            return new IdentityRoleException(HashUtils.getHash(methodBase), baseMessage);
        }

        public override BaseException getDefault(MethodBase methodBase, string message)
        {
            // A custom message replaces baseMessage.
            return new IdentityRoleException(HashUtils.getHash(methodBase), message);
        }
    }
}
