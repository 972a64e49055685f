/*
 * Holds the RFC 7807 problem fields plus RawException, which none of these constructors set; the
 * exception-based constructor fills both Type and Title from the exception's class name.
 */
using System;

namespace LanvoDor.ApiUtils.RFC7807Standard
{
    public class ProblemDetails
    {
        public String Type { get; set; }
        public int Status { get; set; }
        public String Title { get; set; }
        public String Detail { get; set; }
        public String Instance { get; set; }
        public String RawException { get; set; }

        public ProblemDetails() { }

        public ProblemDetails(string type, int status, string title, string detail)
        {
            this.Status = status;
            this.Title = title;
            this.Detail = detail;
            this.Type = type;
        }

        /// <summary>
        /// A call without instance binds to the four-argument constructor above, because C# prefers
        /// the overload that needs no default argument.
        /// </summary>
        public ProblemDetails(string type, int status, string title, string detail, string instance = null)
        {
            this.Status = status;
            this.Title = title;
            this.Detail = detail;
            this.Instance = instance;
            this.Type = type;
        }

        /// <summary>
        /// For an ArgumentNullException, Title and Type both become "ArgumentNullException", Detail
        /// takes its message, and Instance stays null.
        /// </summary>
        public ProblemDetails(Exception ex, int status)
        {
            this.Status = status;
            this.Title = ex.GetType().Name;
            this.Detail = ex.Message;
            this.Type = ex.GetType().Name;
        }
    }
}
