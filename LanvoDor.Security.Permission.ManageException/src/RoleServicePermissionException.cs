using LanvoDor.Common.Library.Public;
using LanvoDor.Common.ManageException;
using LanvoDor.Common.ManageException.Exceptions;
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Permission.ManageException
{
    /// <summary>
    /// Error for relating a role to a service's permissions. All defaults keep this type.
    /// </summary>
    public class RoleServicePermissionException : SecurityException
    {
        public RoleServicePermissionException()
        {
        }

        public RoleServicePermissionException(string code, string message) : base(code, message)
        {
        }

        public RoleServicePermissionException(string code, string message, Exception innerException) : base(code, message, innerException)
        {
        }

        /// <summary>
        /// Protected, so it is reached only from derived types. It passes the code and the
        /// serialization data to the base.
        /// </summary>
        protected RoleServicePermissionException(string code, SerializationInfo info, StreamingContext context) : base(code, info, context)
        {
        }

        public override string baseMessage => "Error en la gestión de relación de un rol con los permisos de un servicio";

        public override BaseException getDefault(MethodBase methodBase, Exception innerException)
        {
            return new RoleServicePermissionException(HashUtils.getHash(methodBase), baseMessage, innerException);
        }

        public override BaseException getDefault(MethodBase methodBase)
        {
            return new RoleServicePermissionException(HashUtils.getHash(methodBase), baseMessage);
        }

        public override BaseException getDefault(MethodBase methodBase, string message)
        {
            // The code still comes from the method, and only baseMessage is swapped for the
            // caller's text.
            return new RoleServicePermissionException(HashUtils.getHash(methodBase), message);
        }
    }
}
