using LanvoDor.Common.Library.Public;
using LanvoDor.Common.ManageException;
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace LanvoDor.Identity.ManageException
{
    /// <summary>
    /// Identity-provider exception. It has no numeric errorcode constructors, so its code comes
    /// only from a string or a method hash.
    /// </summary>
    public class IdentityProviderException : BaseException
    {
        public IdentityProviderException() : base() { }
        public IdentityProviderException(string code, string message) : base(code, message) { }
        public IdentityProviderException(string code, string message, Exception innerException)
           : base(code, message, innerException)
        { }

        protected IdentityProviderException(string code, SerializationInfo info, StreamingContext context)
            : base(code, info, context)
        { }

        public override string baseMessage => "Error en el proveedor de identidad";

        /// <summary>
        /// The default errors carry "Error en el proveedor de identidad" with the hashed caller as
        /// code. Only the message overload changes the text.
        /// </summary>
        public override BaseException getDefault(MethodBase methodBase, Exception innerException)
        {
            return new IdentityProviderException(HashUtils.getHash(methodBase), baseMessage, innerException);
        }

        public override BaseException getDefault(MethodBase methodBase)
        {
            return new IdentityProviderException(HashUtils.getHash(methodBase), baseMessage);
        }

        public override BaseException getDefault(MethodBase methodBase, string message)
        {
            return new IdentityProviderException(HashUtils.getHash(methodBase), message);
        }
    }
}
