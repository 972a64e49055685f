using System;
using System.Diagnostics;
using System.Reflection;

namespace LanvoDor.Common.ManageException
{
    /// <summary>
    /// Builds the default exception of type TException for the failing method and throws it.
    /// BaseException is the core's (QuabeTix.Backup.Core.Utils), whose getDefault overloads with an
    /// error code build a plain BaseException: the code is set on TException's own default instead.
    /// </summary>
    public static class ManagerException
    {
        public const string DetailKey = "Detail";

        public static void Throw<TException>(MethodBase method, string message, int errorCode = 0, string detail = null)
            where TException : BaseException, new()
        {
            throw WithDetail(WithCode(new TException().getDefault(method, message), errorCode), detail);
        }

        /// <summary>
        /// With traceError the message also goes to the trace listeners before it is thrown.
        /// </summary>
        public static void Throw<TException>(MethodBase method, string message, string detail, bool traceError)
            where TException : BaseException, new()
        {
            if (traceError)
                Trace.TraceError(message);
            throw WithDetail(new TException().getDefault(method, message), detail);
        }

        /// <summary>
        /// Wraps a caught exception: the new one keeps it as its inner exception.
        /// </summary>
        public static void Throw<TInner, TException>(MethodBase method, TInner innerException, string detail = null)
            where TInner : Exception where TException : BaseException, new()
        {
            throw WithDetail(new TException().getDefault(method, innerException), detail);
        }

        public static void Throw<TInner, TException>(MethodBase method, TInner innerException, int errorCode, string detail = null)
            where TInner : Exception where TException : BaseException, new()
        {
            throw WithDetail(WithCode(new TException().getDefault(method, innerException), errorCode), detail);
        }

        private static BaseException WithCode(BaseException exception, int errorCode)
        {
            exception.ErrorCode = errorCode;
            return exception;
        }

        private static BaseException WithDetail(BaseException exception, string detail)
        {
            if (detail != null)
                exception.Data[DetailKey] = detail;
            return exception;
        }
    }
}
