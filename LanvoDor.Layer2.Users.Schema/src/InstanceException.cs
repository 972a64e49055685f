using System;
using System.Reflection;
using System.Runtime.Serialization;
using LanvoDor.Common.Library.Public;
using LanvoDor.Common.ManageException;

namespace LanvoDor.Layer2.Users.Schema
{
    /// <summary>
    /// Error raised when creating a customer instance fails. The constants hold HTTP-style values
    /// and step codes numbered from 1001.
    /// </summary>
    public class InstanceException : BaseException
    {
        public const int UNHANDLED_EXCEPTION_CODE = 500;
        public const int NOVALIDITY_CODE = 552;
        public const int INVALIDPARAMS_CODE = 400;
        public const int URI_INVALID = 404;

        public const int CREATE_INSTANCE = 1001;
        public const int IDENTITY_ROLE_CODE = 1002;
        public const int GRANTS_TO_INSTANCE = 1003;
        public const int CONSUME_LICENSE = 1004;
        public const int CREATE_ELASTIC_DB = 1005;
        public const int CREATE_ADD = 1006;
        public const int GET_LICENSE_CODE = 1007;

        /// <summary>
        /// This has the same value as URI_INVALID, so the two cannot both be case labels in one
        /// switch.
        /// </summary>
        public const int NOTFOUNDERRORCODE = 404;
        
        public InstanceException()
        {
        }

        public InstanceException(string code, string message)
            : base(code, message)
        {
        }
        public InstanceException(string code, string message, Exception innerException)
            : base(code, message, innerException)
        {
        }
        public InstanceException(int errorcode, string code, string message, Exception innerException)
            : base(errorcode, code, message, innerException)
        {
        }
        protected InstanceException(string code, SerializationInfo info, StreamingContext context)
            : base (code, info, context)
        {
        }

        /// <summary>
        /// Default message for the getDefault overloads that take no message of their own.
        /// </summary>
        public override string baseMessage => "Error general en la creación de instancias";

        /// <summary>
        /// The code string is HashUtils.getHash of the given method, so callers pass the method in
        /// which the error arose.
        /// </summary>
        public override BaseException getDefault(MethodBase methodBase, Exception innerException)
        {
            return new InstanceException(HashUtils.getHash(methodBase), baseMessage, innerException);
        }

        public override BaseException getDefault(MethodBase methodBase, string message)
        {
            return new InstanceException(HashUtils.getHash(methodBase), message);
        }

        public override BaseException getDefault(MethodBase methodBase)
        {
            return new InstanceException(HashUtils.getHash(methodBase), baseMessage);
        }
    }
}
