using LanvoDor.Common.Library.Public;
using LanvoDor.Common.ManageException;
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace LanvoDor.Identity.ManageException
{
    /// <summary>
    /// Exception for user-instance links. Its constructors mirror InstanceException, and the
    /// MethodBase forms hash the caller into the code.
    /// </summary>
    public class UserInstanceException : BaseException
    {
        public UserInstanceException() : base() { }
        /// <summary>
        /// errorcode goes first when an inner exception is given and last otherwise, matching the
        /// base overloads.
        /// </summary>
        public UserInstanceException(int errorcode, MethodBase methodBase, string message, Exception inner) : base(errorcode, HashUtils.getHash(methodBase), message, inner) { }
        public UserInstanceException(int errorcode, MethodBase methodBase, string message) : base(HashUtils.getHash(methodBase), message, errorcode) { }
        public UserInstanceException(string code, string message) : base(code, message) { }
        public UserInstanceException(string code, string message, Exception innerEx) : base(code, message, innerEx) { }
        public UserInstanceException(int errorcode, string code, string message) : base(code, message, errorcode) { }
        public UserInstanceException(int errorcode, string code, string message, Exception innerException) : base(errorcode, code, message, innerException) { }
        protected UserInstanceException(string code, SerializationInfo info, StreamingContext context) : base(code, info, context) { }

        public override string baseMessage => "Error en gestión de instancias de usuario";

        public override BaseException getDefault(MethodBase methodBase, Exception innerException)
        {
            return new IdentityException(HashUtils.getHash(methodBase), baseMessage, innerException);
        }

        public override BaseException getDefault(MethodBase methodBase)
        {
            return new UserInstanceException(HashUtils.getHash(methodBase), baseMessage);
        }

        public override BaseException getDefault(MethodBase methodBase, string message)
        {
            return new UserInstanceException(HashUtils.getHash(methodBase), message);
        }
        /// <summary>
        /// Passes the numeric errorcode through. The other default overloads build the error from
        /// the hashed code and a message only.
        /// </summary>
        public override BaseException getDefault(MethodBase methodBase, string message, int errorcode)
        {
            return new UserInstanceException(errorcode, HashUtils.getHash(methodBase), message);
        }
    }
}
