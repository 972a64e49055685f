using LanvoDor.Common.Library.Public;
using LanvoDor.Common.ManageException;
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace LanvoDor.Identity.ManageException
{
    /// <summary>
    /// Identity-management exception. Its code string is a hash of the calling method, so the same
    /// method always yields the same code.
    /// </summary>
    public class IdentityException : BaseException
    {
        public IdentityException() : base() { }
        public IdentityException(string code, string message) : base(code, message) { }
        public IdentityException(int errorcode, string code, string message)
           : base(code, message, errorcode)
        { }
        /// <summary>
        /// Hashes the given MethodBase into the code. Callers pass the current method so the code
        /// points back to where the error was raised.
        /// </summary>
        public IdentityException(int errorcode, MethodBase code, string message) : base(HashUtils.getHash(code), message,errorcode) { }
        public IdentityException(string code, string message, Exception innerException)
           : base(code, message, innerException)
        { }

        protected IdentityException(string code, SerializationInfo info, StreamingContext context)
            : base(code, info, context)
        { }

        public override string baseMessage => "Error en gestión de identidades";

        /// <summary>
        /// With no message given, the default errors use baseMessage and the hashed method as code.
        /// The message overload replaces only the text.
        /// </summary>
        public override BaseException getDefault(MethodBase methodBase, Exception innerException)
        {
            return new IdentityException(HashUtils.getHash(methodBase), baseMessage, innerException);
        }

        public override BaseException getDefault(MethodBase methodBase)
        {
            return new IdentityException(HashUtils.getHash(methodBase), baseMessage);
        }

        public override BaseException getDefault(MethodBase methodBase, string message)
        {
            return new IdentityException(HashUtils.getHash(methodBase), message);
        }
    }
}
