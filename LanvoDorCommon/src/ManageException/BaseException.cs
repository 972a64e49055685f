using System;
using System.Reflection;
using System.Runtime.Serialization;
using LanvoDor.Common.Library.Public;

namespace LanvoDor.Common.ManageException
{
    /// <summary>
    /// Base of the platform's exceptions: a string Code (the hash of the method that failed) and an
    /// int ErrorCode. Each subclass overrides baseMessage and the getDefault overloads so that a
    /// default error of its own type can be built from the failing method.
    /// </summary>
    [Serializable]
    [DataContract]
    public class BaseException : Exception
    {
        [DataMember]
        public string Code { get; set; }

        [DataMember]
        public int ErrorCode { get; set; }

        public string TransactionID { get; set; }

        /// <summary>
        /// The exception's Message as a data member, since Message itself is not in the contract.
        /// </summary>
        [DataMember]
        public string DataMessage => Message;

        public BaseException() { }

        public BaseException(string code, string message) : base(message)
        {
            Code = code;
        }

        public BaseException(string code, string message, Exception innerException) : base(message, innerException)
        {
            Code = code;
        }

        public BaseException(string code, string message, int errorCode) : base(message)
        {
            Code = code;
            ErrorCode = errorCode;
        }

        public BaseException(int errorCode, string code, string message) : base(message)
        {
            Code = code;
            ErrorCode = errorCode;
        }

        public BaseException(int errorCode, string code, string message, Exception innerException) : base(message, innerException)
        {
            Code = code;
            ErrorCode = errorCode;
        }

        protected BaseException(string code, SerializationInfo info, StreamingContext context) : base(info, context)
        {
            Code = code;
        }

        public virtual string baseMessage => "Error no controlado por favor intente de nuevo más tarde ó contacte a soporte técnico.";

        public virtual BaseException getDefault(MethodBase methodBase, Exception innerException)
        {
            return new BaseException(HashUtils.getHash(methodBase), baseMessage, innerException);
        }

        public virtual BaseException getDefault(MethodBase methodBase)
        {
            return new BaseException(HashUtils.getHash(methodBase), baseMessage);
        }

        public virtual BaseException getDefault(MethodBase methodBase, string message)
        {
            return new BaseException(HashUtils.getHash(methodBase), message);
        }

        /// <summary>
        /// The overloads with an error code go through the ones above, so a subclass that overrides
        /// those keeps its own type here too.
        /// </summary>
        public virtual BaseException getDefault(MethodBase methodBase, int errorCode)
        {
            var exception = getDefault(methodBase);
            exception.ErrorCode = errorCode;
            return exception;
        }

        public virtual BaseException getDefault(MethodBase methodBase, string message, int errorCode)
        {
            var exception = getDefault(methodBase, message);
            exception.ErrorCode = errorCode;
            return exception;
        }

        public virtual BaseException getDefault(int errorCode, MethodBase methodBase, Exception innerException)
        {
            var exception = getDefault(methodBase, innerException);
            exception.ErrorCode = errorCode;
            return exception;
        }
    }
}
