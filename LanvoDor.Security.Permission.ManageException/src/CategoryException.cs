using LanvoDor.Common.Library.Public;
using LanvoDor.Common.ManageException;
using LanvoDor.Common.ManageException.Exceptions;
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Permission.ManageException
{
    /// <summary>
    /// Error for category management. Each getDefault overload returns this same type, so a catch
    /// on CategoryException also catches the defaults.
    /// </summary>
    public class CategoryException : SecurityException
    {
        public CategoryException()
        {
        }

        public CategoryException(string code, string message) : base(code, message)
        {
        }

        public CategoryException(string code, string message, Exception innerException) : base(code, message, innerException)
        {
        }

        protected CategoryException(string code, SerializationInfo info, StreamingContext context) : base(code, info, context)
        {
        }

        public override string baseMessage => "Error en gestión de categorías";

        /// <summary>
        /// Reads only baseMessage and the given method, so it can be called on a parameterless
        /// instance. The original cause is kept as the inner exception.
        /// </summary>
        public override BaseException getDefault(MethodBase methodBase, Exception innerException)
        {
            return new CategoryException(HashUtils.getHash(methodBase), baseMessage, innerException);
        }

        public override BaseException getDefault(MethodBase methodBase)
        {
            return new CategoryException(HashUtils.getHash(methodBase), baseMessage);
        }

        public override BaseException getDefault(MethodBase methodBase, string message)
        {
            return new CategoryException(HashUtils.getHash(methodBase), message);
        }
    }
}
