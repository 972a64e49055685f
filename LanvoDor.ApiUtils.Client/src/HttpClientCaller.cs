/*
 * Sends JSON HTTP requests through one process-wide HttpClient, or through a client the caller
 * supplies. The address is the host followed directly by an endpoint path. The static constructor
 * sets the shared client and the global ServicePointManager values once. Before each request,
 * GetRequest builds the address and calls ConfigureEndPoints. That method tunes the service point
 * the first time each distinct address is seen. A static set shared by all instances records which
 * addresses have been seen, and a lock guards it.
 */
using LanvoDor.ApiUtils.Client.Exceptions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace LanvoDor.ApiUtils.Client
{
	/// <summary>
	/// Wraps one process-wide HttpClient, or the client given to the HttpClient constructor; each
	/// instance supplies the host that endpoint paths are appended to.
	/// </summary>
	public class HttpClientCaller : IAPICaller
	{
		private readonly Uri _apihost;
		/// <summary>
		/// Static and shared by every instance that is not given its own client through the
		/// HttpClient constructor.
		/// </summary>
		private static HttpClient _client;
		/// <summary>
		/// Field initializers run before the constructor bodies, and the static constructor has
		/// already created _client. So every instance starts on the shared client, and only the
		/// HttpClient constructor replaces it.
		/// </summary>
		private readonly HttpClient _ownClient = _client;
		private static readonly HashSet<Uri> _endpoints;
		/// <summary>
		/// One minute, used both as the DNS refresh period and as the connection lease.
		/// </summary>
		private static readonly TimeSpan _connectionCloseTimeoutPeriod;
		static HttpClientCaller()
		{
			_client = new HttpClient();
			_client.Timeout = TimeSpan.FromMinutes(20);
			_connectionCloseTimeoutPeriod = TimeSpan.FromMinutes(1);
			_endpoints = new HashSet<Uri>();
			// Global setting: cached DNS entries expire after 60000 ms.
			ServicePointManager.DnsRefreshTimeout = (int)_connectionCloseTimeoutPeriod.TotalMilliseconds;
			ServicePointManager.DefaultConnectionLimit = 1024;
			// The OR keeps any protocols that are already enabled and adds TLS 1.1 and 1.2 to
			// them.
			ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
		}

		public HttpClientCaller(string hostAddress)
		{
			_apihost = new Uri(hostAddress);
		}
		public HttpClientCaller(Uri hostAddress)
		{
			_apihost = hostAddress;
		}
		public HttpClientCaller(HttpClient client)
		{
			_ownClient = client;
			// The supplied client's BaseAddress becomes the host that endpoint paths are appended
			// to.
			_apihost = client.BaseAddress;
		}

		public async Task<HttpResponseMessage> GetAsync(
			string apiEndpoint, 
			string? authorization = null,
			Dictionary<string, string>? additionalHeaders = null)
		{
			HttpRequestMessage reqmsg = GetRequest(apiEndpoint, authorization, HttpMethod.Get, additionalHeaders);
			return await _ownClient.SendAsync(reqmsg);
		}

		public async Task<HttpResponseMessage> PostAsync<U>(
			string apiEndpoint, 
			U sendObject, 
			string? authorization = null,
			Dictionary<string, string>? additionalHeaders = null)
		{
			HttpRequestMessage reqmsg = GetRequest(apiEndpoint, authorization, HttpMethod.Post, additionalHeaders);
			// The body is serialized with Newtonsoft.Json and sent as UTF-8 with the
			// application/json content type.
			reqmsg.Content = new StringContent(JsonConvert.SerializeObject(sendObject), Encoding.UTF8, "application/json");
			return await _ownClient.SendAsync(reqmsg);
		}

		public async Task<HttpResponseMessage> PutAsync<U>(
			string apiEndpoint, 
			U sendObject, 
			string? authorization = null,
			Dictionary<string, string>? additionalHeaders = null)
		{
			HttpRequestMessage reqmsg = GetRequest(apiEndpoint, authorization, HttpMethod.Put, additionalHeaders);
			reqmsg.Content = new StringContent(JsonConvert.SerializeObject(sendObject), Encoding.UTF8, "application/json");
			return await _ownClient.SendAsync(reqmsg);
		}

		public async Task<HttpResponseMessage> DeleteAsync(
			string apiEndpoint, 
			string? authorization = null,
			Dictionary<string, string>? additionalHeaders = null)
		{
			HttpRequestMessage reqmsg = GetRequest(apiEndpoint, authorization, HttpMethod.Delete, additionalHeaders);
			return await _ownClient.SendAsync(reqmsg);
		}

		private HttpRequestMessage GetRequest(
			string apiEndpoint, 
			string? authorization,
			HttpMethod httpMethod,
			Dictionary<string, string>? additionalHeaders)
		{
			Uri uri = new Uri(_apihost + apiEndpoint);
			ConfigureEndPoints(uri);
			HttpRequestMessage reqmsg = new HttpRequestMessage();
			reqmsg.RequestUri = new Uri(_apihost + apiEndpoint);
			reqmsg.Method = httpMethod;
			reqmsg.Headers.TryAddWithoutValidation("Authorization", authorization);
			
			if (additionalHeaders != null)
			{
				foreach (var item in additionalHeaders)
				{
					reqmsg.Headers.TryAddWithoutValidation(item.Key, item.Value);
				}
			}

			return reqmsg;
		}
		private static void ConfigureEndPoints(Uri uri)
		{
			lock (_endpoints)
			{
				// The set is keyed by the full address, so each distinct endpoint path is
				// configured once, and the set keeps every address it has seen.
				if (_endpoints.Contains(uri))
					return;
				ServicePoint servicePoint = ServicePointManager.FindServicePoint(uri);
				servicePoint.ConnectionLimit = 1024;
				// Connections are closed after 60000 ms and new ones are opened, which lets them
				// pick up refreshed DNS results.
				servicePoint.ConnectionLeaseTimeout = (int)(_connectionCloseTimeoutPeriod.TotalMilliseconds);
				_endpoints.Add(uri);
			}
		}
	}
}
