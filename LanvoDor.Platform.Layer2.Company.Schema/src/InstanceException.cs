using LanvoDor.Common.Library.Public;
using LanvoDor.Common.ManageException;
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace LanvoDor.Platform.Layer2.Company.Schema
{
    public class InstanceException : BaseException
    {
        #region ErrorCodes
        /// <summary>
        /// URI_INVALID and NOTFOUNDERRORCODE are both 404, so the number alone cannot tell them
        /// apart. Codes from 1001 up are specific to this module, not HTTP.
        /// </summary>
        public const int UNHANDLED_EXCEPTION_CODE = 500;        
        public const int NOVALIDITY_CODE = 552;        
        public const int INVALIDPARAMS_CODE = 400;
        public const int URI_INVALID = 404;
        public const int UNAUTHORIZEDERRORCODE = 403;
        public const int CREATE_INSTANCE = 1001;
        public const int IDENTITY_ROLE_CODE = 1002;
        public const int GRANTS_TO_INSTANCE = 1003;
        public const int CONSUME_LICENSE = 1004;
        public const int CREATE_ELASTIC_DB = 1005;
        public const int CREATE_ADD = 1006;
        public const int GET_LICENSE_CODE = 1007;
        public const int PREVIOUS_DATA_CODE = 1010;
        public const int GRANTS_TO_COMPANY = 1011;
        public const int NOTFOUNDERRORCODE = 404;
        public const int DISABLEERRORCODE = 409;
        public const int ENABLEERRORCODE = 410;
        #endregion ErrorCodes
        /// <summary>
        /// The default exception uses code "Instance" with UNHANDLED_EXCEPTION_CODE.
        /// </summary>
        public InstanceException() : base("Instance", "Error no controlado al ejecutar la acción", UNHANDLED_EXCEPTION_CODE) { }
        /// <summary>
        /// No numeric code is passed, so BaseException decides its value.
        /// </summary>
        public InstanceException(string code, string message) : base(code, message) { }
        public InstanceException(string code, string message, Exception innerException) : base(code, message, innerException) { }
        /// <summary>
        /// Apart from the parameterless constructor, this is the only one that sets a numeric code
        /// together with an inner exception.
        /// </summary>
        public InstanceException(int errorcode, string code, string message, Exception innerException) : base(errorcode, code, message, innerException) { }
        protected InstanceException(string code, SerializationInfo info, StreamingContext context) : base(code, info, context) { }

        public override string baseMessage => "Error general en la creación de instancias";

        public override BaseException getDefault(MethodBase methodBase, Exception innerException)
        {
            // As in CompanyException, the code is derived from the failing method and the message
            // falls back to baseMessage.
            return new InstanceException(HashUtils.getHash(methodBase), baseMessage, innerException);
        }

        public override BaseException getDefault(MethodBase methodBase, string message)
        {
            // The caller's message replaces baseMessage, and no inner exception is kept.
            return new InstanceException(HashUtils.getHash(methodBase), message);
        }

        public override BaseException getDefault(MethodBase methodBase)
        {
            return new InstanceException(HashUtils.getHash(methodBase), baseMessage);
        }
    }
}
