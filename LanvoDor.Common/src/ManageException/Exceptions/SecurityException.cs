using System;
using System.Reflection;
using System.Runtime.Serialization;
using LanvoDor.Common.Library.Public;

namespace LanvoDor.Common.ManageException.Exceptions
{
    /// <summary>
    /// Base of the security errors (sessions, tokens, permissions).
    /// </summary>
    [Serializable]
    [DataContract]
    public class SecurityException : BaseException
    {
        public SecurityException() { }
        public SecurityException(string code, string message) : base(code, message) { }
        public SecurityException(string code, string message, Exception innerException) : base(code, message, innerException) { }
        protected SecurityException(string code, SerializationInfo info, StreamingContext context) : base(code, info, context) { }

        /// <summary>
        /// Generic text shown in place of details.
        /// </summary>
        public override string baseMessage => "Error de seguridad. Por favor intente más tarde o contacte a soporte técnico.";

        public override BaseException getDefault(MethodBase methodBase, Exception innerException)
        {
            // The code is the hash of the failing method, so the same method always reports the
            // same code.
            return new SecurityException(HashUtils.getHash(methodBase), baseMessage, innerException);
        }

        public override BaseException getDefault(MethodBase methodBase)
        {
            return new SecurityException(HashUtils.getHash(methodBase), baseMessage);
        }

        /// <summary>
        /// Uses the given message instead of baseMessage; MustNotBeNullOrEmpty passes its message
        /// through here.
        /// </summary>
        public override BaseException getDefault(MethodBase methodBase, string message)
        {
            return new SecurityException(HashUtils.getHash(methodBase), message);
        }
    }
}
