/*
 * Exception carrying an API error code, the method name and an exception type name alongside the
 * message, all set once in the constructor and read-only afterward.
 */
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Dynamic;
using System.Net.Http;

namespace LanvoDor.CommonComponents.Client.Utils
{
    public class ApiException : Exception
    {
        public int ErrorCode { get; }
        public string Method { get; }
        public string ExceptionType { get; }

        public ApiException(string message, int errorcode, string method, string exceptionType) : base(message)
        {
            this.ErrorCode = errorcode;
            this.Method = method;
            this.ExceptionType = exceptionType;
        }
    }
}
