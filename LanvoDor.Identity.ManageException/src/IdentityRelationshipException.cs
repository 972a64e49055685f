using LanvoDor.Common.Library.Public;
using LanvoDor.Common.ManageException;
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace LanvoDor.Identity.ManageException
{
    /// <summary>
    /// Exception for relationships between identities. Its codes come from a string or from a hash
    /// of the calling method.
    /// </summary>
    public class IdentityRelationshipException : BaseException
    {
        public IdentityRelationshipException() : base() { }
        public IdentityRelationshipException(string code, string message) : base(code, message) { }
        public IdentityRelationshipException(string code, string message, Exception innerException)
           : base(code, message, innerException)
        { }

        protected IdentityRelationshipException(string code, SerializationInfo info, StreamingContext context)
            : base(code, info, context)
        { }

        public override string baseMessage => "Error en la relación de identidades";

        /// <summary>
        /// The default errors use "Error en la relación de identidades" unless a message is given.
        /// The code is always the hash of methodBase.
        /// </summary>
        public override BaseException getDefault(MethodBase methodBase, Exception innerException)
        {
            return new IdentityRelationshipException(HashUtils.getHash(methodBase), baseMessage, innerException);
        }

        public override BaseException getDefault(MethodBase methodBase)
        {
            return new IdentityRelationshipException(HashUtils.getHash(methodBase), baseMessage);
        }

        public override BaseException getDefault(MethodBase methodBase, string message)
        {
            return new IdentityRelationshipException(HashUtils.getHash(methodBase), message);
        }
    }
}
