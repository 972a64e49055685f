using LanvoDor.Common.Library.Public;
using LanvoDor.Common.ManageException;
using LanvoDor.Common.ManageException.Exceptions;
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Permission.ManageException
{
    /// <summary>
    /// Error for permission policy management. Each default is a new instance of this type.
    /// </summary>
    public class PermissionPolicyException : SecurityException
    {
        public PermissionPolicyException()
        {
        }

        public PermissionPolicyException(string code, string message) : base(code, message)
        {
        }

        public PermissionPolicyException(string code, string message, Exception innerException) : base(code, message, innerException)
        {
        }

        /// <summary>
        /// Protected, so only derived types reach it. It forwards the code with the serialization
        /// data to the base.
        /// </summary>
        protected PermissionPolicyException(string code, SerializationInfo info, StreamingContext context) : base(code, info, context)
        {
        }

        public override string baseMessage => "Error en la gestión de políticas de los permisos.";

        public override BaseException getDefault(MethodBase methodBase, Exception innerException)
        {
            return new PermissionPolicyException(HashUtils.getHash(methodBase), baseMessage, innerException);
        }

        public override BaseException getDefault(MethodBase methodBase)
        {
            return new PermissionPolicyException(HashUtils.getHash(methodBase), baseMessage);
        }

        public override BaseException getDefault(MethodBase methodBase, string message)
        {
            // Replaces baseMessage with the caller's text, while the code still comes from the
            // method.
            return new PermissionPolicyException(HashUtils.getHash(methodBase), message);
        }
    }
}
