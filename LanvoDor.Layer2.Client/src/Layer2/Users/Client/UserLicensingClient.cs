/*
 * Fetches the current user's licenses and usable apps from the service and caches each list under
 * a key built from its prefix and the auth header. A list is returned from cache when present;
 * otherwise it is fetched and stored only when it passes a content check. Synchronous methods
 * block on their async versions.
 */
using LanvoDor.ApiUtils.Client;
using LanvoDor.CommonComponents.Client;
using LanvoDor.CommonComponents.Client.Utils;
using LanvoDor.Layer2.Users.Schema.DTO;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Extensions.Caching.Distributed;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using System.Linq;

namespace LanvoDor.Layer2.Users.Client
{
    public class UserLicensingClient : BaseClient, IUserLicensingClient
    {
        #region Parameters

        private const string GETLICEP = "api/UserLicenses";
        private const string GETAPPSEP = "api/UserApps";
        /// <summary>
        /// Keys are "LIC|h" for licenses and "APP|h" for apps, where h is the auth header.
        /// </summary>
        private const string LICKEYPREFFIX = "LIC";
        private const string APPKEYPREFFIX = "APP";

        #endregion Parameters

        public UserLicensingClient(IDistributedCache cache, IAPICaller apiCaller) : base(cache, apiCaller){}

        public UserLicensingClient(string host) : base(host){}

        #region Public Methods

        /// <summary>
        /// Removes only the license entry; a cached app list stays until its expiration.
        /// </summary>
        public async Task CleanCacheAsync(string authHeader)
        {
            string keyname = $"{LICKEYPREFFIX}|{authHeader}";
            await _chmgr.RemoveAsync(keyname);
        }

        public void CleanCache(string authHeader)
        {
            CleanCacheAsync(authHeader).Wait();
        }

        /// <summary>
        /// Gets licenses for the current user.
        /// </summary>
        public List<LicensesInfoDTO> GetLicenses(string authHeader, TimeSpan cacheExpiration = default(TimeSpan))
        {
            return GetLicensesAsync(authHeader, cacheExpiration).Result;
        }

        /// <summary>
        /// Gets licenses for the current user.
        /// </summary>
        public async Task<List<LicensesInfoDTO>> GetLicensesAsync(string authHeader, TimeSpan cacheExpiration = default(TimeSpan))
        {
            // Without an expiration the entry lasts one millisecond; passing TimeSpan.FromHours(1)
            // keeps it for an hour.
            cacheExpiration = (cacheExpiration == default(TimeSpan)) ? TimeSpan.FromMilliseconds(1) : cacheExpiration;
            string keyname = $"{LICKEYPREFFIX}|{authHeader}";

            List<LicensesInfoDTO> result = await _chmgr.GetAsync<List<LicensesInfoDTO>>(keyname);

            if (result != null) return result;

            var response = await _restClient.GetAsync(GETLICEP, authHeader);
            result = await response.ToAsync<List<LicensesInfoDTO>>();

            // Null or empty license lists are not cached, so a user with no licenses triggers a
            // service call on every read.
            if (result != null && result.Count > 0)
            {
                await _chmgr.SetAsync(keyname, result, cacheExpiration);
            }

            return result;
        }

        public async Task<List<UserAppDTO>> GetAppsAsync(string authHeader, TimeSpan cacheExpiration = default(TimeSpan))
        {
            cacheExpiration = (cacheExpiration == default(TimeSpan)) ? TimeSpan.FromMilliseconds(1) : cacheExpiration;
            string keyname = APPKEYPREFFIX + "|" + authHeader;

            List<UserAppDTO> result = await _chmgr.GetAsync<List<UserAppDTO>>(keyname);

            if (result != null) return result;

            var httpResponse = await _restClient.GetAsync(GETAPPSEP, authHeader);
            result = await httpResponse.ToAsync<List<UserAppDTO>>();

            // The list is cached only when at least one app is Active; otherwise the next call
            // asks the service again.
            if (result != null && result.Any(x => x.Status == AppStatusEnum.Active))
            {
                await _chmgr.SetAsync(keyname, result, cacheExpiration);
            }

            return result;
        }

        /// <summary>
        /// Get the applications the user can use according to the licenses they have
        /// </summary>
        public List<UserAppDTO> GetApps(string authHeader, TimeSpan cacheExpiration = default(TimeSpan))
        {
            // Blocks on GetAppsAsync through Result, so failures arrive wrapped in an
            // AggregateException.
            return GetAppsAsync(authHeader, cacheExpiration).Result;
        }

        #endregion Public Methods
    }
}
