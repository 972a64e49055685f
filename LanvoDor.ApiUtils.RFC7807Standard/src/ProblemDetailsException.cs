/*
 * Carries a ProblemDetails inside an exception, so code can throw a problem and whoever catches it
 * can read the finished response body from the ProblemDetails property. Each constructor builds a
 * new object and copies its arguments in; they differ only in how the status arrives and whether
 * Instance is set.
 */
using System;
using System.Net;
using System.Security.Principal;

namespace LanvoDor.ApiUtils.RFC7807Standard
{
    public class ProblemDetailsException : Exception
    {
        private ProblemDetails _problemDetails;

        public ProblemDetails ProblemDetails
        {
            get { return _problemDetails; }
            set { _problemDetails = value; }
        }

        /// <summary>
        /// The base message joins type and detail with no separator: "invalid-id" and "must be
        /// positive" give "invalid-idmust be positive".
        /// </summary>
        public ProblemDetailsException(string type, string title, HttpStatusCode statuscode, string detail, string instance) : base(type + detail)
        {
            _problemDetails = new ProblemDetails();

            _problemDetails.Type = type;
            _problemDetails.Title = title;
            _problemDetails.Status = (int)statuscode;
            _problemDetails.Detail = detail;
            _problemDetails.Instance = instance;
        }

        /// <summary>
        /// Takes the status as a plain int and copies it unchanged; Instance stays null.
        /// </summary>
        public ProblemDetailsException(string type, string title, int statuscode, string detail) : base(type + detail)
        {
            _problemDetails = new ProblemDetails();

            _problemDetails.Type = type;
            _problemDetails.Title = title;
            _problemDetails.Status = (int)statuscode;
            _problemDetails.Detail = detail;            
        }

        public ProblemDetailsException(string type, string title, HttpStatusCode statuscode, string detail) : base(type + detail)
        {
            _problemDetails = new ProblemDetails();

            _problemDetails.Type = type;
            _problemDetails.Title = title;
            _problemDetails.Status = (int)statuscode;
            _problemDetails.Detail = detail;
        }
    }
}
