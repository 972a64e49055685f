using LanvoDor.Common.Library.Public;
using LanvoDor.Common.ManageException;
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace LanvoDor.Identity.ManageException
{
    /// <summary>
    /// Instance-management exception. Besides the hashed-method code it can carry a numeric
    /// errorcode from InstanceErrorConstants.
    /// </summary>
    public class InstanceException : BaseException
    {
        public InstanceException() : base() { }
        /// <summary>
        /// Base argument order differs by overload: with an inner exception errorcode goes first,
        /// without it errorcode goes last.
        /// </summary>
        public InstanceException(int errorcode, MethodBase methodBase, string message, Exception inner) : base(errorcode, HashUtils.getHash(methodBase), message, inner) { }
        public InstanceException(int errorcode, MethodBase methodBase, string message) : base(HashUtils.getHash(methodBase), message, errorcode) { }
        public InstanceException(string code, string message) : base(code, message) { }
        public InstanceException(string code, string message, Exception innerEx) : base(code, message, innerEx) { }
        public InstanceException(int errorcode, string code, string message) : base(code, message, errorcode) { }
        public InstanceException(int errorcode, string code, string message, Exception innerException) : base(errorcode, code, message, innerException) { }
        protected InstanceException(string code, SerializationInfo info, StreamingContext context) : base(code, info, context) { }

        public override string baseMessage => "Error en gestión de instancias";

        public override BaseException getDefault(MethodBase methodBase, Exception innerException)
        {
            return new IdentityException(HashUtils.getHash(methodBase), baseMessage, innerException);
        }

        public override BaseException getDefault(MethodBase methodBase)
        {
            return new InstanceException(HashUtils.getHash(methodBase), baseMessage);
        }

        public override BaseException getDefault(MethodBase methodBase, string message)
        {
            return new InstanceException(HashUtils.getHash(methodBase), message);
        }

        /// <summary>
        /// This is the only default overload that keeps the numeric errorcode. The others build the
        /// error from the code and message alone.
        /// </summary>
        public override BaseException getDefault(MethodBase methodBase, string message, int errorcode)
        {
            return new InstanceException(errorcode, HashUtils.getHash(methodBase), message);
        }
    }
}
