using LanvoDor.Common.Library.Public;
using LanvoDor.Common.ManageException;
using LanvoDor.Common.ManageException.Exceptions;
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Permission.ManageException
{
    /// <summary>
    /// Error for relating a service to permissions. Defaults stay this type.
    /// </summary>
    public class ServicePermissionException : SecurityException
    {
        public ServicePermissionException()
        {
        }

        public ServicePermissionException(string code, string message) : base(code, message)
        {
        }

        public ServicePermissionException(string code, string message, Exception innerException) : base(code, message, innerException)
        {
        }

        protected ServicePermissionException(string code, SerializationInfo info, StreamingContext context) : base(code, info, context)
        {
        }

        public override string baseMessage => "Error en la gestión de relación de un servicio con los permisos";

        public override BaseException getDefault(MethodBase methodBase, Exception innerException)
        {
            // Callable on a parameterless instance, since only baseMessage is read. The cause is
            // kept as the inner exception.
            return new ServicePermissionException(HashUtils.getHash(methodBase), baseMessage, innerException);
        }

        public override BaseException getDefault(MethodBase methodBase)
        {
            return new ServicePermissionException(HashUtils.getHash(methodBase), baseMessage);
        }

        public override BaseException getDefault(MethodBase methodBase, string message)
        {
            // The caller's message replaces baseMessage, and the code is still taken from the
            // method.
            return new ServicePermissionException(HashUtils.getHash(methodBase), message);
        }
    }
}
