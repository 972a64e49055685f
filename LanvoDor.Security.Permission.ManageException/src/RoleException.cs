using LanvoDor.Common.Library.Public;
using LanvoDor.Common.ManageException;
using LanvoDor.Common.ManageException.Exceptions;
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Permission.ManageException
{
    /// <summary>
    /// Error for role management. getDefault builds a fresh RoleException instead of returning this
    /// one.
    /// </summary>
    public class RoleException : SecurityException
    {
        public RoleException()
        {
        }

        public RoleException(string code, string message) : base(code, message)
        {
        }

        public RoleException(string code, string message, Exception innerException) : base(code, message, innerException)
        {
        }

        protected RoleException(string code, SerializationInfo info, StreamingContext context) : base(code, info, context)
        {
        }

        public override string baseMessage => "Error en gestión de roles";

        public override BaseException getDefault(MethodBase methodBase, Exception innerException)
        {
            // Reads only baseMessage, so a parameterless instance can act as the factory. The
            // cause is kept as the inner exception.
            return new RoleException(HashUtils.getHash(methodBase), baseMessage, innerException);
        }

        public override BaseException getDefault(MethodBase methodBase)
        {
            return new RoleException(HashUtils.getHash(methodBase), baseMessage);
        }

        public override BaseException getDefault(MethodBase methodBase, string message)
        {
            // The caller's text replaces baseMessage.
            return new RoleException(HashUtils.getHash(methodBase), message);
        }
    }
}
