using LanvoDor.Common.ManageException;
using LanvoDor.Common.Library.Public;
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace LanvoDor.Platform.Layer2.Company.Schema
{
    public class CompanyException : BaseException
    {
        #region ErrorCodes
        /// <summary>
        /// These values follow HTTP status numbers. 405 and 406 carry the meanings named here, not
        /// the HTTP ones.
        /// </summary>
        public const int UNHANDLED_EXCEPTION_CODE = 500;
        public const int URI_INVALID = 404;
        public const int INVALID_RFC_FORMAT = 405;
        public const int INVALID_GRANTED_LICENSE = 406;
        public const int NOPERMISSIONS_CODE = 550;
        public const int INVALIDPARAMS_CODE = 400;
        #endregion ErrorCodes
        /// <summary>
        /// The default exception uses code "Companies" with UNHANDLED_EXCEPTION_CODE.
        /// </summary>
        public CompanyException() : base("Companies", "Error no controlado al ejecutar la acción", UNHANDLED_EXCEPTION_CODE)
        {

        }
        /// <summary>
        /// The numeric code comes first here but last in the (string, string, int) overload. Both
        /// reach the same base constructor.
        /// </summary>
        public CompanyException(int errorcode, string code, string message) : base(code, message, errorcode)
        {

        }
        /// <summary>
        /// No numeric code is passed, so BaseException decides its value.
        /// </summary>
        public CompanyException(string code, string message) : base(code, message)
        {
        }

        public CompanyException(string code, string message, int errorCode) : base(code, message, errorCode)
        {
        }

        public CompanyException(string code, string message, Exception innerException) : base(code, message, innerException)
        {
        }

        protected CompanyException(string code, SerializationInfo info, StreamingContext context) : base(code, info, context)
        {
        }

        public override string baseMessage => "Error general en el módulo de empresas";

        public override BaseException getDefault(MethodBase methodBase, Exception innerException)
        {
            // The code string comes from the failing method via HashUtils. The message falls back
            // to baseMessage.
            return new CompanyException(HashUtils.getHash(methodBase), baseMessage, innerException);
        }

        public override BaseException getDefault(MethodBase methodBase, string message)
        {
            // The caller's message replaces baseMessage, and no inner exception is kept.
            return new CompanyException(HashUtils.getHash(methodBase), message);
        }

        public override BaseException getDefault(MethodBase methodBase)
        {
            return new CompanyException(HashUtils.getHash(methodBase), baseMessage);
        }
    }
}
