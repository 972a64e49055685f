using LanvoDor.Common.Library.Public;
using LanvoDor.Common.ManageException;
using LanvoDor.Common.ManageException.Exceptions;
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Permission.ManageException
{
    /// <summary>
    /// Error for relating a category to other categories. Defaults built here are again
    /// CategoryTreeException.
    /// </summary>
    public class CategoryTreeException : SecurityException
    {
        public CategoryTreeException()
        {
        }

        public CategoryTreeException(string code, string message) : base(code, message)
        {
        }

        public CategoryTreeException(string code, string message, Exception innerException) : base(code, message, innerException)
        {
        }

        /// <summary>
        /// Protected, so only derived types call it. The code is passed to the base together with
        /// the serialization data.
        /// </summary>
        protected CategoryTreeException(string code, SerializationInfo info, StreamingContext context) : base(code, info, context)
        {
        }

        public override string baseMessage => "Error en la gestión de relación de una categoría con categorías";

        public override BaseException getDefault(MethodBase methodBase, Exception innerException)
        {
            return new CategoryTreeException(HashUtils.getHash(methodBase), baseMessage, innerException);
        }

        public override BaseException getDefault(MethodBase methodBase)
        {
            return new CategoryTreeException(HashUtils.getHash(methodBase), baseMessage);
        }

        public override BaseException getDefault(MethodBase methodBase, string message)
        {
            // Custom text overload: the code still comes from the method, and only baseMessage is
            // replaced.
            return new CategoryTreeException(HashUtils.getHash(methodBase), message);
        }
    }
}
