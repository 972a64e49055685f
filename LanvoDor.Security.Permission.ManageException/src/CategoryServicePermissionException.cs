using LanvoDor.Common.Library.Public;
using LanvoDor.Common.ManageException;
using LanvoDor.Common.ManageException.Exceptions;
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Permission.ManageException
{
    /// <summary>
    /// Error for the relation of categories, services and permissions. The defaults keep this type,
    /// so catching it also catches them.
    /// </summary>
    public class CategoryServicePermissionException : SecurityException
    {
        public CategoryServicePermissionException()
        {
        }

        public CategoryServicePermissionException(string code, string message) : base(code, message)
        {
        }

        public CategoryServicePermissionException(string code, string message, Exception innerException) : base(code, message, innerException)
        {
        }

        protected CategoryServicePermissionException(string code, SerializationInfo info, StreamingContext context) : base(code, info, context)
        {
        }

        /// <summary>
        /// Shared by the first two getDefault overloads. Editing it changes every default message
        /// of this type.
        /// </summary>
        public override string baseMessage => "Error en CategoryServicePermission";

        public override BaseException getDefault(MethodBase methodBase, Exception innerException)
        {
            return new CategoryServicePermissionException(HashUtils.getHash(methodBase), baseMessage, innerException);
        }

        public override BaseException getDefault(MethodBase methodBase)
        {
            return new CategoryServicePermissionException(HashUtils.getHash(methodBase), baseMessage);
        }

        public override BaseException getDefault(MethodBase methodBase, string message)
        {
            // The caller's text replaces baseMessage, and no inner exception is attached.
            return new CategoryServicePermissionException(HashUtils.getHash(methodBase), message);
        }
    }
}
