/*
 * Specializes BaseException for REST call failures by adding an optional argument map, the
 * service-side stack trace text and a parsed ServiceException. Its getDefault overrides return
 * CallRestException with a REST-specific default text. Two of them try to read a ServiceException
 * out of JSON message text and leave the detail null when the text does not parse.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace QuabeTix.Backup.Core.Utils
{
    [Serializable]
    public class CallRestException : BaseException
    {

        public CallRestException()
        {
        }

        public CallRestException(string code, string message) : base(code, message)
        { }

        /// <summary>
        /// Keeps the caller's dictionary reference as Arguments; every other constructor leaves
        /// Arguments null.
        /// </summary>
        public CallRestException(string code, string message, ConcurrentDictionary<string, string> arguments) : base(code, message)
        {
            this.Arguments = arguments;
        }

        public CallRestException(string code, string message, Exception innerException) : base(code, message, innerException)
        { }

        protected CallRestException(string code, System.Runtime.Serialization.SerializationInfo info, StreamingContext context) : base(code, info, context)
        { }

        public override string baseMessage
        {
            get
            {
                return "Error en la llamada del servicio REST";
            }
        }

        public ServiceException ServiceExceptionDetail { get; set; }

        public ConcurrentDictionary<string, string> Arguments { get; set; }

        public string StackTraceFromService { get; set; }

        /// <summary>
        /// Treats the inner exception's message as possible JSON, e.g.
        /// {"ExceptionType":"T","ExceptionMessage":"m","ErrorCode":5}. Any failure is swallowed,
        /// including a null innerException, so ServiceExceptionDetail stays null while the
        /// exception is still returned.
        /// </summary>
        public override BaseException getDefault(MethodBase methodBase, Exception innerException)
        {
            var exception = new CallRestException(methodBase.ToString(), this.baseMessage, innerException);

            try
            {
                exception.ServiceExceptionDetail = JsonConvert.DeserializeObject<ServiceException>(innerException.Message);
            }
            catch (Exception)
            { }

            return exception;
        }

        public override BaseException getDefault(MethodBase methodBase)
        {
            return new CallRestException(methodBase.ToString(), this.baseMessage);
        }

        /// <summary>
        /// The same message serves as both the exception text and the JSON source, so a plain-text
        /// message gives a CallRestException with no detail.
        /// </summary>
        public override BaseException getDefault(MethodBase methodBase, string message)
        {
            var exception = new CallRestException(methodBase.ToString(), message);

            try
            {
                exception.ServiceExceptionDetail = JsonConvert.DeserializeObject<ServiceException>(message);
            }
            catch (Exception)
            { }

            return exception;
        }
    }
}
