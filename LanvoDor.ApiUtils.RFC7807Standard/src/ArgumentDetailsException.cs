/*
 * Wraps a rejected request parameter in a ProblemDetailsException with status 400 and a Type of
 * "invalid-" plus the parameter name, such as "invalid-id".
 */
using System;
using System.Net;

namespace LanvoDor.ApiUtils.RFC7807Standard
{
    public class ArgumentDetailsException : ProblemDetailsException
    {
        public ArgumentDetailsException(String paramname, String detail)
            : base("invalid-" + paramname, "Parámetro " + paramname + " incorrecto", HttpStatusCode.BadRequest, detail)
        {

        }

        /// <summary>
        /// Detail stays null, so the exception message is just the type.
        /// </summary>
        public ArgumentDetailsException(String paramname)
            : base("invalid-" + paramname, "Parámetro " + paramname + " incorrecto", HttpStatusCode.BadRequest, null)
        {

        }
    }
}
