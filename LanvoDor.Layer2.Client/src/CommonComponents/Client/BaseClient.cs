/*
 * Base class for the service clients: it holds the API caller and cache manager that subclasses
 * use, built either from injected dependencies or from a host address.
 */
using LanvoDor.ApiUtils.Client;
using LanvoDor.Layer2.Users.Client;
using Microsoft.Extensions.Caching.Distributed;

namespace LanvoDor.CommonComponents.Client
{
    public abstract class BaseClient
    {
        protected CacheManager _chmgr;
        protected IAPICaller _restClient;

        protected BaseClient(IDistributedCache cache, IAPICaller apiCaller)
        {
            this._restClient = apiCaller;
            this._chmgr = new CacheManager(cache);
        }

        /// <summary>
        /// The host form creates its own HTTP caller and a private in-memory cache, so clients
        /// built this way do not share cached data.
        /// </summary>
        protected BaseClient(string host)
        {
            this._restClient = new HttpClientCaller(host);
            this._chmgr = new CacheManager();
        }
    }
}
