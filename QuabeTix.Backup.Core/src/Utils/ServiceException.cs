/*
 * Data-contract shape for an error reported by a service: type and message, an optional
 * transaction key, a string code, a numeric error code and a nested inner error. ExceptionType and
 * ExceptionMessage have private setters, so code outside the class sets them only through the
 * constructors; the other members stay settable. CallRestException fills one of these from JSON
 * error text.
 */
using System.Runtime.Serialization;

namespace QuabeTix.Backup.Core.Utils
{
    [DataContract()]
    public class ServiceException
    {
        public ServiceException()
        { }

        public ServiceException(string exceptionType, string exceptionMessage)
        {
            this.ExceptionType = exceptionType;
            this.ExceptionMessage = exceptionMessage;
        }

        /// <summary>
        /// Overloads without errorCode leave ErrorCode at 0, and those without transactionKey and
        /// code leave both null.
        /// </summary>
        public ServiceException(string exceptionType, string exceptionMessage, int errorCode)
        {
            this.ExceptionType = exceptionType;
            this.ExceptionMessage = exceptionMessage;
            this.ErrorCode = errorCode;
        }

        public ServiceException(string exceptionType, string exceptionMessage, string transactionKey, string code)
        {
            this.ExceptionType = exceptionType;
            this.ExceptionMessage = exceptionMessage;
            this.TransactionKey = transactionKey;
            this.Code = code;
        }

        public ServiceException(string exceptionType, string exceptionMessage, string transactionKey, string code, int errorCode)
        {
            this.ExceptionType = exceptionType;
            this.ExceptionMessage = exceptionMessage;
            this.TransactionKey = transactionKey;
            this.Code = code;
            this.ErrorCode = errorCode;
        }

        [DataMember]
        public string ExceptionType { get; private set; }

        [DataMember]
        public string ExceptionMessage { get; private set; }

        [DataMember]
        public string TransactionKey { get; set; }

        /// <summary>
        /// Allows a chain of service errors, each holding the next; null ends the chain.
        /// </summary>
        [DataMember]
        public ServiceException InnerServiceException { get; set; }

        [DataMember]
        public string Code { get; set; }

        [DataMember]
        public int ErrorCode { get; set; }
    }
}
