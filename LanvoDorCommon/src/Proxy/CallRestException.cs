using System;
using System.Reflection;
using System.Runtime.Serialization;
using LanvoDor.Common.Library.Public;
using LanvoDor.Common.ManageException;

namespace LanvoDor.Common.Proxy
{
    /// <summary>
    /// A REST call that failed: the service's error, or the reason no answer came.
    /// </summary>
    [Serializable]
    public class CallRestException : BaseException
    {
        public CallRestException() { }
        public CallRestException(string code, string message) : base(code, message) { }
        public CallRestException(string code, string message, Exception innerException) : base(code, message, innerException) { }
        protected CallRestException(string code, SerializationInfo info, StreamingContext context) : base(code, info, context) { }

        public override string baseMessage => "Error en la llamada del servicio REST";

        /// <summary>
        /// The stack trace the service sent with its error, if any.
        /// </summary>
        public string StackTraceFromService { get; set; }

        public override BaseException getDefault(MethodBase methodBase, Exception innerException)
        {
            return new CallRestException(HashUtils.getHash(methodBase), baseMessage, innerException);
        }

        public override BaseException getDefault(MethodBase methodBase)
        {
            return new CallRestException(HashUtils.getHash(methodBase), baseMessage);
        }

        public override BaseException getDefault(MethodBase methodBase, string message)
        {
            return new CallRestException(HashUtils.getHash(methodBase), message);
        }
    }
}
