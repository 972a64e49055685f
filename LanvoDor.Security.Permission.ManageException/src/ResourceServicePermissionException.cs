using LanvoDor.Common.Library.Public;
using LanvoDor.Common.ManageException;
using LanvoDor.Common.ManageException.Exceptions;
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Permission.ManageException
{
    /// <summary>
    /// Error for relating a resource and an identity to a service's permissions. Every getDefault
    /// returns this type.
    /// </summary>
    public class ResourceServicePermissionException : SecurityException
    {
        public ResourceServicePermissionException()
        {
        }

        public ResourceServicePermissionException(string code, string message) : base(code, message)
        {
        }

        public ResourceServicePermissionException(string code, string message, Exception innerException) : base(code, message, innerException)
        {
        }

        protected ResourceServicePermissionException(string code, SerializationInfo info, StreamingContext context) : base(code, info, context)
        {
        }

        /// <summary>
        /// Shared default text. Editing it changes the message of all defaults built without a
        /// custom message.
        /// </summary>
        public override string baseMessage => "Error en la gestión de relación de un recurso e identidad con los permisos de un servicio";

        public override BaseException getDefault(MethodBase methodBase, Exception innerException)
        {
            // Keeps the original exception as the inner exception. The code is derived from the
            // method passed in.
            return new ResourceServicePermissionException(HashUtils.getHash(methodBase), baseMessage, innerException);
        }

        public override BaseException getDefault(MethodBase methodBase)
        {
            return new ResourceServicePermissionException(HashUtils.getHash(methodBase), baseMessage);
        }

        public override BaseException getDefault(MethodBase methodBase, string message)
        {
            return new ResourceServicePermissionException(HashUtils.getHash(methodBase), message);
        }
    }
}
