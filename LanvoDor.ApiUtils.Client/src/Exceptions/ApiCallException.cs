/*
 * Exception that keeps the raw error body as its message and the HTTP status code beside it. Its
 * getters parse that message as JSON, either into a type the caller picks or into ProblemDetails.
 */
using LanvoDor.ApiUtils.RFC7807Standard;
using Newtonsoft.Json;
using System;

namespace LanvoDor.ApiUtils.Client.Exceptions
{
	public class ApiCallException : Exception
	{
		public int StatusCode { get; set; }

		public T GetErrorContent<T>()
		{
			return JsonConvert.DeserializeObject<T>(Message);
		}

		public ProblemDetails GetProblemDetails()
		{
			return JsonConvert.DeserializeObject<ProblemDetails>(Message);
		}

		public ApiCallException(
			string errorContent,
			int statusCode) : base(errorContent)
		{
			StatusCode = statusCode;
		}

		public override string ToString()
		{
			// Puts the status code after a pipe, so the text ends in something like "|404".
			return string.Join("|", base.ToString(), StatusCode);
		}
	}
}
