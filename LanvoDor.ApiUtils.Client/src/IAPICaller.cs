/*
 * Contract for sending GET, POST, PUT and DELETE requests to an endpoint path. Each call can take
 * an optional Authorization value and extra headers. The call returns the raw HttpResponseMessage
 * and does not turn error statuses into exceptions.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace LanvoDor.ApiUtils.Client
{
	public interface IAPICaller
	{
		Task<HttpResponseMessage> GetAsync(
			string apiEndpoint, 
			string? authorization = null,
			Dictionary<string, string>? additionalHeaders = null);

		/// <summary>
		/// U is the type of the object that goes in the request body.
		/// </summary>
		Task<HttpResponseMessage> PostAsync<U>(
			string apiEndpoint,
			U sendObject,
			string? authorization = null,
			Dictionary<string, string>? additionalHeaders = null);

		Task<HttpResponseMessage> PutAsync<U>(
			string apiEndpoint,
			U sendObject,
			string? authorization = null,
			Dictionary<string, string>? additionalHeaders = null);

		Task<HttpResponseMessage> DeleteAsync(
			string apiEndpoint,
			string? authorization = null,
			Dictionary<string, string>? additionalHeaders = null);
	}
}
